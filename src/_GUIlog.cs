using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The program's log. Appends each line in its colours to the box the window hands it, from any
/// thread. Lines written before there is a box go to standard output.
/// </summary>
public class _GUIlog
{
    protected static _GUIlog singleton = null;

    /// <summary>
    /// Call this method to get singleton
    /// </summary>
    public static _GUIlog getInstance()
    {
        if (singleton == null)
            singleton = new _GUIlog();
        return singleton;
    }

    public RichTextBox logBox = null;

    public Color DefaultTextColor = Color.Black;
    public Color DefaultBackground = Color.White;

    protected delegate void WriteEvent(string text, Color textColor, Color background);

    public void write(string text)
    {
        this.write(text, this.DefaultTextColor, this.DefaultBackground);
    }

    public void write(string text, Color textColor)
    {
        this.write(text, textColor, this.DefaultBackground);
    }

    public void write(string text, Color textColor, Color background)
    {
        RichTextBox box = this.logBox;
        if (box == null)
        {
            Console.WriteLine(text);
        }
        else if (box.InvokeRequired)
        {
            box.BeginInvoke(new WriteEvent(this.write), text, textColor, background);
        }
        else
        {
            box.SelectionStart = box.TextLength;
            box.SelectionLength = 0;
            box.SelectionColor = textColor;
            box.SelectionBackColor = background;
            box.AppendText(text + "\n");
        }
    }
}
