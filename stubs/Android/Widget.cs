// Stand-in for Android.Widget: text, button, list, progress, image and layout views.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
        public void SetMaxLines(int maxLines) { }
        public void SetMinLines(int minLines) { }
        public void SetRawInputType(InputTypes type) { }
        public void SetHintTextColor(ColorStateList colors) { }
        public void SetHintTextColor(Color color) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetAllCaps(bool allCaps) { }
        public void SetTextColor(Color color) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public Drawable IndeterminateDrawable { get; } = new Drawable();
        public Drawable ProgressDrawable { get; } = new Drawable();
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }
}
