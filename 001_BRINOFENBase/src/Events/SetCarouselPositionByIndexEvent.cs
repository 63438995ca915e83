/*
 * Public Prism event whose subscribers receive a single int value.
 */
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class SetCarouselPositionByIndexEvent : PubSubEvent<int>
    { }
}
