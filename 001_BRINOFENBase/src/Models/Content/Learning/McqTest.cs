using SQLite;

namespace BRINOFEN.Base.Models.Content.Learning
{
    [Table("MCQTest")]
    public class McqTest
    {
        public string ArticleId { get; set; }
        // FormQuestion ids of the test, comma separated.
        public string QuestionIds { get; set; }
    }
}
