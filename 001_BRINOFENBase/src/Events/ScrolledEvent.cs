/*
 * Public Prism event whose subscribers receive a single bool value.
 */
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class ScrolledEvent : PubSubEvent<bool>
    {
    }
}
