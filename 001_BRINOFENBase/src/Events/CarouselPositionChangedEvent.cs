/*
 * Prism event type whose subscribers receive a ContentNavigationMessage payload.
 */
using Prism.Events;

using BRINOFEN.Base.Messages;

namespace BRINOFEN.Base.Events
{
    public class CarouselPositionChangedEvent : PubSubEvent<ContentNavigationMessage>
    {
    }
}
