/*
 * Prism pub/sub event whose payload is a single bool.
 */
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class ReloadCarouselContentEvent : PubSubEvent<bool>
    { }
}
