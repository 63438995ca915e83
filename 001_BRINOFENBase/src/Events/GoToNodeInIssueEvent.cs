/*
 * Prism event whose payload is a single string passed to subscribers.
 */
using BRINOFEN.Base.Messages;
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class GoToNodeInIssueEvent : PubSubEvent<string>
    {
    }
}
