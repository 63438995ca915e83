using BRINOFEN.Base.Models.Util;

namespace BRINOFEN.Base.Models.Content.Learning
{
    /// <summary>
    /// A form field; the inherited Text holds the user's answer (not a column).
    /// </summary>
    public class FormQuestion : QustionIdAndText
    {
        public string InputType { get; set; }
        public string QuestionText { get; set; }
        public string Options { get; set; }
    }
}
