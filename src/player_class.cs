using System;
using System.Drawing;

/// <summary>
/// One player on the map, ours or an enemy. position holds a boxed Point.
/// </summary>
public class player_class
{
    public ValueType position;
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
        Point p = (Point)this.position;
        p.X = Module1.readInt(text.Substring(2), p.X);
        this.position = p;
    }

    public void setY(string text)
    {
        Point p = (Point)this.position;
        p.Y = Module1.readInt(text.Substring(2), p.Y);
        this.position = p;
    }
}
