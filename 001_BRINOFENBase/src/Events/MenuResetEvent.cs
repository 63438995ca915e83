/*
 * Internal Prism event that delivers a single bool payload to subscribers.
 */
using BRINOFEN.Base.Events;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    class MenuResetEvent: PubSubEvent<bool>
    { 
    }
}
