/*
 * Row of ContentReferences, which MigrationManager makes unique on ParentId and ReferenceId
 * together.
 */
using SQLite;

namespace BRINOFEN.Base.Models.Content
{
    [Table("ContentReferences")]
    public class ContentReference
    {
        public string ParentId { get; set; }
        public string ReferenceId { get; set; }
        public string Text { get; set; }
    }
}
