/*
 * Prism event carrying a ContentNavigationMessage, obtained through the event aggregator.
 */
using BRINOFEN.Base.Messages;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class ContentFolderTappedEvent : PubSubEvent<ContentNavigationMessage>
    {
    }
}
