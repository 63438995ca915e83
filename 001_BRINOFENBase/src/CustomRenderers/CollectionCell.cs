/*
 * Cell whose five bindable properties (Id, Name, SchoolName, ImageName, Selected) hold per-item
 * data; each CLR wrapper reads and writes through its BindableProperty, so values set by bindings
 * and by code share one store. The class adds no layout or behaviour of its own.
 */
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	public class CollectionCell : ViewCell
	{
		/// <summary>
		/// Defaults to 0 when no binding supplies an id.
		/// </summary>
		public static readonly BindableProperty IdProperty =
			BindableProperty.Create(propertyName: "Id", returnType: typeof(int), declaringType: typeof(CollectionCell), defaultValue: 0);

		public int Id
		{
			get => (int)GetValue(IdProperty);
			set => SetValue(IdProperty, value);
		}

		/// <summary>
		/// Text properties default to an empty string rather than null, so unbound cells return "".
		/// </summary>
		public static readonly BindableProperty NameProperty =
		BindableProperty.Create(propertyName: "Name", returnType: typeof(string), declaringType: typeof(CollectionCell), defaultValue: "");

		public string Name
		{
			get => (string)GetValue(NameProperty);
			set => SetValue(NameProperty, value);
		}

		public static readonly BindableProperty SchoolNameProperty =
			BindableProperty.Create(propertyName: "SchoolName", returnType: typeof(string), declaringType: typeof(CollectionCell), defaultValue: "");

		public string SchoolName
		{
			get => (string)GetValue(SchoolNameProperty);
			set => SetValue(SchoolNameProperty, value);
		}

		public static readonly BindableProperty ImageNameProperty =
		BindableProperty.Create(propertyName: "ImageName", returnType: typeof(string), declaringType: typeof(CollectionCell), defaultValue: "");

		public string ImageName
		{
			get => (string)GetValue(ImageNameProperty);
			set => SetValue(ImageNameProperty, value);
		}

		/// <summary>
		/// False until set, so reading Selected on a fresh cell yields false.
		/// </summary>
		public static readonly BindableProperty SelectedProperty =
			BindableProperty.Create(propertyName: "Selected", returnType: typeof(bool), declaringType: typeof(CollectionCell), defaultValue: false);

		public bool Selected
		{
			get => (bool)GetValue(SelectedProperty);
			set => SetValue(SelectedProperty, value);
		}

		public CollectionCell()
		{
		}
	}
}
