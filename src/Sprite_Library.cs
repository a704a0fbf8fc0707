using System.Drawing;
using System.Collections.Generic;

/// <summary>
/// Library for storing bitmaps returns a bitmap if the bitmap exists
/// </summary>
public class Sprite_Library
{
    protected _GUIlog log;
    /// <summary>
    /// Creates a new library of bitmaps
    /// </summary>
	public Sprite_Library()
	{
        log = _GUIlog.getInstance();
	}
    /// <summary>
    /// Add a new sprite from the resource files
    /// </summary>
    /// <param name="name">the name of the sprite in the resource file</param>
    /// <returns>true if the sprite was added to the library sprite list</returns>
    public bool AddSprite(string name)
    {
        // A name already loaded returns true without reloading it from the "sprites" resources.
        if(Sprites.ContainsKey(name)) return true;
        Bitmap temp = Module1.loadBitmap(name, "sprites");
        if(temp != null)
        {
            Sprites.Add(name, temp);
            return true;
        }
        //error message...
        this.log.write("Error adding sprite: "+name, this.log.DefaultTextColor, this.log.DefaultBackground);
        return false;
    }
    /// <summary>
    /// Get's a reference to a loaded bitmap in the sprite library
    /// </summary>
    /// <param name="name">The name of the bitmap as in the resource file</param>
    /// <returns>a bitmap if exists, or null</returns>
    public Bitmap GetSprite(string name)
    {
        Bitmap self = null;
        if(Sprites.ContainsKey(name)) self = Sprites[name];
        return self;
    }

    /// <summary>
    /// The reference is readonly, but the dictionary contents are not. Keys are case-sensitive, as
    /// the default comparer is.
    /// </summary>
    public readonly System.Collections.Generic.Dictionary<string, Bitmap> Sprites = new System.Collections.Generic.Dictionary<string, Bitmap>();
}
