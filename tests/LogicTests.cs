/*
 * Tests how the logic handles server ticks: which objects one tick fills, how DEAD and ENDOFROUND
 * reset them, the reply the client sends after a map, a bomb's life over several ticks, map
 * decoding with blast reach, and red logging of bad lines. Most tests feed lines without a socket.
 * One test uses a real ServerEnd to see the reply on the wire.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class LogicTests
{
    [Fact]
    public void OneTickFillsTheRoundAndDeadThenEndOfRoundResetsIt()
    {
        TcpNetworkClient client;
        _Tcp_Logic logic = Game.NewLogic(out client);
        // The tick holds enemy 1 at (5,5), one bomb at (5,3) with state 3, and the player at (1,1)
        // on the 7 x 7 map.
        Game.Feed(client, Game.Tick(new[] { "1 5,5" }, new[] { "5,3,3" }, 1, 1, Game.Map));

        Assert.Equal(new Point(7, 7), logic.map1.size);
        Assert.Equal(TileType.indestructible_wall, logic.map1.getTile(0, 0).tileType);
        Assert.Equal(TileType.walkable_grass, logic.map1.getTile(1, 1).tileType);
        Assert.Equal(TileType.destructible_rock, logic.map1.getTile(3, 1).tileType);
        abomb bomb = Assert.Single(logic.bombs1.bombList);
        Assert.Equal(new Point(5, 3), bomb.position);
        Assert.Equal(3, bomb.state);
        player_class enemy = Assert.Single(logic.enemys1.getEnemies());
        Assert.Equal(new Point(5, 5), enemy.position);
        Assert.False(enemy.dead);
        Assert.Equal(new Point(1, 1), logic.player1.position);

        // After DEAD and ENDOFROUND the bombs are cleared and ServerMap is null until the next map
        // arrives.
        Game.Feed(client, new[] { "DEAD", "ENDOFROUND" });
        Assert.Empty(logic.bombs1.bombList);
        Assert.Null(logic.map1.ServerMap);
        Game.Feed(client, Game.Tick(new string[0], new string[0], 5, 3, Game.Map));
        Assert.Equal(new Point(5, 3), logic.player1.position);
        // An enemy missing from the new tick stays in the list but is flagged dead.
        Assert.True(logic.enemys1.getEnemies()[0].dead);
        Assert.NotNull(logic.map1.ServerMap);
    }

    [Fact]
    public void AfterTheMapAMoveGoesBackAndTheAiTimeIsShown()
    {
        TcpNetworkClient client;
        _Tcp_Logic logic = Game.NewLogic(out client);
        using (ServerEnd server = new ServerEnd())
        using (client)
        {
            Assert.True(client.connectToServer("127.0.0.1", server.Port));
            server.Accept();
            server.Send(Game.Tick(new[] { "1 5,5" }, new string[0], 1, 1, Game.Map));
            // The client answers the tick with its move on the socket. Here that is BOMB, the same
            // choice AiTests expects for this position.
            Assert.Equal("BOMB", server.reader.ReadLine());
            // The ai time label is filled after the reply is sent, so the test polls it rather
            // than reading it at once.
            Game.WaitFor(() => logic.aiTime.Text.Length > 0);
            Assert.StartsWith("Ai Time: Current(", logic.aiTime.Text);
        }
    }

    [Fact]
    public void BombExplodesThenIsRemovedOverThreeTicks()
    {
        TcpNetworkClient client;
        _Tcp_Logic logic = Game.NewLogic(out client);
        // A bomb sent with state 1 is stored but has not exploded yet.
        Game.Feed(client, Game.Tick(new string[0], new[] { "5,5,1" }, 1, 3, Game.Map));
        abomb bomb = Assert.Single(logic.bombs1.bombList);
        Assert.False(bomb.explode);

        Game.Feed(client, Game.Tick(new string[0], new string[0], 1, 3, Game.Map));
        // On the next tick, with no bombs sent, the same instance stays in the list, flagged to
        // explode but not yet to be removed.
        Assert.Same(bomb, Assert.Single(logic.bombs1.bombList));
        Assert.True(bomb.explode);
        Assert.False(bomb.remove);

        Game.Feed(client, Game.Tick(new string[0], new string[0], 1, 3, Game.Map));
        // On the third tick it is gone, so a bomb outlives its last server line by two ticks.
        Assert.Empty(logic.bombs1.bombList);
    }

    [Fact]
    public void MapDecodesAndTheBlastReachesTwoTilesStoppedByWallsAndRock()
    {
        map_class map = new map_class();
        // setSize takes the raw server line, keyword included.
        map.setSize("WIDTH 7");
        map.setSize("HEIGHT 7");
        foreach (string row in Game.Map)
            map.addLine(row);
        Assert.True(map.decode());
        Assert.True(map.getTile(3, 1).destructable);
        Assert.False(map.getTile(2, 2).walkAble);
        // x = 7 is one past the 7-wide map, and the lookup gives null rather than an error.
        Assert.Null(map.getTile(7, 0));

        List<Point> reach = map.getTilesInBombRange(new Point(1, 1)).ConvertAll(t => t.position);
        // The reach lists the centre first, then up, down, left and right, each up to two tiles.
        // From (1,1) the up and left directions hit wall at once, and the rock at (3,1) is itself
        // in reach.
        Assert.Equal(new[] { new Point(1, 1), new Point(1, 2), new Point(1, 3), new Point(2, 1), new Point(3, 1) }, reach);
        reach = map.getTilesInBombRange(new Point(3, 3)).ConvertAll(t => t.position);
        Assert.Equal(new[] { new Point(3, 3), new Point(3, 2), new Point(3, 1), new Point(3, 4), new Point(3, 5),
            new Point(2, 3), new Point(1, 3), new Point(4, 3), new Point(5, 3) }, reach);
        // A centre off the map gives an empty list.
        Assert.Empty(map.getTilesInBombRange(new Point(9, 9)));
    }

    [Fact]
    public void BadDataIsLoggedInRed()
    {
        TcpNetworkClient client;
        _Tcp_Logic logic = Game.NewLogic(out client);
        RichTextBox box = Game.NewLogBox();
        try
        {
            string[] map = (string[])Game.Map.Clone();
            // Row 3 is cut to five characters, so the length check fails and so does decoding.
            map[3] = "+....";
            // The player id "x" and the bomb's y value "y" are not numbers.
            Game.Feed(client, Game.Tick(new[] { "x 5,5" }, new[] { "5,y,3" }, 1, 1, map));
            // Only WIDTH and HEIGHT are size keywords, so DEPTH is reported as an error.
            logic.map1.setSize("DEPTH 7");

            Assert.Equal(Color.Red, Game.ColorOf(box, "Player input error: x 5,5"));
            Assert.Equal(Color.Red, Game.ColorOf(box, "Error in bomb data: 5,y,3"));
            Assert.Equal(Color.Red, Game.ColorOf(box, "ERROR! faulty map data, length=7 got: +...."));
            Assert.Equal(Color.Red, Game.ColorOf(box, "Map decoding Failed"));
            Assert.Equal(Color.Red, Game.ColorOf(box, "Error in map size from server"));
            // Bad player and bomb lines are dropped entirely.
            Assert.Empty(logic.bombs1.bombList);
            Assert.Empty(logic.enemys1.getEnemies());
        }
        finally
        {
            // The log is shared, so the box is unhooked and later tests do not write into it.
            _GUIlog.getInstance().logBox = null;
        }
    }
}
