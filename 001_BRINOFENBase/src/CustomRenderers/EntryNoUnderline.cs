/*
 * Entry subclass adding two bindable colors, registered with nameof so the property names track
 * the wrapper names.
 */
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
    public class EntryNoUnderline : Entry
    {
        /// <summary>
        /// The hint color defaults to black when not set.
        /// </summary>
        public static readonly BindableProperty HintTextColorProperty =
            BindableProperty.Create(nameof(HintTextColor), typeof(Color), typeof(EntryNoUnderline), Color.Black);

        public Color HintTextColor
        {
            get { return (Color)GetValue(HintTextColorProperty); }
            set { SetValue(HintTextColorProperty, value); }
        }

        /// <summary>
        /// The frame color defaults to Color.Transparent.
        /// </summary>
        public static readonly BindableProperty FrameColorProperty =
            BindableProperty.Create(nameof(FrameColor), typeof(Color), typeof(EntryNoUnderline), Color.Transparent);

        public Color FrameColor
        {
            get { return (Color)GetValue(FrameColorProperty); }
            set { SetValue(FrameColorProperty, value); }
        }
    }
}
