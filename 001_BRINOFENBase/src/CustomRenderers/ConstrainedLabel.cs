/*
 * Label that adds a bindable integer MaxLines, which defaults to 10 when unset.
 */
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	public class ConstrainedLabel : Label
	{
		public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create ("MaxLines", typeof(int), typeof(EntryNoUnderline), 10);

		public int MaxLines {
			get { return (int)GetValue (MaxLinesProperty); }
			set { SetValue (MaxLinesProperty, value); }
		}
	}
}
