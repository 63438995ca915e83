using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	/// <summary>
	/// Progress bar with a background tint; its renderer uses CornerRadius as the bar's vertical scale.
	/// </summary>
	public class RoundCornersProgressBar : ProgressBar
	{
		public static readonly BindableProperty ProgressBackgroundColorProperty =
			BindableProperty.Create(nameof(ProgressBackgroundColor), typeof(Color), typeof(RoundCornersProgressBar), Color.Default);

		public Color ProgressBackgroundColor
		{
			get => (Color)GetValue(ProgressBackgroundColorProperty);
			set => SetValue(ProgressBackgroundColorProperty, value);
		}

		public static readonly BindableProperty CornerRadiusProperty =
			BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(RoundCornersProgressBar), 1.0);

		public double CornerRadius
		{
			get => (double)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}
	}
}
