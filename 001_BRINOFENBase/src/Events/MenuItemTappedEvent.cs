/*
 * Public Prism event that delivers an ItemTappedMessage payload to subscribers.
 */
using BRINOFEN.Base.Messages;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class MenuItemTappedEvent : PubSubEvent<ItemTappedMessage>
    {
    }
}
