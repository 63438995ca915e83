/*
 * Internal Prism event with no payload; Publish takes no arguments.
 */
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Messages;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    class ShouldGestureBeEnabledInsideCarousel : PubSubEvent 
    {
    
    }
}
