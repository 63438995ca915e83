// Android resource ids of this app, as the Android build generates them from Resources/.
[assembly: global::Android.Runtime.ResourceDesignerAttribute("PELLATIA.Droid.Resource", IsApplication = true)]

namespace PELLATIA.Droid
{
    public partial class Resource
    {
        public partial class Attribute
        {
            public const int colorPrimary = 0x7f0300e5;
        }

        public partial class Drawable
        {
            public const int gray_button_background = 0x7f070060;
            public const int robot = 0x7f070061;
        }

        public partial class Id
        {
            public const int cropImageView = 0x7f0b0040;
            public const int image = 0x7f0b0041;
            public const int subtitleText = 0x7f0b0042;
            public const int text = 0x7f0b0043;
        }

        public partial class Layout
        {
            public const int collection_cell = 0x7f0e0020;
        }
    }
}
