/*
 * Public Prism event that passes a bool payload to its subscribers.
 */
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class ToggleMasterIsPresentedEvent : PubSubEvent<bool>
    { }
}
