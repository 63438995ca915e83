/*
 * Internal Prism event that delivers an int payload to its subscribers.
 */
using BRINOFEN.Base.Events;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    class ImageGallerySwipedEvent : PubSubEvent<int>
    {
    }
}
