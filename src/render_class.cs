/*
 * render_class is one shared renderer that draws the game state and a short history of the ai's
 * moves. render paints one image per call in layers: tile sprites, bombs or flames, live enemies,
 * then our player. Over those it writes tile weights and scores, draws the path links, and tints
 * every bomb's blast range, then hands the image to canvas. It reads map, bombs1, enemies, player1
 * and ai, so those must be assigned first; _Tcp_Logic.init does this. Sprites are registered once
 * by name when the instance is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TeltaNiaNet;

public class render_class
{
    #region Singleton
    /// <summary>
    /// The constructor is protected, so getInstance is the only way to get an instance. Field
    /// initializers run before this body, so showWeights starts as true here rather than false.
    /// </summary>
    protected render_class()
    {
        log = _GUIlog.getInstance();
        showWeights = true;

        drawFont = new System.Drawing.Font("Arial", 10);
        drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
        drawBrushScore = new System.Drawing.SolidBrush(System.Drawing.Color.Green);
        pathPen = new System.Drawing.Pen(System.Drawing.Color.Blue);
        // The alpha of 90 out of 255 makes the red overlay partly transparent, so tiles and
        // sprites in a blast range stay visible beneath it.
        overLayBrush = new System.Drawing.SolidBrush(Color.FromArgb(90, 252, 48, 58));
        sprites = new Sprite_Library();
        LoadSprites();
    }

    /// <summary>
    /// Call this method to get singleton
    /// </summary>
    public static render_class getInstance()
    {
        // The first call builds and stores the instance. Later calls return that same one, so
        // every caller shares its sprites and data references.
        if (singleton == null)
        {
            singleton = new render_class();
            return singleton;
        }
        else
            return singleton;
    }
    #endregion

    protected _GUIlog log;

    protected static render_class singleton = null;

    protected Font drawFont = null;
    protected SolidBrush drawBrush = null;
    protected SolidBrush drawBrushScore = null;
    protected SolidBrush overLayBrush = null;
    protected Pen pathPen = null;

    protected Sprite_Library sprites = null;

    /// <summary>
    /// render builds names such as "bomb-" + bomb.state, so only bomb states 0 to 13 have a
    /// registered sprite here.
    /// </summary>
    public void LoadSprites()
    {
        this.sprites.AddSprite("character-s-0");
        this.sprites.AddSprite("character-s-01");
        this.sprites.AddSprite("grass-0");
        this.sprites.AddSprite("grass-1");
        this.sprites.AddSprite("grass-2");
        this.sprites.AddSprite("grass-3");
        this.sprites.AddSprite("stone-0");
        this.sprites.AddSprite("stone-1");
        this.sprites.AddSprite("stone-2");
        this.sprites.AddSprite("stone-3");
        this.sprites.AddSprite("brickwall-0");
        this.sprites.AddSprite("brickwall-1");
        this.sprites.AddSprite("brickwall-2");
        this.sprites.AddSprite("bomb-0");
        this.sprites.AddSprite("bomb-1");
        this.sprites.AddSprite("bomb-2");
        this.sprites.AddSprite("bomb-3");
        this.sprites.AddSprite("bomb-4");
        this.sprites.AddSprite("bomb-5");
        this.sprites.AddSprite("bomb-6");
        this.sprites.AddSprite("bomb-7");
        this.sprites.AddSprite("bomb-8");
        this.sprites.AddSprite("bomb-9");
        this.sprites.AddSprite("bomb-10");
        this.sprites.AddSprite("bomb-11");
        this.sprites.AddSprite("bomb-12");
        this.sprites.AddSprite("bomb-13");
        this.sprites.AddSprite("flame-0");

        this.sprites.AddSprite("arrow-left");
        this.sprites.AddSprite("arrow-right");
        this.sprites.AddSprite("arrow-down");
        this.sprites.AddSprite("arrow-up");
        this.sprites.AddSprite("idle");
        this.sprites.AddSprite("say");
    }

    /// <summary>
    /// Picture box containing the game field
    /// </summary>
    public PictureBox canvas = null;

    /// <summary>
    /// These five boxes are the move history: aiMove1 holds the newest move and aiMove5 the oldest.
    /// </summary>
    public PictureBox aiMove1 = null;
    public PictureBox aiMove2 = null;
    public PictureBox aiMove3 = null;
    public PictureBox aiMove4 = null;
    public PictureBox aiMove5 = null;

    public bool showWeights = false;
    public bool showPath = true;
    public bool showScore = false;

    //player on our team
    public player_class player1 = null;

    //bombs on the map
    public bomb_class bombs1 = null;

    //map data
    public map_class map = null;

    public ai_class ai = null;

    public enemies_class enemies = null;

    /// <summary>
    /// Size in pixels of one map tile on the canvas.
    /// </summary>
    protected static int TILE_SIZE = 32;

    /// <summary>
    /// Draws the map with its bombs, players and the ai's search into an image on canvas, then the
    /// move history. Walls, which have no sprite, are a plain fill.
    /// </summary>
    public void render()
    {
        // With no canvas or no server map, the image is skipped, but renderAiMove below still
        // runs.
        if (canvas != null && map.ServerMap != null)
        {
            int s = TILE_SIZE;
            // The image size is the map size in tiles times 32. For example, a 15 by 13 map gives
            // a 480 by 416 pixel image.
            Bitmap image = new Bitmap(map.size.X * s, map.size.Y * s);
            using (Graphics g = Graphics.FromImage(image))
            {
                // Drawing order sets what lies on top: tiles first, then bombs, enemies and the
                // player, then text and path lines, and the blast tint last.
                foreach (mapTile tile in map.ServerMap)
                {
                    Rectangle rect = new Rectangle(tile.position.X * s, tile.position.Y * s, s, s);
                    Bitmap bmp = getTileBitmap(tile);
                    if (bmp != null)
                        g.DrawImage(bmp, rect);
                    else
                        g.FillRectangle(Brushes.DimGray, rect);
                }
                foreach (abomb bomb in bombs1.bombList)
                {
                    // An exploding bomb is shown as a flame; any other bomb uses its state number
                    // to pick a frame.
                    drawSprite(g, bomb.explode ? "flame-0" : "bomb-" + bomb.state, bomb.position);
                }
                foreach (player_class enemy in enemies.getEnemies())
                {
                    if (!enemy.dead)
                        drawSprite(g, "character-s-01", enemy.position);
                }
                // Our player is drawn after the enemies, so it stays visible when it shares a tile
                // with one.
                drawSprite(g, "character-s-0", player1.position);

                // This second pass over the tiles puts text and lines above all the sprites.
                foreach (mapTile tile in map.ServerMap)
                {
                    int x = tile.position.X * s;
                    int y = tile.position.Y * s;
                    if (showWeights)
                        g.DrawString(tile.weight.ToString(), drawFont, drawBrush, x, y);
                    if (showScore)
                        g.DrawString(tile.score.ToString(), drawFont, drawBrushScore, x, y + s / 2);
                    // The line joins the centres of two tiles. For example, tile (2,3) has its
                    // centre at (80,112), and its previous tile (1,3) has its centre at (48,112).
                    if (showPath && tile.previous != null)
                        g.DrawLine(pathPen, x + s / 2, y + s / 2, tile.previous.position.X * s + s / 2, tile.previous.position.Y * s + s / 2);
                }
                foreach (abomb bomb in bombs1.bombList)
                {
                    // The tint is painted per bomb. Tiles that lie in more than one bomb's range
                    // get tinted again and come out darker.
                    foreach (mapTile tile in map.getTilesInBombRange(bomb.position))
                        g.FillRectangle(overLayBrush, tile.position.X * s, tile.position.Y * s, s, s);
                }
            }
            // Each call creates a new bitmap and assigns it to canvas.
            canvas.Image = image;
        }
        renderAiMove();
    }

    /// <summary>
    /// Draws a sprite on a map tile. A missing sprite is skipped.
    /// </summary>
    protected void drawSprite(Graphics g, string name, Point position)
    {
        Bitmap bmp = sprites.GetSprite(name);
        if (bmp != null)
            g.DrawImage(bmp, position.X * TILE_SIZE, position.Y * TILE_SIZE, TILE_SIZE, TILE_SIZE);
    }

    public void renderAiMove()
    {
        String aiAction;
        ActionMove actionMove = ai.getActionMove();

        // The copies run from the oldest box toward the newest, so each image moves on before its
        // source is overwritten. In the reverse order, aiMove1's image would fill every box.
        if(aiMove5 != null && aiMove4 != null)
            aiMove5.Image = aiMove4.Image;

        if (aiMove4 != null && aiMove3 != null)
            aiMove4.Image = aiMove3.Image;

        if (aiMove3 != null && aiMove2 != null)
            aiMove3.Image = aiMove2.Image;

        if (aiMove2 != null && aiMove1 != null)
            aiMove2.Image = aiMove1.Image;

        // Any action not listed here falls back to the idle sprite.
        if(actionMove == ActionMove.Bomb)
            aiAction = "bomb-2";
        else if(actionMove == ActionMove.Down)
            aiAction = "arrow-down";
        else if (actionMove == ActionMove.Left)
            aiAction = "arrow-left";
        else if (actionMove == ActionMove.Right)
            aiAction = "arrow-right";
        else if (actionMove == ActionMove.Up)
            aiAction = "arrow-up";
        else if (actionMove == ActionMove.Say)
            aiAction = "say";
        else if (actionMove == ActionMove.Idle)
            aiAction = "idle";
        else
            aiAction = "idle";

        if (aiMove1 != null)
        {
            System.Drawing.Bitmap bmp = sprites.GetSprite(aiAction);
            if (bmp != null)
            {
                // The sprite is drawn into its own 32 by 32 bitmap, so each history box holds a
                // separate image.
                int w = 32;
                int h = 32;
                System.Drawing.Bitmap bmpTile = new Bitmap(w, h);
                System.Drawing.Graphics canvasTile = System.Drawing.Graphics.FromImage(bmpTile);
                canvasTile.DrawImage(bmp, 0, 0, w, h);
                canvasTile.Save();
                canvasTile.Dispose();

                aiMove1.Image = bmpTile;
            }
        }
    }

    /// <summary>
    /// returns a bitmap for our map tile
    /// </summary>
    public Bitmap getTileBitmap(mapTile tile)
    {
        Bitmap retVal = null;

        // Only three tile types map to a sprite. Every other type returns null, and render fills
        // that tile with dim gray.
        switch (tile.tileType)
        {
            case TileType.walkable_grass:
                retVal = sprites.GetSprite("grass-1");
                break;
            case TileType.destructible_rock:
                retVal = sprites.GetSprite("stone-1");
                break;
            case TileType.broken_brick:
                retVal = sprites.GetSprite("brickwall-1");
                break;
        }
        return retVal;
    }
}
