/*
 * Base for widget nodes, which record their parent node and group state and must release resources
 * in Cleanup.
 */
using BRINOFEN.Base.Models.Content.Helpers;
using Prism.Ioc;
using Xamarin.Forms;

namespace BRINOFEN.Base.Models
{
    public abstract class WidgetBase : NodeBase
    {
        public string ParentNodeId { get; set; }
        public bool IsGroup { get; set; }

        public WidgetContentNodes WidgetContentNodes { get; set; }

        public abstract void Cleanup();
    }
}
