/// <summary>
/// The kind of a map tile, as decoded from the server's map characters.
/// </summary>
public enum TileType { indestructible_wall, walkable_grass, destructible_rock, broken_brick, unkown }

/// <summary>
/// What the ai decided to do this tick.
/// </summary>
public enum ActionMove { Up, Down, Left, Right, Bomb, Say, Idle, Block }

/// <summary>
/// The strategy ai_class.render uses to pick a move.
/// </summary>
public enum AiRenderMode { IDLE, taunt, random, randomBomber, blastingsBomber }

/// <summary>
/// Which block of the server's round _Tcp_Logic is reading.
/// </summary>
public enum ServerState { waiting4Command, PLAYERS, BOMBS, gameData, mapData, gameover }
