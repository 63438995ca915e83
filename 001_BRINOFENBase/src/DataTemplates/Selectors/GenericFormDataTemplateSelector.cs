/*
 * Chooses a DataTemplate for each FormQuestion from its InputType string, using exact,
 * case-sensitive comparisons against seven names.
 */
using BRINOFEN.Base.Models.Content.Learning;
using Xamarin.Forms;

namespace BRINOFEN.Base.DataTemplates.Selectors
{
	public class GenericFormDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ShortText { get; set; }
		public DataTemplate LongText { get; set; }
		public DataTemplate DatePicker { get; set; }
		public DataTemplate SelectList { get; set; }
		public DataTemplate CPDPoints { get; set; }
		public DataTemplate SelectListFormType { get; set; }
		public DataTemplate VerifiedEmail { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// The hard cast throws InvalidCastException if the list holds anything but
			// FormQuestion objects.
			var question = (FormQuestion)item;
			var inputType = question.InputType;
			if (inputType == "ShortText")
				return ShortText;
			if (inputType == "LongText")
				return LongText;
			if (inputType == "DatePicker")
				return DatePicker;
			if (inputType == "SelectList")
				return SelectList;
			if (inputType == "SelectListFormType")
				return SelectListFormType;
			if (inputType == "CPDPoints")
				return CPDPoints;
			if (inputType == "VerifiedEmail")
				return VerifiedEmail;
			// Any other InputType, including null or a differently cased name such as "shorttext",
			// falls back to LongText; an unassigned template property returns null.
			return LongText;
		}
	}
}
