/*
 * Tests that the window hands its controls to the shared objects, and that the Connect button
 * plays one tick against a local server.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class WindowTests
{
    [Fact]
    public void WindowHandsItsControlsToTheClient()
    {
        // The form is built without being shown, and that is enough to wire its controls.
        using (MainForm form = new MainForm())
        {
            render_class renderer = render_class.getInstance();
            Assert.Same(form.logBox, _GUIlog.getInstance().logBox);
            Assert.Same(form.showDebug, form.logic.ShowDebug);
            Assert.Same(form.showDebug, form.logic.ai.ShowDebug);
            Assert.Same(form.renderServerMap, form.logic.RenderServerMap);
            Assert.True(form.renderServerMap.Checked);
            Assert.Same(form.renderTileScore, form.logic.renderTileScore);
            Assert.Same(form.aiTime, form.logic.aiTime);
            Assert.Same(form.roundTime, form.logic.roundTime);
            Assert.Same(form.mapBox, renderer.canvas);
            // The form never sets the renderer's map, yet the renderer holds the logic's map1.
            Assert.Same(form.logic.map1, renderer.map);
            foreach (PictureBox move in new[] { renderer.aiMove1, renderer.aiMove2, renderer.aiMove3, renderer.aiMove4, renderer.aiMove5 })
                Assert.Same(form, move.Parent);
            Assert.Equal("127.0.0.1", form.serverAddress.Text);
            Assert.Equal(MainForm.DEFAULT_PORT.ToString(), form.serverPort.Text);
        }
        _GUIlog.getInstance().logBox = null;
    }

    [Fact]
    public void ConnectButtonPlaysAgainstTheServer()
    {
        using (ServerEnd server = new ServerEnd())
        using (MainForm form = new MainForm())
        {
            form.Show();
            form.serverPort.Text = "not a port";
            form.connectButton.PerformClick();
            Assert.Equal(Color.Red, Game.ColorOf(form.logBox, "Enter a server address and a port number."));
            // The bad port text stops before any connect, so no connection is pending at the
            // listener.
            Assert.False(server.listener.Pending());

            form.serverPort.Text = server.Port.ToString();
            // With Show debug on, server lines appear in the log prefixed with "server: ".
            form.showDebug.Checked = true;
            form.connectButton.PerformClick();
            server.Accept();
            server.Send(Game.Tick(new[] { "1 5,5" }, new string[0], 1, 1, Game.Map));
            Assert.Equal("BOMB", server.reader.ReadLine());
            Game.WaitFor(() => form.logBox.Text.Contains("server: ENDMAP"));
            Assert.Contains("Connected to: 127.0.0.1", form.logBox.Text);
            Assert.Contains("server: ENDMAP", form.logBox.Text);
            form.Close();
        }
        _GUIlog.getInstance().logBox = null;
    }
}
