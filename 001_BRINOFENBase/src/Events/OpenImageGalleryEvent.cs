/*
 * Internal Prism event whose payload is an ImageGalleryArticleAndSelectedImageIdsMessage instance.
 */
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Messages;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    class OpenImageGalleryEvent : PubSubEvent<ImageGalleryArticleAndSelectedImageIdsMessage>
    {
    }
}
