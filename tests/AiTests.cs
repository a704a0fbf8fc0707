/*
 * Tests the ai by passing one tick of players, bombs, own position and map through a fresh logic
 * and reading the command the ai picks. The maps use '+' for wall, '#' for rock and '.' for grass,
 * with row index as y and character index as x. The tests cover the output of each render mode,
 * leaving a threatened tile, bombing only when there is a way out, and walking around a wall.
 */
using Xunit;

public class AiTests
{
    /// <summary>
    /// From (1,1) the only reachable grass is (1,2), because (2,1) and (1,3) are rock. A bomb at
    /// (1,1) reaches (1,2) as well, so no free tile lies outside its blast.
    /// </summary>
    static readonly string[] BoxedIn = {
        "+++++",
        "+.#.+",
        "+.+.+",
        "+#+.+",
        "+++++" };

    /// <summary>
    /// With the player at (1,3) and an enemy at (3,3), the wall at (2,3) forces the path up through
    /// (1,1) and across row 1.
    /// </summary>
    static readonly string[] AroundAWall = {
        "+++++++",
        "+.....+",
        "+.+.+.+",
        "+.+.+.+",
        "+++++++" };

    /// <summary>
    /// Uses a new logic for every call so that no ai or bomb state carries over between assertions.
    /// </summary>
    static string Decide(string[] players, string[] bombs, int x, int y, string[] map)
    {
        TcpNetworkClient client;
        _Tcp_Logic logic = Game.NewLogic(out client);
        Game.Feed(client, Game.Tick(players, bombs, x, y, map));
        return logic.ai.getAction();
    }

    [Fact]
    public void EachModeGivesItsKindOfCommand()
    {
        TcpNetworkClient client;
        _Tcp_Logic logic = Game.NewLogic(out client);
        Game.Feed(client, Game.Tick(new string[0], new string[0], 1, 1, Game.Map));
        TeltaNiaNet.ai_class ai = logic.ai;
        // The tick itself ran blastingsBomber.
        Assert.Equal(ActionMove.Bomb, ai.getActionMove());

        // Rendering with a mode recomputes the move from the last tick's data. IDLE gives an empty
        // action, and taunt gives "SAY " with nothing after it.
        ai.render(AiRenderMode.IDLE);
        Assert.Equal(ActionMove.Idle, ai.getActionMove());
        Assert.Equal("", ai.getAction());
        ai.render(AiRenderMode.taunt);
        Assert.Equal("SAY ", ai.getAction());
        ai.render(AiRenderMode.random);
        Assert.Contains(ai.getAction(), new[] { "UP", "DOWN", "LEFT", "RIGHT" });
        ai.render(AiRenderMode.randomBomber);
        Assert.Equal("BOMB", ai.getAction());

        // Rock in reach, but every free tile lies in the blast: randomBomber walks instead.
        Game.Feed(client, Game.Tick(new string[0], new string[0], 1, 1, new[] { "+++++", "+..#+", "+++++" }));
        ai.render(AiRenderMode.randomBomber);
        // (2,1) is the only free neighbour of (1,1), so the walk goes right.
        Assert.Equal("RIGHT", ai.getAction());
    }

    [Fact]
    public void LeavesAThreatenedTileOrBlocksWhenBoxedInByAnEnemy()
    {
        // First case: a bomb on the player's own tile makes it step off. Second case: in BoxedIn
        // the enemy on (1,2) holds the only exit, so the ai says it is blocking instead of moving.
        Assert.Equal("DOWN", Decide(new string[0], new[] { "1,1,4" }, 1, 1, Game.Map));
        Assert.Equal("SAY Blocking!", Decide(new[] { "1 1,2" }, new[] { "1,1,4" }, 1, 1, BoxedIn));
    }

    [Fact]
    public void BombsNextToRockOnlyWithAWayOut()
    {
        Assert.Equal("BOMB", Decide(new string[0], new string[0], 1, 1, Game.Map));
        // In BoxedIn every free tile is in the blast, so no bomb is placed and the action is
        // empty.
        Assert.Equal("", Decide(new string[0], new string[0], 1, 1, BoxedIn));
    }

    [Fact]
    public void WalksThePathAroundAWallTowardsTheEnemy()
    {
        TcpNetworkClient client;
        _Tcp_Logic logic = Game.NewLogic(out client);
        // Our own bomb is still pending, so no other bomb is placed.
        logic.ai.currentPlacedBomb = new abomb();
        logic.ai.currentPlacedBomb.state = 5;
        Game.Feed(client, Game.Tick(new[] { "1 3,3" }, new string[0], 1, 3, AroundAWall));
        // The first step of the route around the wall at (2,3) is up, to (1,2).
        Assert.Equal("UP", logic.ai.getAction());
    }
}
