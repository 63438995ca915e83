using System;

namespace BRINOFEN.Base.Views
{
	// Start.xaml.cs names [XamlFilePath]; the XAML build already puts Xamarin's attribute on that class,
	// so inside this namespace the name binds here and the two do not clash (CS0579).
	[AttributeUsage(AttributeTargets.Class)]
	sealed class XamlFilePathAttribute : Attribute
	{
		public XamlFilePathAttribute(string path)
		{
		}
	}
}
