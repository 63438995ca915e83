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
        public int MaxLines { get; private set; }
        public int MinLines { get; private set; }
        public InputTypes InputType { get; private set; }
        public ColorStateList HintTextColors { get; private set; }
        public int CurrentTextColor { get; private set; }
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetMinLines(int minLines) => MinLines = minLines;
        public void SetRawInputType(InputTypes type) => InputType = type;
        public void SetHintTextColor(ColorStateList colors) => HintTextColors = colors;
        public void SetHintTextColor(Color color) => HintTextColors = ColorStateList.ValueOf(color);
        /// <summary>
        /// SetTypeface and SetAllCaps do nothing in this stub, while Android changes the font and
        /// capitalization of the text it draws.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public void SetAllCaps(bool allCaps) { }
        public void SetTextColor(Color color) => CurrentTextColor = color;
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
