/*
 * Tests drawing and logging. A tick draws the field onto the renderer's canvas and the chosen move
 * into aiMove1. A log line written from another thread reaches the box in its colour. Sprites load
 * by name, and a missing one returns false and null and writes an error to the console. The
 * renderer and log are shared, so each test clears what it set.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class RenderTests
{
    [Fact]
    public void TickDrawsTheFieldAndTheMove()
    {
        TcpNetworkClient client;
        _Tcp_Logic logic = Game.NewLogic(out client);
        render_class renderer = render_class.getInstance();
        renderer.canvas = new PictureBox();
        renderer.aiMove1 = new PictureBox();
        logic.RenderServerMap.Checked = true;
        Game.Feed(client, Game.Tick(new[] { "1 5,5" }, new[] { "5,3,3" }, 1, 1, Game.Map));

        Bitmap image = (Bitmap)renderer.canvas.Image;
        // The canvas is seven tiles wide. Each check reads the bottom-right pixel of a tile: for
        // tile (2,3) that is x = 3 * tile - 1 and y = 4 * tile - 1.
        int tile = image.Width / 7;
        Color grass = Module1.loadBitmap("grass-1", "sprites").GetPixel(0, 0);
        Assert.Equal(grass.ToArgb(), image.GetPixel(2 * tile + tile - 1, 3 * tile + tile - 1).ToArgb());
        Assert.NotEqual(grass.ToArgb(), image.GetPixel(5 * tile + tile - 1, 2 * tile + tile - 1).ToArgb());
        Color bomb = Module1.loadBitmap("bomb-2", "sprites").GetPixel(0, 0);
        // The BOMB move is shown with the bomb sprite, and (16,16) is near the centre of the 32 x
        // 32 image.
        Assert.Equal(bomb.ToArgb(), ((Bitmap)renderer.aiMove1.Image).GetPixel(16, 16).ToArgb());
        // The renderer is shared, so its fields are cleared for later tests.
        renderer.canvas = null;
        renderer.aiMove1 = null;
    }

    [Fact]
    public void LineWrittenFromAnotherThreadAppearsInTheBox()
    {
        RichTextBox box = Game.NewLogBox();
        try
        {
            Thread receive = new Thread(() => _GUIlog.getInstance().write("from the receive thread", Color.Blue));
            receive.Start();
            receive.Join();
            // The line may show up in the box only after the write returns, so the test polls for
            // it.
            Game.WaitFor(() => box.Text.Contains("from the receive thread"));
            Assert.Equal(Color.Blue, Game.ColorOf(box, "from the receive thread"));
        }
        finally
        {
            _GUIlog.getInstance().logBox = null;
        }
    }

    [Fact]
    public void SpritesLoadByNameAndAMissingOneIsLogged()
    {
        Sprite_Library sprites = new Sprite_Library();
        TextWriter stdout = Console.Out;
        StringWriter output = new StringWriter();
        // Console output is captured to catch the error for the missing sprite, and it is restored
        // in finally.
        Console.SetOut(output);
        try
        {
            Assert.True(sprites.AddSprite("grass-1"));
            Assert.Equal(new Size(32, 32), sprites.GetSprite("grass-1").Size);
            Assert.False(sprites.AddSprite("no-such-sprite"));
            Assert.Null(sprites.GetSprite("no-such-sprite"));
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("Error adding sprite: no-such-sprite", output.ToString());
    }
}
