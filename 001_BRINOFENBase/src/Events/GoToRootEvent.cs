/*
 * Internal Prism event carrying a string payload, visible only inside this assembly.
 */
using BRINOFEN.Base.Events;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    class GoToRootEvent : PubSubEvent<string>
    { 
    }
}
