using SQLite;

namespace BRINOFEN.Base.Models.Content.Learning
{
    [Table("MCQTest")]
    public class McqTest
    {
        public string ArticleId { get; set; }
    }
}
