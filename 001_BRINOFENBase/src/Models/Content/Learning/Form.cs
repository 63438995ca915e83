namespace BRINOFEN.Base.Models.Content.Learning
{
    public class Form
    {
        public string Id { get; set; }
        public string FormType { get; set; }
        // FormQuestion ids, comma separated, in display order.
        public string QuestionIds { get; set; }
    }
}
