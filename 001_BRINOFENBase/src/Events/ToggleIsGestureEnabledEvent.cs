/*
 * Public Prism event that delivers a CarouselPositionMessage payload to subscribers.
 */
using BRINOFEN.Base.Messages;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class ToggleIsGestureEnabledEvent : PubSubEvent<CarouselPositionMessage>
    {
    }
}
