/*
 * Prism event with no payload; subscribers are invoked without arguments.
 */
using BRINOFEN.Base.Events;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class DisplayRateThisAppPageEvent : PubSubEvent
    {
    }
}
