using Prism.Mvvm;

namespace BRINOFEN.Base.Models.Util
{
    /// <summary>
    /// A question's id and its answer text; the answer notifies bound views.
    /// </summary>
    public class QustionIdAndText : BindableBase
    {
        string _text;
        public string Id { get; set; }
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }
    }
}
