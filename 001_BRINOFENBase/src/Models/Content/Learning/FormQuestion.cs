namespace BRINOFEN.Base.Models.Content.Learning
{
    public class FormQuestion
    {
        public string Id { get; set; }
        public string InputType { get; set; }
        public string QuestionText { get; set; }
        public string Options { get; set; }
    }
}
