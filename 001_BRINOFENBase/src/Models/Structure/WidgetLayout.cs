/*
 * WidgetLayout table row placing a widget under a parent, with its content node ids.
 */
namespace BRINOFEN.Base.Models.Structure
{
    public class WidgetLayout
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string WidgetId { get; set; }
        public string ContentNodeIds { get; set; }
    }
}
