/*
 * Internal Prism event without payload; publishing it invokes the subscribed actions.
 */
using BRINOFEN.Base.Events;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    class UnsubscribeEvents : PubSubEvent
    {
    }
}
