/*
 * Messages for moving through content. FolderNode fills ContentNavigationAndPositionMessage with
 * its own id and name, and puts the tapped child's NodeId in NodeIdForPosition.
 */
namespace BRINOFEN.Base.Messages
{
    public class ContentNavigationMessage
    {
        public string NodeId { get; set; }
        public string NodeTitle { get; set; }
        public string NodeGroupName { get; set; }
    }

    public class ContentNavigationAndPositionMessage
    {
        public string NodeId { get; set; }
        public string NodeTitle { get; set; }
        public string NodeIdForPosition { get; set; }
    }

    public class ContentNavigationChildMessage
    {
    }

    public class ItemTappedMessage
    {
    }

    public class CarouselPositionMessage
    {
        public int CarouselPosition { get; set; }
    }
}
