namespace BRINOFEN.Base.Models.Structure
{
    /// <summary>
    /// Node of the content tree; TableName names the table that holds the node. The Node* members,
    /// Group and IsDownloaded are filled by query aliases.
    /// </summary>
    public class Structure
    {
        public string Id { get; set; }
        public string NodeId { get; set; }
        public string ParentId { get; set; }
        public string TableName { get; set; }
        public string NodeName { get; set; }
        public string NodePublishedDate { get; set; }
        public bool NodeIsMasterFolder { get; set; }
        public string Group { get; set; }
        public bool IsDownloaded { get; set; }
    }
}
