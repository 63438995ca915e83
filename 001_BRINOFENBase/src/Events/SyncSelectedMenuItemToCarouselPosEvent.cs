/*
 * Public Prism event whose subscribers receive one string value.
 */
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class SyncSelectedMenuItemToCarouselPosEvent : PubSubEvent<string>
    {
    }
}
