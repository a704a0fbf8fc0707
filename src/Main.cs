/*
 * Turns text lines from a game server into a grid of map tiles, a list of bombs and a table of
 * enemy players, and answers which tiles a bomb blast reaches. map_class takes size lines through
 * setSize and row strings through addLine; decode then builds the grid, linking each tile to its
 * four neighbours, and resets each tile from its character. bomb_class stores bombs by position
 * and ages them in two calls: markForExplode, then removeExploded. enemies_class stores players by
 * id; calling setDead before a round of serverUpdate calls leaves only unreported players marked
 * dead. Input errors are written to the shared _GUIlog instance.
 */
using System;
using System.Collections.Generic;

public class bomb_class
{
    private _GUIlog log;
    public List<abomb> bombList;

    #region USER CODE
    public bomb_class()
    {
        this.log = _GUIlog.getInstance();
        this.bombList = new List<abomb>();
    }

    public void update(string text)
    {
        // Splitting on both comma and space turns "3,4 1" into three parts. Text with a comma and
        // a space together gives an empty extra entry, so the count is not three and the line is
        // skipped without a log entry.
        string[] args = text.Split(new Char [] {',', ' '});
        if(args.Length == 3)
        {
            // -1 is passed as the default and then treated as invalid, so a real value of -1 is
            // rejected the same way as unreadable text.
            int x = Module1.readInt(args[0], -1);
            int y = Module1.readInt(args[1], -1);
            int state = Module1.readInt(args[2], -1);
            if(x != -1 && y != -1 && state != -1)
            {
                System.Drawing.Point position = new System.Drawing.Point(x, y);
                // An existing bomb at the same position is updated in place, so update never adds
                // a second bomb for one position.
                abomb b = this.getBomb(position);
                if (b == null)
                {
                    b = new abomb();
                    b.position = position;
                    this.bombList.Add(b);
                }
                b.state = state;
            }
            else
            {
                this.log.write("Error in bomb data: " + text, System.Drawing.Color.Red, this.log.DefaultBackground);
            }
        }
    }

    /// <summary>
    /// Aging takes two calls. A bomb with state 1 gets explode on one call and remove on the next,
    /// because explode is checked before it is set. removeExploded then drops bombs marked remove.
    /// </summary>
    public void markForExplode()
    {
        foreach(abomb bomb in this.bombList)
        {
            if (bomb.explode)
                bomb.remove = true;
            if (bomb.state == 1)
                bomb.explode = true;
        }
    }

    /// <summary>
    /// The index only advances when nothing is removed, because RemoveAt shifts later entries down
    /// one place. A foreach loop could not remove entries from the list it walks.
    /// </summary>
    public void removeExploded()
    {
        int i = 0;
        while (i < this.bombList.Count)
        {
            if (this.bombList[i].remove)
                this.bombList.RemoveAt(i);
            else
                ++i;
        }
    }

    /// <summary>
    /// Linear search that returns the first bomb at the position, or null if none is there.
    /// </summary>
    public abomb getBomb(System.Drawing.Point position)
    {
        foreach(abomb bomb in this.bombList)
        {
            if (bomb.position == position)
                return bomb;
        }
        return null;
    }
    #endregion
}

public class mapTile
{
    public mapTile(System.Drawing.Point position)
    {
        this.position = position;
        this.weight = 0;
        this.distance = 0;
        this.score = 0;
        // totalCost starts at MAX_COST and previous starts null. update resets these together with
        // the other per-round flags.
        this.bombState = abomb.BOMB_MAX_STATE;
        this.totalCost = MAX_COST;
        this.previous = null;
        this.visitedPath = false;
        this.hasEnemy = false;
        this.hasBomb = false;
        this.pathBlocked = false;

        this.up = null;
        this.down = null;
        this.left = null;
        this.right = null;
    }

    /// <summary>
    /// Private, so code outside the class can only create a tile with a position.
    /// </summary>
    private mapTile()
    {
    }

    public TileType tileType;
    public bool walkAble;
    public bool destructable;
    public bool visitedPath;
    public bool hasEnemy;
    public bool hasBomb;
    public bool pathBlocked;
    public int weight;
    public mapTile previous;
    public int totalCost;
    public int distance;
    public int bombState;
    public int score;

    private static int MAX_COST = 999999;
    public mapTile up;
    public mapTile down;
    public mapTile left;
    public mapTile right;
    public System.Drawing.Point position;

    #region USER CODE

    /// <summary>
    /// Sets the tile kind from one map character: "+" is a solid wall, "." is walkable grass, "#"
    /// is breakable rock, and any other character is an unknown, non-walkable tile. weight and
    /// distance are not reset here; they are only zeroed in the constructor.
    /// </summary>
    public void update(string code)
    {
        if(code.Equals("+"))
        {
            this.tileType = TileType.indestructible_wall;
            this.destructable = false;
            this.walkAble = false;
        }
        else if (code.Equals("."))
        {
            this.tileType = TileType.walkable_grass;
            this.destructable = false;
            this.walkAble = true;
        }
        else if (code.Equals("#"))
        {
            this.tileType = TileType.destructible_rock;
            this.destructable = true;
            this.walkAble = false;
        }
        else
        {
            this.tileType = TileType.unkown;
            this.walkAble = false;
            this.destructable = false;
        }
        this.previous = null;
        this.totalCost = MAX_COST;
        this.visitedPath = false;
        this.hasBomb = false;
        this.hasEnemy = false;
        this.pathBlocked = false;
        this.score = 0;
        this.bombState = abomb.BOMB_MAX_STATE;
    }
    #endregion
}

public partial class map_class
{
    #region USER CODE
    protected _GUIlog log;
    protected List<string> lines;
    protected Sprite_Library sprites;
    protected System.Windows.Forms.PictureBox canvas;
    public mapTile[,] ServerMap;
    public System.Drawing.Point size;

    /// <summary>
    /// A changed height drops ServerMap so buildMap creates a new grid. An unchanged height keeps
    /// the existing tiles and their neighbour links.
    /// </summary>
    protected void setHeight(string height)
    {
        int val = Module1.readInt(height, 0);
        if(val != this.size.Y)
        {
            this.ServerMap = null;
        }
        this.size.Y = val;
    }

    protected void setWidth(string width)
    {
        int val = Module1.readInt(width, 0);
        if (val != this.size.X)
        {
            this.ServerMap = null;
        }
        this.size.X = val;
    }

    /// <summary>
    /// Only runs when ServerMap is null. Two passes are needed because every tile must exist before
    /// neighbours can be linked. Edge tiles get null for directions that fall outside the grid.
    /// </summary>
    protected void buildMap()
    {
        if (this.ServerMap == null)
        {
            this.ServerMap = new mapTile[this.size.X, this.size.Y];
            
            for (int x = 0; x < this.size.X; ++x)
            {
                for(int y = 0; y < this.size.Y; ++y)
                {
                    System.Drawing.Point p = new System.Drawing.Point(x, y);
                    this.ServerMap[x, y] = new mapTile(p);
                }
            }

            for (int x = 0; x < this.size.X; ++x)
            {
                for (int y = 0; y < this.size.Y; ++y)
                {
                    this.ServerMap[x, y].up = (this.inRange(x, y - 1)) ? this.ServerMap[x, y - 1] : null;
                    this.ServerMap[x, y].down = (this.inRange(x, y + 1)) ? this.ServerMap[x, y + 1] : null;
                    this.ServerMap[x, y].left = (this.inRange(x - 1, y)) ? this.ServerMap[x - 1, y] : null;
                    this.ServerMap[x, y].right = (this.inRange(x + 1, y)) ? this.ServerMap[x + 1, y] : null;
                }
            }
        }
    }
    #endregion
    #region USER CODE DEFINE INTERVAL

    protected readonly Random rand = new Random();
    public map_class()
    {
        this.log = _GUIlog.getInstance();
        this.lines = new List<string>();
    }
    #endregion

    public void setSize(string text)
    {
        if(text.StartsWith("HEIGHT "))
        {
            // Takes the text after the 7-character prefix, so "HEIGHT 11" gives "11".
            string height = text.Substring(7, text.Length - 7);
            this.setHeight(height);
        }
        else if (text.StartsWith("WIDTH "))
        {
            string width = text.Substring(6, text.Length - 6);
            this.setWidth(width);
        }else
        {
            this.log.write("Error in map size from server", System.Drawing.Color.Red, this.log.DefaultBackground);
        }
    }

    public void addLine(string text)
    {
        // A row whose length differs from the width is logged and dropped. The row count then
        // stays short, and decode returns false.
        if(text.Length == this.size.X)
            this.lines.Add(text);
        else{
            this.log.write("ERROR! faulty map data, length=" + this.size.X + " got: " + text + "length: " + text.Length, System.Drawing.Color.Red, log.DefaultBackground);
        }
    }

    /// <summary>
    /// Returns false without touching any tile unless exactly size.Y rows have been collected. Rows
    /// are not cleared here, so clearTextLines must run before the next frame's rows arrive, or the
    /// count check fails. Each character of row y updates ServerMap[x, y].
    /// </summary>
    public bool decode()
    {
        this.buildMap();


        if (this.lines.Count != this.size.Y)
        {
            return false;
        }
        int yVal = 0;
        foreach (string l in this.lines)
        {
            for (int x = 0; x < l.Length; ++x)
            {
                this.ServerMap[x, yVal].update(l[x].ToString());
            }
            ++yVal;
        }
        return true;
    }

    public void clearTextLines()
    {
        this.lines.Clear();
    }

    public bool inRange(int x, int y)
    {
        return x >= 0 && y >= 0 && x < this.size.X && y < this.size.Y;
    }

    public mapTile getTile(int x, int y)
    {
        return (this.inRange(x, y)) ? this.ServerMap[x, y] : null;
    }

    public mapTile getTile(System.Drawing.Point position)
    {
        return this.getTile(position.X, position.Y);
    }

    /// <summary>
    /// Walks from (x, y) one step at a time in direction (xDir, yDir). Each walkable tile is added,
    /// and the walk stops once currentRange reaches abomb.BOMB_RANGE. The first non-walkable tile
    /// ends the walk and is added only if it is destructible. Leaving the grid also ends the walk.
    /// Example: starting at 0 with a rock as the second tile, the first tile is added (count 1) and
    /// then the rock is added.
    /// </summary>
    public void getBombTilesLine(int x, int y, int xDir, int yDir, int currentRange, List<mapTile> list)
    {
        mapTile t = this.getTile(x, y);
        while(t != null)
        {
            if (t.walkAble)
            {
                list.Add(t);
                ++currentRange;
                if (currentRange >= abomb.BOMB_RANGE)
                    break;
                else
                {
                    x += xDir;
                    y += yDir;
                    
                    t = this.getTile(x, y);
                }
            }
            else
            {
                if (t.destructable)
                {
                    list.Add(t);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Returns an empty list for a position outside the grid. Otherwise the list holds the centre
    /// tile plus the four arms, which share no tiles.
    /// </summary>
    public List<mapTile> getTilesInBombRange(int x, int y)
    {
        List<mapTile> list = new List<mapTile>();
        mapTile tile = this.getTile(x, y);
        if (tile != null)
        {
            list.Add(tile);

            // straight north - 2 tiles
            this.getBombTilesLine(x, y - 1, 0, -1, 0, list);

            // straight south - 2 tiles
            this.getBombTilesLine(x, y + 1, 0, 1, 0, list);

            // straight west - 2 tiles
            this.getBombTilesLine(x - 1, y, -1, 0, 0, list);

            // straight east - 2 tiles
            this.getBombTilesLine(x + 1, y, 1, 0, 0, list);
           
        }
       return list;
    }

    public List<mapTile> getTilesInBombRange(System.Drawing.Point position)
    {
        return this.getTilesInBombRange(position.X, position.Y);
    }

    /// <summary>
    /// Drops only the grid; size and collected rows stay, and the next decode rebuilds the tiles.
    /// </summary>
    public void resetMap()
    {
        if(this.ServerMap != null)
        {
            this.ServerMap = null;
        }
    }
}

public class enemies_class
{
    #region USER CODE

    private _GUIlog log;

    protected map_class map1;
    protected player_class player1;
    protected int totalPlayers;
    public Dictionary<int, player_class> enemyPlayers;

    public enemies_class(map_class map1, player_class player1)
    {
        this.map1 = map1;
        this.player1 = player1;
        this.log = _GUIlog.getInstance();
        this.enemyPlayers = new Dictionary<int, player_class>();
    }

    private enemies_class()
    {
    }

    /// <summary>
    /// Expects "id position" separated by one space. A new id adds a player; a known id reuses its
    /// entry. Either way dead is cleared and the position is read with Module1.readPoint.
    /// </summary>
    public void serverUpdate(string text)
    {
        string[] args = text.Split(' ');
        if (args.Length == 2)
        {
            int playerId = Module1.readInt(args[0], -1);
            // -1 is the default passed to readInt, so an id of -1 is rejected along with
            // unreadable ids.
            if (playerId == -1)
            {
                this.log.write("Player input error: " + text, System.Drawing.Color.Red, this.log.DefaultBackground);
                return;
            }

            player_class player;
            if (this.enemyPlayers.ContainsKey(playerId))
            {
                player = this.enemyPlayers[playerId];
            }
            else
            {
                player = new player_class();
                this.enemyPlayers.Add(playerId, player);
            }
            player.dead = false;
            player.position = Module1.readPoint(args[1]);
        }
        else
        {
            this.log.write("Error in server playdata, all bets are off!", System.Drawing.Color.Red, this.log.DefaultBackground);
        }
    }

    public void setDead()
    {
        foreach (player_class player in this.enemyPlayers.Values)
            player.dead = true;
    }

    /// <summary>
    /// Returns a new list of all stored players, dead ones included, so callers must check dead
    /// themselves.
    /// </summary>
    public List<player_class> getEnemies()
    {
        return new List<player_class>(this.enemyPlayers.Values);
    }

    #endregion


}


/// <summary>
/// Field defaults leave a move invalid, with zero weight and no tile, until they are set.
/// </summary>
internal class WeightedMove
{
    public ActionMove move;
    public int weigth = 0;
    public bool valid = false;
    public mapTile tile = null;

    #region USER CODE
    #endregion
}
