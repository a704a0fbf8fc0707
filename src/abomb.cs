/*
 * Holds one bomb's grid position, state counter and remove and explode flags.
 */
using System.Drawing;

public class abomb
{
    public static int BOMB_MAX_STATE = 5;
    public static int BOMB_RANGE = 2;

    public Point position;
    public int state;
    public bool remove;
    public bool explode;
    public abomb() { explode = false; }
}
