/*
 * A Java.Lang.Object subclass that holds one .NET object as its binding context.
 */
using Java.Lang;

namespace PELLATIA.Droid.CustomRenderers.CarouselViewControl
{
    public class Tag : Object
    {
        public object BindingContext { get; set; }
    }
}
