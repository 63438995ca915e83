/*
 * Declares three Prism event types, each with its own message payload; the child event is
 * internal, the other two public.
 */
using BRINOFEN.Base.Messages;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class ContentMenuNavigationAndPositionEvent : PubSubEvent<ContentNavigationAndPositionMessage>
    {
    }

    public class ContentMenuNavigationEvent : PubSubEvent<ContentNavigationMessage>
    {
    }

    class ContentMenuNavigationEventChild : PubSubEvent<ContentNavigationChildMessage>
    {
    }
}
