/*
 * Static helpers: TakeScreenCap writes the back buffer to a PNG file, ColorSwap returns a
 * recolored copy of a texture, and SplitString adds line breaks so text fits a width.
 * TakeScreenCap and ColorSwap share the static pixels array, and each call replaces it with a new
 * buffer sized to its image.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// Class used to store various utility methods for the game.
/// </summary>
class Utils
{
    static Color[] pixels;

    /// <summary>
    /// Saves what is in the back buffer as the next free screenshots/screenshot_NNNN.png in the
    /// folder the game runs from.
    /// </summary>
    public static void TakeScreenCap( GraphicsDevice device )
    {
        int width = device.PresentationParameters.BackBufferWidth;
        int height = device.PresentationParameters.BackBufferHeight;

        pixels = new Color[width * height];
        device.GetBackBufferData( pixels );

        string folder = Path.Combine( AppContext.BaseDirectory, "screenshots" );
        Directory.CreateDirectory( folder );

        int number = 1;
        // Tries screenshot_0001.png, then 0002 and so on, and stops at the first name not already
        // on disk.
        while( File.Exists( Path.Combine( folder, string.Format( "screenshot_{0:D4}.png", number ) ) ) )
            number++;

        using( Texture2D shot = new Texture2D( device, width, height ) )
        using( FileStream stream = File.Create( Path.Combine( folder, string.Format( "screenshot_{0:D4}.png", number ) ) ) )
        {
            shot.SetData( pixels );
            shot.SaveAsPng( stream, width, height );
        }
    }

    public static Texture2D ColorSwap( Texture2D texture, Color target, Color swap, Color epsilon, bool preserveDifference, GraphicsDevice device )
    {
        int size = texture.Width * texture.Height;
        pixels = new Color[size];
        texture.GetData( pixels );

        // An epsilon of Color.Black means exact matching only; any other value sets separate R, G
        // and B tolerances.
        bool hasEpsilon = epsilon != Color.Black;

        for( int i = 0; i < size; i++ )
        {
            // Fully transparent pixels and pixels already equal to swap are left alone.
            if( pixels[i].A == 0 )
                continue;

            if( pixels[i] == swap )
                continue;

            if( pixels[i] == target )
            {
                pixels[i] = swap;
                continue;
            }

            if( hasEpsilon )
            {
                if( Math.Abs( target.R - pixels[i].R ) <= epsilon.R &&
                   Math.Abs( target.G - pixels[i].G ) <= epsilon.G &&
                   Math.Abs( target.B - pixels[i].B ) <= epsilon.B )
                {
                    if( preserveDifference )
                    {
                        // Keeps shading by taking each channel's distance from target away from
                        // swap: target R 200, pixel R 190 and swap R 100 give 90. In this branch
                        // the pixel keeps its own alpha, unlike the full replacement below.
                        pixels[i].R = (byte)( swap.R - Math.Abs( pixels[i].R - target.R ) );
                        pixels[i].G = (byte)( swap.G - Math.Abs( pixels[i].G - target.G ) );
                        pixels[i].B = (byte)( swap.B - Math.Abs( pixels[i].B - target.B ) );
                    }
                    else
                    {
                        pixels[i] = swap;
                    }
                }
            }
        }

        // The source texture is only read; the caller gets a new texture.
        Texture2D tex = new Texture2D( device, texture.Width, texture.Height );
        tex.SetData( pixels );

        return tex;
    }

    public static string SplitString( string text, SpriteFont font, float scale, int lineLength )
    {
        string output = string.Empty;
        int lastSpace = 0, lastLine = 0;

        for( int i = 0; i < text.Length; i++ )
        {
            if( text[i] != ' ' )
                continue;

            // While the text from the line start to this space still fits, this space is kept as
            // the latest break point.
            if( font.MeasureString( text.Substring( lastLine, i - lastLine ) ).X * scale < lineLength )
            {
                lastSpace = i;
                continue;
            }    

            // If no earlier space fit, the break falls at this space, so an overlong word still
            // becomes a line of its own.
            if( lastSpace <= lastLine )
                lastSpace = i;

            output += text.Substring( lastLine, lastSpace - lastLine ) + '\n';
            // The next segment starts at the break space, and moving i there makes the loop go on
            // just after it.
            lastLine = lastSpace;
            i = lastSpace;
        }

        // The last word still breaks at the last space that fits when it overflows the line.
        if( lastSpace > lastLine && font.MeasureString( text.Substring( lastLine ) ).X * scale >= lineLength )
        {
            output += text.Substring( lastLine, lastSpace - lastLine ) + '\n';
            lastLine = lastSpace;
        }

        output += text.Substring( lastLine, text.Length - lastLine );

        return output;
    }
}
