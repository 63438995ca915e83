/*
 * Image table row keyed by Id, holding its parent id, location and caption.
 */
using SQLite;

namespace BRINOFEN.Base.Models.Structure
{
    public class Image
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Location { get; set; }
        public string Caption { get; set; }
    }
}
