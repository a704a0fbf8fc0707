/*
 * Chooses one action per game tick for a bomber-style player on a tile grid and turns it into a
 * command string. render first refreshes per-tile marks through updateWeights: wall weight, bomb
 * and enemy flags, and the lowest state of any bomb covering a tile. It then runs the strategy for
 * the requested mode. The blastingsBomber strategy runs a cost-tracking breadth-first search from
 * the player's tile (generatePaths, checkTilePath), which leaves previous, distance, totalCost and
 * pathBlocked on the tiles. bombAndEscape, calcCellScore, findSafestTile and getPathToTile then
 * read those fields to bomb, chase an enemy or flee. getAction and getActionMove report the last
 * chosen move, so they are meaningful only after render.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TeltaNiaNet
{
    public partial class ai_class
    {
        /// <summary>
        /// Shared by randomMove, randomBomber and the random bomb chance in blastingsBomber.
        /// </summary>
        protected readonly System.Random rand = new System.Random();
        protected static int MIN_BOMB_WEIGHT = 100;
        protected static int MIN_ENEMY_WEIGHT = 10;
        /// <summary>
        /// Sentinel distance for "no living enemy". It is also the starting best value in
        /// getClosestEnemy.
        /// </summary>
        protected static int MAX_ENEMY_DISTANCE = 999999;
        /// <summary>
        /// generatePaths clamps its search depth between MIN_PATH_DISTANCE and this value.
        /// MIN_PATH_DISTANCE is also the cutoff distance passed to findSafestTile when fleeing.
        /// </summary>
        protected static int MAX_PATH_DISTANCE = 30;
        protected static int MIN_PATH_DISTANCE = 10;
        /// <summary>
        /// blastingsBomber drops an untargeted bomb when rand.Next() % RAND_BOMB_FACTOR is 0, a
        /// chance of 1 in 15.
        /// </summary>
        protected static int RAND_BOMB_FACTOR = 15;

        //Info and Debug
        protected _GUIlog log;

        //work vars
        protected bool triedToPlaceBomb = false;

        /// <summary>
        /// The move chosen by the last render call, which getAction and getActionMove report.
        /// </summary>
        protected ActionMove actionMove;
        /// <summary>
        /// Holds the move from the tick before the current render.
        /// </summary>
        protected ActionMove PreviousActionMove;
        /// <summary>
        /// Appended after "SAY " when the action is Say.
        /// </summary>
        protected String sayMessage;

        //what do we know?
        protected player_class player;
        protected map_class map;
        protected enemies_class enemies;
        protected bomb_class bombs;
        public int GameRoundTick;
        /// <summary>
        /// Set on each blastingsBomber call. While true the bot neither bombs nor chases and only
        /// flees.
        /// </summary>
        public bool suddenDeath;

        /// <summary>
        /// Initialised empty here. blastingsBomber and generatePaths each declare a local list with
        /// this same name, so their search results go to those locals and not to this field.
        /// </summary>
        public List<mapTile> currentPath;

        /// <summary>
        /// The bot's own bomb. updateWeights binds it once a bomb sits on the player's tile after
        /// triedToPlaceBomb was set. blastingsBomber counts its state down each tick and clears it
        /// at zero or below. No new bomb is placed while it is set.
        /// </summary>
        public abomb currentPlacedBomb;
        // Debug GUI
        public System.Windows.Forms.CheckBox ShowDebug;

        //constructor
        public ai_class(player_class player, map_class map, enemies_class enemys, bomb_class bombs)
        {
            this.player = player;
            this.map = map;
            this.enemies = enemys;
            this.bombs = bombs;
            // The log comes from a shared singleton rather than being passed in.
            log = _GUIlog.getInstance();
            currentPath = new List<mapTile>(0);
            currentPlacedBomb = null;
            suddenDeath = false;
            // Starting at Idle makes getAction return an empty string before the first render.
            actionMove = ActionMove.Idle;
            sayMessage = "";
        }

        /// <summary>
        /// Being private, this constructor keeps outside code from building an instance without the
        /// map, player, enemies and bombs.
        /// </summary>
        private ai_class()
        {
        }

        protected Point getPath(Point destination)
        {
            Point nextDest = new Point(0, 0);
            return nextDest;
        }

        protected ActionMove randomMove()
        {
            // rand.Next() is never negative, so the remainder is 0 to 3 and each direction is
            // equally likely. The Idle default is not reached.
            switch (rand.Next() % 4)
            {
                case 0: return ActionMove.Up;
                case 1: return ActionMove.Down;
                case 2: return ActionMove.Left;
                case 3: return ActionMove.Right;
                default: return ActionMove.Idle;
            }
        }

        /// <summary>
        /// Bombs when three things hold: the player's tile is under no bomb threat, some walkable
        /// tile in the nearby window lies outside the player's own blast, and that blast would hit
        /// a crate or a living enemy. Otherwise it ranks the four directions in random order and
        /// returns the cheapest one.
        /// </summary>
        protected ActionMove randomBomber()
        {
            if ((!isThereABomb(player.position) && checkBombSafe()) &&
               bombImpactSomething(player.position))
            {
                return ActionMove.Bomb;
            }
            // Draws random directions until all four distinct ones are in the list, which gives a
            // random ordering. The strict comparison below keeps the first of equal weights, so
            // ties are broken at random.
            List<WeightedMove> moveList = new List<WeightedMove>();
            do
            {
                WeightedMove weightMove = new WeightedMove();
                switch (rand.Next() % 4)
                {
                    case 0: weightMove.move = ActionMove.Up;
                            break;
                    case 1: weightMove.move = ActionMove.Down;
                            break;
                    case 2: weightMove.move = ActionMove.Left;
                            break;
                    case 3: weightMove.move = ActionMove.Right;
                            break;
                    default: weightMove.move = ActionMove.Idle;
                            break;
                }

                bool exists = false;
                foreach (WeightedMove mv in moveList)
                {
                    if (mv.move == weightMove.move)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    moveList.Add(weightMove);
                }
            } while (moveList.Count < 4);

            foreach (WeightedMove mv in moveList)
            {
                // This is null at the map edge. checkValidMovement returns false for null, so
                // mv.tile.position is only read on valid tiles.
                mv.tile = ActionMove2TilePointer(mv.move);
                mv.valid = checkValidMovement(mv.tile);
                if (mv.valid)
                {
                    if (isThereABomb(mv.tile.position))
                    {
                        // Enterable but threatened tiles cost 50, safe ones cost 10, and blocked
                        // ones cost 1000000. For example, with Up blocked, Left threatened and
                        // Down and Right safe, the result is whichever of Down and Right came
                        // first in the random order.
                        mv.weigth = 50;
                    }
                    else
                        mv.weigth = 10;
                }
                else
                {
                    mv.weigth = 1000000;
                }
            }

            WeightedMove bestMove = new WeightedMove();
            // Set above the blocked weight so a move is always picked. When all four are blocked,
            // the first direction in the random order is returned rather than Idle.
            bestMove.weigth = 1000001;
            foreach (WeightedMove mv in moveList)
            {
                if (bestMove.weigth > mv.weigth)
                {
                    bestMove = mv;
                }
            }
            return bestMove.move;
        }

        protected ActionMove blastingsBomber()
        {
            // Sudden death is declared when the bombs on the map outnumber the enemies plus three.
            // With 3 enemies, 7 bombs gives 7 > 6, so it is true.
            int maxEnemies = enemies.getEnemies().Count + 3;
            suddenDeath = bombs.bombList.Count > maxEnemies;
            // currentPlacedBomb is the same object held in bombs.bombList, so this decrement
            // changes that bomb's state too. Once the state reaches 0 the reference is dropped and
            // a new bomb becomes possible.
            if (currentPlacedBomb != null)
            {
                if (currentPlacedBomb.state <= 0)
                {
                    currentPlacedBomb = null;
                }
                else
                    currentPlacedBomb.state--;
            }

            // The search must run before bombAndEscape, calcCellScore, pathMoveTowardsEnemy and
            // getMoveFromPath, because all of them read the previous, distance and pathBlocked
            // values it leaves on the tiles.
            List<mapTile> currentPath = generatePaths();
            // A threatened tile or sudden death skips bombing and chasing and falls through to the
            // escape at the end.
            if (!isThereABomb(player.position) && !suddenDeath)
            {
                if (currentPlacedBomb == null)
	            {
                    if (bombImpactSomething(player.position) ||
                                  rand.Next() % RAND_BOMB_FACTOR == 0)
                    {
                        // The bomb is only placed if a reachable, untouched tile fewer than 5
                        // steps away lies outside its blast.
                        if (bombAndEscape(player.position, currentPath))
                        {
                            // Tells the next updateWeights to adopt the bomb that appears on the
                            // player's tile as currentPlacedBomb.
                            triedToPlaceBomb = true;
                            return ActionMove.Bomb;
                        }
                    }
                }

                // Scores are needed only by the score comparison below.
                calcCellScore(currentPath);
                if (enemies.enemyPlayers.Count > 0)
                {
                    player_class enemy = getClosestEnemy();
                    if (enemy != null)
                    {
                        ActionMove bestDir;
                        mapTile tile;
                        // While the bot's bomb is ticking and the enemy is more than 5 steps away,
                        // it takes the direct step, but only if that tile scores at least as high
                        // as the current one. For example, a target scoring 10 against a current 0
                        // is taken; 0 against 10 is not.
                        if (currentPlacedBomb != null &&
                            distance(enemy.position, player.position) > 5)
                        {
                            bestDir = moveTowardsEnemy(enemy);
                            tile = ActionMove2TilePointer(bestDir);
                            mapTile playerTile = map.getTile(player.position);
                            if (tile != null && playerTile != null &&
                                tile.score >= playerTile.score)
                            {
                                return bestDir;
                            }
                        }
                        // Otherwise it follows the searched path to the nearest enemy, then to any
                        // other enemy the search reached. Enemies standing on the same spot as the
                        // nearest one are skipped.
                        bestDir = pathMoveTowardsEnemy(enemy);
                        if (bestDir != ActionMove.Idle)
                            return bestDir;

                        foreach (player_class other in enemies.getEnemies())
                        {
                            if (other.position != enemy.position)
                            {
                                bestDir = pathMoveTowardsEnemy(other);
                                if (bestDir != ActionMove.Idle)
                                    return bestDir;
                            }
                        }
                        // When no path reaches any enemy, it steps straight toward the nearest
                        // one.
                        return moveTowardsEnemy(enemy);
                    }
                }
                // Idle when no enemies are listed or none is alive.
                return ActionMove.Idle;
            }
            return getMoveFromPath(currentPath);
        }

        /// <summary>
        /// Turns a displacement into one step along the axis with the larger magnitude. Positive X
        /// maps to Right and positive Y to Down. For example, (3,-1) gives Right, (0,-2) gives Up
        /// and (0,0) gives Idle. On an exact diagonal such as (2,2), any of the four directions is
        /// chosen at random, including ones pointing away.
        /// </summary>
        protected ActionMove getMoveFromDir(int dirX, int dirY)
        {
            ActionMove residualDir = ActionMove.Idle;
            int absX = Math.Abs(dirX);
            int absY = Math.Abs(dirY);
            if (absX > absY)
            {//X priority :{
                if (dirX > 0)
                    residualDir = ActionMove.Right;
                else if (dirX < 0)
                    residualDir = ActionMove.Left;
            }
            else
            {//ElsY priority :{
                if (absX > 0 && absX == absY)
                {

                    residualDir = randomMove();
                }

                else if (dirY > 0)
                    residualDir = ActionMove.Down;
                else if (dirY < 0)
                    residualDir = ActionMove.Up;
            }
            return residualDir;
        }

        /// <summary>
        /// The direct step towards the enemy, whatever lies in between.
        /// </summary>
        protected ActionMove moveTowardsEnemy(player_class enemy)
        {
            Point enemyPos = enemy.position;
            Point playerPos = player.position;
            // For example, an enemy at (5,2) and the player at (1,3) give (4,-1), so the step is
            // Right.
            return getMoveFromDir(enemyPos.X - playerPos.X, enemyPos.Y - playerPos.Y);
        }

        /// <summary>
        /// The first step of this tick's searched path to the enemy's tile. Idle when the search did
        /// not reach that tile or the first step can't be entered.
        /// </summary>
        protected ActionMove pathMoveTowardsEnemy(player_class enemy)
        {
            // getPathToTile lists the tiles from the target back to the first step, so the last
            // element is the step to take. Next to an enemy, the path is just the enemy's tile.
            // That tile has hasEnemy set and fails checkValidMovement, so the result is Idle.
            List<mapTile> path = new List<mapTile>(0);
            getPathToTile(map.getTile(enemy.position), path);
            if (path.Count == 0 || !checkValidMovement(path[path.Count - 1]))
                return ActionMove.Idle;
            return getMoveFromStep(path[path.Count - 1]);
        }

        /// <summary>
        /// Escapes towards the safest tile the search reached. With no step to take, Block while an
        /// enemy blocks us, else Idle.
        /// </summary>
        protected ActionMove getMoveFromPath(List<mapTile> tiles)
        {
            List<mapTile> path = new List<mapTile>(0);
            // The searched list starts with the player's own tile, so findSafestTile can return
            // that tile. Its empty path then leads to Block or Idle.
            getPathToTile(findSafestTile(tiles, new List<mapTile>(0), MIN_PATH_DISTANCE), path);
            if (path.Count > 0)
                return getMoveFromStep(path[path.Count - 1]);
            return isBlocking() ? ActionMove.Block : ActionMove.Idle;
        }

        /// <summary>
        /// The direction from the player's tile to a neighbouring tile.
        /// </summary>
        protected ActionMove getMoveFromStep(mapTile step)
        {
            // Expects a tile next to the player, so the offset is ±1 on a single axis.
            Point playerPos = player.position;
            return getMoveFromDir(step.position.X - playerPos.X, step.position.Y - playerPos.Y);
        }

        /// <summary>
        /// Manhattan distance: (1,1) and (4,3) are 3 + 2 = 5 apart.
        /// </summary>
        protected int distance(Point first, Point second)
        {
            return Math.Abs(first.X - second.X) + Math.Abs(first.Y - second.Y);
        }

        protected int getClosestEnemyDistance()
        {
            player_class enemy = getClosestEnemy();
            // Stays at the sentinel when no enemy is alive. generatePaths then clamps the search
            // depth to MAX_PATH_DISTANCE.
            int minDistance = MAX_ENEMY_DISTANCE;
            if (enemy != null)
            {
                Point enemyPos = enemy.position;
                Point playerPos = player.position;
                minDistance = Math.Abs(playerPos.X - enemyPos.X) +
                    Math.Abs(playerPos.Y - enemyPos.Y);
            }
            return minDistance;
        }

        /// <summary>
        /// Counts how many of the four sides are not walkable or lie off the map, giving 0 to 4. A
        /// corridor tile with walls on its left and right gives 2. A null tile gives 0.
        /// </summary>
        protected int calculateWeight(mapTile tileX)
        {
            int weight = 0;
            if (tileX != null)
            {
                mapTile up = tileX.up;
                if (up != null)
                    weight = up.walkAble ? 0 : 1;
                else weight = 1;

                mapTile down = tileX.down;
                if (down != null)
                    weight += down.walkAble ? 0 : 1;
                else weight += 1;

                mapTile left = tileX.left;
                if (left != null)
                    weight += left.walkAble ? 0 : 1;
                else weight += 1;

                mapTile right = tileX.right;
                if (right != null)
                    weight += right.walkAble ? 0 : 1;
                else weight += 1;

            }
            return weight;
        }

        protected int calcCellBombWeight(mapTile tileNext)
        {
            // Uses the same 50/10 costs that randomBomber gives threatened and safe tiles.
            return isThereABomb(tileNext.position) ? 50 : 10;
        }

        /// <summary>
        /// A tile can be entered only if it is walkable and holds no enemy, bomb or crate. Its
        /// lowest covering bomb state must also be at least 3, so tiles under a bomb in state 3 or
        /// more still count as enterable.
        /// </summary>
        protected bool checkValidMovement(mapTile tileNext)
        {
            if (tileNext == null)
            {
                return false;
            }
            return tileNext.walkAble && 
                   !tileNext.hasEnemy && !tileNext.hasBomb &&
                   !tileNext.destructable &&
                   (tileNext.bombState >= 3);
        }

        protected bool checkBombSafe()
        {
            // Scans offsets -4 through 3 on each axis around the player. It returns true at the
            // first walkable tile not in the player's own blast. Only walkability and position are
            // tested, not whether a path leads to that tile.
            for (int w = -4; w < 4; w++)
            {
                for (int h = -4; h < 4; h++)
                {
                    if (!(w == 0 && h == 0))
                    {
                        Size offset = new Size(w, h);
                        Point tmpPos = Point.Add(player.position, offset);
                        mapTile tmpTile = map.getTile(tmpPos);
                        if (tmpTile != null && tmpTile.walkAble)
                        {
                            List<mapTile> bombTiles = map.getTilesInBombRange(player.position);
                            bool inRange = false;
                            foreach (mapTile tile in bombTiles)
                            {
                                if (tmpTile == tile)
                                {
                                    inRange = true;
                                }
                            }
                            // Safe once a walkable tile lies outside the blast.
                            if (!inRange)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        protected bool isThereABomb(Point position)
        {
            // The position must be on the map, because the tile is dereferenced without a null
            // check.
            mapTile playerTile = map.getTile(position);
            // The tile's own marks decide first: a bomb on it, or a bombState lowered below the
            // maximum by updateWeights, means threatened. Only an unmarked tile is checked against
            // every bomb's blast tiles.
            if (playerTile.bombState >= abomb.BOMB_MAX_STATE && playerTile.hasBomb == false)
            {//5 = max -> else there is a bomb around
                foreach (abomb bomb in bombs.bombList)
                {
                    foreach (mapTile tile in map.getTilesInBombRange(bomb.position))
                    {
                        if (playerTile.position == tile.position)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// True when some tile reached by the search would escape this bomb. Such a tile is
        /// walkable, free of bombs and enemies, reached without crossing a blocker, fewer than 5
        /// steps away, under no bomb at all, and outside the blast of a bomb at the given position.
        /// A qualifying tile at distance 3 is enough; one at distance 5 is not.
        /// </summary>
        protected bool bombAndEscape(Point position, List<mapTile> accessibleTiles)
        {
            List<mapTile> mapTileList = map.getTilesInBombRange(position);
            foreach (mapTile tileX in accessibleTiles)
            {
                if (tileX.walkAble && !tileX.pathBlocked && 
                    !tileX.hasBomb && !tileX.hasEnemy &&
                    tileX.distance < 5 && tileX.bombState == abomb.BOMB_MAX_STATE)
                {
                    bool inRange = false;
                    foreach (mapTile tile in mapTileList)
                    {
                        if (tile.position == tileX.position)
                        {
                            inRange = true;
                        }
                    }
                    if (inRange == false)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True if the blast from this position would hit a crate or the tile of any living enemy.
        /// Tiles are matched by position.
        /// </summary>
        protected bool bombImpactSomething(Point position)
        {
            List<mapTile> mapTileList = map.getTilesInBombRange(position);
            foreach (mapTile tile in mapTileList)
            {
                if (tile.destructable)
                {
                    return true;
                }
            }
            foreach (player_class enemy in enemies.getEnemies())
            {
                if (!enemy.dead)
                {
                    mapTile tileX = map.getTile(enemy.position);
                    foreach (mapTile tile in mapTileList)
                    {
                        if (tileX.position == tile.position)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when a tile next to the player holds an enemy and lies under some bomb's blast,
        /// with bombState below the maximum. getMoveFromPath reports this as Block.
        /// </summary>
        protected bool isBlocking()
        {
            mapTile playerTile = map.getTile(player.position);
            if (playerTile != null)
            {
                mapTile up = playerTile.up;
                if (up != null && up.hasEnemy && up.bombState < abomb.BOMB_MAX_STATE)
                {
                    return true;
                }
                mapTile down = playerTile.down;
                if (down != null && down.hasEnemy && down.bombState < abomb.BOMB_MAX_STATE)
                {
                    return true;
                }
                mapTile left = playerTile.left;
                if (left != null && left.hasEnemy && left.bombState < abomb.BOMB_MAX_STATE)
                {
                    return true;
                }
                mapTile right = playerTile.right;
                if (right != null && right.hasEnemy && right.bombState < abomb.BOMB_MAX_STATE)
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Runs at the start of each render. Weight is recomputed from the walls and then raised by
        /// bombs and enemies. hasBomb and hasEnemy are only set to true here, and bombState is only
        /// lowered.
        /// </summary>
        protected void updateWeights()
        {
            int height, width;

            //weight tiles by surrounding walls
            width = 0;
            while (width < map.size.X)
            {
                height = 0;
                while (height < map.size.Y)
                {
                    // getTile must return a tile for every coordinate inside map.size, since the
                    // result is dereferenced without a check.
                    mapTile tileX = map.getTile(width, height);
                    // A tile's weight is its own blocked sides plus 1 for each neighbour that has
                    // any blocked side, giving 0 to 8. An open tile whose upper neighbour touches
                    // a wall gets 0 + 1 = 1.
                    int weight = calculateWeight(tileX);
                    tileX.weight = weight;

                    mapTile up = tileX.up;
                    if (up != null && calculateWeight(up) > 0)
                    {
                        tileX.weight = weight + 1;
                    }
                    mapTile down = tileX.down;
                    if (down != null && calculateWeight(down) > 0)
                    {
                        tileX.weight = tileX.weight + 1;
                    }
                    mapTile left = tileX.left;
                    if (left != null && calculateWeight(left) > 0)
                    {
                        tileX.weight = tileX.weight + 1;
                    }
                    mapTile right = tileX.right;
                    if (right != null && calculateWeight(right) > 0)
                    {
                        tileX.weight = tileX.weight + 1;
                    }
                    height++;
                }
                width++;
            }

            //mark bomb position
            foreach (abomb bomb in bombs.bombList)
            {
                mapTile tileX = map.getTile(bomb.position);
                tileX.hasBomb = true;
                // Adopts the bomb under the player only after blastingsBomber asked for one, so a
                // bomb already lying there is not claimed by mistake.
                if (bomb.position == player.position && triedToPlaceBomb)
                {
                    triedToPlaceBomb = false;
                    currentPlacedBomb = bomb;
                }
                List<mapTile> blastTiles = map.getTilesInBombRange(bomb.position);
                foreach (mapTile blastTile in blastTiles)
                {
                    // A blast tile gains 105 minus the bomb's state, so lower states weigh more:
                    // state 5 adds 100 and state 1 adds 104. Overlapping blasts add up.
                    blastTile.weight = ((105 - bomb.state) + blastTile.weight);
                    // The min keeps the lowest state of all bombs covering the tile, which
                    // checkValidMovement, isThereABomb and isBlocking compare against.
                    blastTile.bombState = Math.Min(blastTile.bombState, bomb.state);
                }
            }
            //mark enemy position
            foreach (player_class player in enemies.getEnemies())
            {
                // Inside this loop, player is the enemy from the list and not this.player. Each
                // living enemy adds 10 to its own tile and to each neighbour.
                if (!player.dead)
                {
                    mapTile tileX = map.getTile(player.position);
                    tileX.hasEnemy = true;
                    if (tileX != null)
                    {
                        tileX.weight = tileX.weight + 10;
                        mapTile up = tileX.up;
                        if (up != null)
                        {
                            up.weight = up.weight + 10;
                        }
                        mapTile down = tileX.down;
                        if (down != null)
                        {
                            down.weight = down.weight + 10;
                        }
                        mapTile left = tileX.left;
                        if (left != null)
                        {
                            left.weight = left.weight + 10;
                        }
                        mapTile right = tileX.right;
                        if (right != null)
                        {
                            right.weight = right.weight + 10;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Follows previous links back from the tile, adding every tile except the one whose
        /// previous is null, which is the search start. For a start S, then A, then target B, the
        /// list becomes [B, A] and A is the first step. The result is empty for the start tile or
        /// for a tile with no previous link. Tiles are appended to the list that is passed in.
        /// </summary>
        protected void getPathToTile(mapTile tile, List<mapTile> path)
        {
            if (tile != null)
            {
                while (tile.previous != null)
                {
                    path.Add(tile);
                    tile = tile.previous;
                    if (tile == null)
                        return;
                }
            }
        }

        /// <summary>
        /// Relaxes one neighbour of previous. Stepping straight back to previous's own parent is
        /// skipped, and so is any step past maxDistance. Crates, bombs and enemies can be entered,
        /// but they set pathBlocked, which every tile reached through them inherits. A tile fitting
        /// none of the four conditions below is not entered.
        /// </summary>
        protected void checkTilePath(mapTile currentTile, mapTile previous, 
            int currentCost,
            List<mapTile> tiles, Queue<mapTile> queue,
            int maxDistance)
        {
            if (previous.previous != currentTile && currentTile != null &&
                previous.distance + 1 <= maxDistance)
            {
                if (currentTile.walkAble || currentTile.destructable ||
                    currentTile.hasBomb || currentTile.hasEnemy)
                {

                    // The path cost adds the neighbour's weight to the parent's cost. A parent at
                    // 12 and a tile of weight 3 give 15, so a tile already holding 20 is relinked
                    // to this parent.
                    int stepCost = currentTile.weight + currentCost;
                    bool blocksPath = currentTile.destructable ||
                                currentTile.hasBomb ||
                                currentTile.hasEnemy;

                    // A tile already reached is relinked to the cheaper parent, with its cost,
                    // distance and pathBlocked updated. It is not queued or listed again, so each
                    // tile appears once in the result.
                    if (currentTile.previous != null)
                    {
                        if (currentTile.totalCost > stepCost)
                        {
                            currentTile.totalCost = stepCost;
                            currentTile.previous = previous;
                            currentTile.distance = previous.distance + 1;
                            currentTile.pathBlocked = (previous.pathBlocked || blocksPath);
                        }
                    }
                    else
                    {
                        currentTile.totalCost = stepCost;
                        currentTile.previous = previous;
                        currentTile.distance = previous.distance + 1;
                        queue.Enqueue(currentTile);
                        tiles.Add(currentTile);
                        currentTile.visitedPath = true;
                        currentTile.pathBlocked = (previous.pathBlocked || blocksPath);
                    }
                }
            }
        }

        /// <summary>
        /// Every score is zeroed first, because calcIndividualTileScore only scores tiles whose
        /// score is 0 or less. Without the reset, last tick's values would stay.
        /// </summary>
        protected void calcCellScore(List<mapTile> availableTiles)
        {
            foreach (mapTile cell in availableTiles)
            {
                cell.score = 0;
            }
            foreach (mapTile cell in availableTiles)
            {
                calcIndividualTileScore(cell);
            }
        }

        /// <summary>
        /// A non-crate tile gains 10 for each direction with a crate next to it, or a crate two
        /// tiles away past a walkable tile. It also gains 100 for each enemy within Manhattan
        /// distance 2 that stands on the tile, next to it, or two tiles away in a straight line
        /// past a walkable tile. A crate above and an enemy two tiles right past open floor give 10
        /// + 100 = 110. A diagonal enemy adds nothing.
        /// </summary>
        protected void calcIndividualTileScore(mapTile cell)
        {
            if (cell != null)
            {
                if (cell.score <= 0)
                {
                    if (!cell.destructable)
                    {
                        mapTile up = cell.up;
                        if (up != null)
                        {
                            if (up.destructable)
                            {
                                cell.score = cell.score + 10;
                            }
                            else if (up.walkAble && 
                                     up.up != null && up.up.destructable)
                            {
                                cell.score = cell.score + 10;
                            }
                        }
                        mapTile down = cell.down;
                        if (down != null)
                        {
                            if (down.destructable)
                            {
                                cell.score = cell.score + 10;
                            }
                            else if (down.walkAble && 
                                     down.down != null && down.down.destructable)
                            {
                                cell.score = cell.score + 10;
                            }
                        }
                        mapTile left = cell.left;
                        if (left != null)
                        {
                            if (left.destructable)
                            {
                                cell.score = cell.score + 10;
                            }
                            else if (left.walkAble && 
                                     left.left != null && left.left.destructable)
                            {
                                cell.score = cell.score + 10;
                            }
                        }
                        mapTile right = cell.right;
                        if (right != null)
                        {
                            if (right.destructable)
                            {
                                cell.score = cell.score + 10;
                            }
                            else if (right.walkAble &&
                                     right.right != null && right.right.destructable)
                            {
                                cell.score = cell.score + 10;
                            }
                        }
                        foreach(player_class e in enemies.getEnemies())
                        {
                            Point cellPos = cell.position;
                            Point ePos = e.position;
                            if (Math.Abs(cellPos.X - ePos.X) +
                                Math.Abs(cellPos.Y - ePos.Y) <= 2)
                            {
                                if (cell.position == e.position)
                                    cell.score = cell.score + 100;
                                else
                                {
                                    up = cell.up;
                                    if (up != null)
                                    {
                                        if (up.position == e.position)
                                            cell.score = cell.score + 100;
                                        else
                                        {
                                            if (up.walkAble &&
                                                up.up != null &&
                                                up.up.position == e.position)
                                                cell.score = cell.score + 100;
                                        }
                                    }
                                    down = cell.down;
                                    if (down != null)
                                    {
                                        if (down.position == e.position)
                                            cell.score = cell.score + 100;
                                        else
                                        {
                                            if (down.walkAble &&
                                                down.down != null &&
                                                down.down.position == e.position)
                                                cell.score = cell.score + 100;
                                        }
                                    }
                                    left = cell.left;
                                    if (left != null)
                                    {
                                        if (left.position == e.position)
                                            cell.score = cell.score + 100;
                                        else
                                        {
                                            if (left.walkAble &&
                                                left.left != null &&
                                                left.left.position == e.position)
                                                cell.score = cell.score + 100;
                                        }
                                    }
                                    right = cell.right;
                                    if (right != null)
                                    {
                                        if (right.position == e.position)
                                            cell.score = cell.score + 100;
                                        else
                                        {
                                            if (right.walkAble &&
                                                right.right != null &&
                                                right.right.position == e.position)
                                                cell.score = cell.score + 100;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Breadth-first search from the player's tile. It returns every tile reached, in discovery
        /// order, with the start tile first.
        /// </summary>
        protected List<mapTile> generatePaths()
        {
            List<mapTile> currentPath = new List<mapTile>(0);
            Queue<mapTile> queue = new Queue<mapTile>(0);

            mapTile destination;

            mapTile current = map.getTile(player.position);
            current.totalCost = 0;
            current.distance = 0;
            queue.Enqueue(current);
            currentPath.Add(current);

            int enemyDist = getClosestEnemyDistance();
            // The depth follows the nearest enemy's distance, clamped to 10 through 30. An enemy 4
            // away gives 10, one 18 away gives 18, and no enemy gives 30.
            int distMax = Math.Min(MAX_PATH_DISTANCE, enemyDist);
            distMax = Math.Max(MIN_PATH_DISTANCE, distMax);
            do
            {
                destination = queue.Dequeue();
                if (destination != null)
                {

                    checkTilePath(destination.up, destination, 
                        destination.totalCost, currentPath, 
                        queue, distMax);
                    checkTilePath(destination.down, destination, 
                        destination.totalCost, currentPath, 
                        queue, distMax);
                    checkTilePath(destination.left, destination, 
                        destination.totalCost, currentPath, 
                        queue, distMax);
                    checkTilePath(destination.right, destination, 
                        destination.totalCost, currentPath, 
                        queue, distMax);
                }
            } while (queue.Count > 0);
            return currentPath;
        }

        /// <summary>
        /// Returns the living enemy at the smallest Manhattan distance, or null when none is alive.
        /// The strict comparison keeps the earlier enemy in the list on ties.
        /// </summary>
        protected player_class getClosestEnemy()
        {
            player_class bestEnemy = null;
            int bestDistance = MAX_ENEMY_DISTANCE;
            foreach (player_class enemy in enemies.getEnemies())
            {
                if (!enemy.dead)
                {
                    Point enemyPos = enemy.position;
                    Point ourPos = player.position;
                    int enemyDist = Math.Abs(ourPos.X - enemyPos.X) +
                                    Math.Abs(ourPos.Y - enemyPos.Y);
                    if (enemyDist < bestDistance)
                    {
                        bestEnemy = enemy;
                        bestDistance = enemyDist;
                    }
                }
            }
            return bestEnemy;
        }

        /// <summary>
        /// Gives the neighbour tile for a direction. It is null for Bomb, Idle, Say and Block, at
        /// the map edge, or when the player's position has no tile.
        /// </summary>
        protected mapTile ActionMove2TilePointer(ActionMove move)
        {
            mapTile destination = null;
            mapTile current = map.getTile(player.position);
            if (current != null)
            {
                if (move == ActionMove.Up)
                {
                    destination = current.up;
                }
                else if (move == ActionMove.Down)
                {
                    destination = current.down;
                }
                else if (move == ActionMove.Left)
                {
                    destination = current.left;
                }
                else if (move == ActionMove.Right)
                {
                    destination = current.right;
                }
            }
            return destination;
        }

        /// <summary>
        /// Walks the tiles in list order, skipping blacklisted positions and tiles whose path
        /// crosses a blocker. The first eligible tile is taken even if it cannot be entered. A
        /// later one replaces it only when it is lighter and enterable. The scan stops at the first
        /// eligible tile at maxDistance or beyond and returns the best so far. The blacklist must
        /// not be null. For example, a start tile of weight 104 inside a blast is replaced by an
        /// enterable neighbour of weight 3.
        /// </summary>
        protected mapTile findSafestTile(List<mapTile> tiles, List<mapTile> blackList, int maxDistance)
        {
            if (tiles != null && tiles.Count > 0)
            {
                mapTile bestTile = null;
                foreach (mapTile tile in tiles)
                {
                    bool blackListed = false;
                    foreach (mapTile tileX in blackList)
                    {
                        if (tile.position == tileX.position)
                        {
                            blackListed = true;
                            break;
                        }
                    }
                    if (blackListed)
                        continue;
                    if (tile.pathBlocked == false)
                    {
                        if (tile.distance >= maxDistance) //no need to go further
                        {
                            return bestTile;
                        }
                        else if (bestTile == null ||
                                 (tile.weight < bestTile.weight && checkValidMovement(tile)))
                        {
                            bestTile = tile;
                        }
                    }
                }
                return bestTile;
            }
            return null;
        }

        /// <summary>
        /// Call once per tick, before getAction. updateWeights runs first so the strategies see
        /// this tick's bombs and enemies. A mode not listed here leaves actionMove unchanged, so
        /// the previous move is repeated.
        /// </summary>
        public void render(AiRenderMode mode)
        {
            updateWeights();
            PreviousActionMove = actionMove;

            if (mode == AiRenderMode.IDLE)
            {
                actionMove = ActionMove.Idle;
            }
            else if (mode == AiRenderMode.taunt)
            {
                actionMove = ActionMove.Say;
            }
            else if (mode == AiRenderMode.random)
            {
                actionMove = randomMove();
            }
            else if (mode == AiRenderMode.randomBomber)
            {
                actionMove = randomBomber();
            }
            else if (mode == AiRenderMode.blastingsBomber)
            {
                actionMove = blastingsBomber();
            }
        }

        /// <summary>
        /// Turns the chosen move into the command text. Idle and any unlisted value give an empty
        /// string. Block sends a fixed SAY message instead of a move.
        /// </summary>
        public string getAction()
        {
            switch (this.actionMove)
            {
                case ActionMove.Bomb:
                    return "BOMB";

                case ActionMove.Down:
                    return "DOWN";
                
                case ActionMove.Left:
                    return "LEFT";

                case ActionMove.Right:
                    return "RIGHT";

                case ActionMove.Up:
                    return "UP";   

                case ActionMove.Say:
                    return "SAY " + sayMessage;

                case ActionMove.Idle:
                    return "";

                case ActionMove.Block:
                    return "SAY Blocking!";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the same move that getAction formats, as the enum value.
        /// </summary>
        public ActionMove getActionMove()
        {
            return actionMove;
        }
    }
}
