/*
 * Row of the Folder table; ContentManager.DownloadFolder sets IsDownloaded after the folder's pack
 * is imported, and the dates and publishing type stay strings.
 */
namespace BRINOFEN.Base.Models.Structure
{
    public class Folder
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsMasterFolder { get; set; }
        public string PublishedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string ContentPublishingType { get; set; }
        public bool IsDownloaded { get; set; }
        public string WidgetLayoutId { get; set; }
        public bool Deleted { get; set; }
        public string Group { get; set; }
        public int Order { get; set; }
    }
}
