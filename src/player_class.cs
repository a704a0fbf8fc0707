using System.Drawing;

/// <summary>
/// One player on the map, ours or an enemy.
/// </summary>
public class player_class
{
    public Point position;
    public bool dead;

    public player_class()
    {
        this.position = new Point(0, 0);
        this.dead = false;
    }

    /// <summary>
    /// Reads the server's "X 5" line. A value that can't be read keeps the old one.
    /// </summary>
    public void setX(string text)
    {
        this.position.X = Module1.readInt(text.Substring(2), this.position.X);
    }

    public void setY(string text)
    {
        this.position.Y = Module1.readInt(text.Substring(2), this.position.Y);
    }
}
