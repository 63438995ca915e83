/*
 * Internal Prism event that delivers a LoadReferenceMessage payload to subscribers.
 */
using BRINOFEN.Base.Models.Content.Learning;
using BRINOFEN.Base.Messages;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    class LoadReferenceEvent : PubSubEvent<LoadReferenceMessage>
    {
    }
}
