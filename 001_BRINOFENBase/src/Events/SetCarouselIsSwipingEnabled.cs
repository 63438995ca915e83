/*
 * Public Prism event that passes a single bool value to subscribers.
 */
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class SetCarouselIsSwipingEnabled : PubSubEvent<bool>
    { }
}
