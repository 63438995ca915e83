/*
 * Title, subtitle and downloaded flag for a template widget item.
 */
namespace BRINOFEN.Base.Models.Templates
{
    public class TemplateWidgetNode
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public bool IsDownloaded { get; set; }
    }
}
