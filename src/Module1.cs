using System.Drawing;
using System.IO;
using System.Reflection;

/// <summary>
/// Helpers for reading the server's values and loading the program's resources.
/// </summary>
public static class Module1
{
    /// <summary>
    /// Reads an int, or gives fallback when the text can't be read.
    /// </summary>
    public static int readInt(string text, int fallback)
    {
        int value;
        return int.TryParse(text, out value) ? value : fallback;
    }

    /// <summary>
    /// Reads a position "x,y" into a Point. A field that can't be read gives 0.
    /// </summary>
    public static Point readPoint(string text)
    {
        string[] xy = text.Split(',');
        return new Point(readInt(xy[0], 0), (xy.Length > 1) ? readInt(xy[1], 0) : 0);
    }

    /// <summary>
    /// Gives the bitmap of that name from the program's resources, or null when there is none.
    /// </summary>
    public static Bitmap loadBitmap(string name, string resources)
    {
        Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resources + "." + name + ".png");
        return (stream == null) ? null : new Bitmap(stream);
    }
}
