/*
 * Prism event whose payload is a bare double value, nothing more.
 */
using BRINOFEN.Base.Models.Content.Learning;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class CurrentDownloadProgressEvent : PubSubEvent<double>
    {
    }
}
