// Stand-in for Android.Graphics and Android.Graphics.Drawables: colours, typefaces, bitmaps and drawables.
using Android.Content.Res;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object { }

    public readonly struct Color
    {
        readonly int argb;
        public Color(int argb) => this.argb = argb;
        public Color(byte r, byte g, byte b, byte a) => argb = a << 24 | r << 16 | g << 8 | b;
        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
        public static implicit operator int(Color c) => c.argb;
    }

    public class Typeface
    {
        readonly string path;
        Typeface(string path) => this.path = path;
        // As on Android, a missing font asset fails here.
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            mgr.Open(path).Dispose();
            return new Typeface(path);
        }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class PorterDuff
    {
        public sealed class Mode
        {
            Mode() { }
            public static readonly Mode SrcIn = new Mode();
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>
    /// These drawables keep and draw nothing: the colour passed to SetColorFilter, the
    /// ColorDrawable constructor or SetColor is dropped, unlike Android.
    /// </summary>
    public class Drawable
    {
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
    }

    public class GradientDrawable : Drawable
    {
        public void SetColor(int argb) { }
    }
}
