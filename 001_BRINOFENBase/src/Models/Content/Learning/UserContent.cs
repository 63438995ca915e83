using SQLite;

namespace BRINOFEN.Base.Models.Content.Learning
{
    /// <summary>
    /// Content a user created; an Id starting with '-' is not yet synced.
    /// </summary>
    public class UserContent
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string UserId { get; set; }
        public string ArticleId { get; set; }
        public string ContentType { get; set; }
        public bool Deleted { get; set; }
        public string UpdateDate { get; set; }
        // The record's payload as JSON (for a form: its questions with their answers, and the CPD points).
        public string Content { get; set; }
    }
}
