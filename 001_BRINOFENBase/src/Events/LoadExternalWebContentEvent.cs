/*
 * Public Prism event that delivers a string payload to its subscribers.
 */
using Prism.Events;

namespace BRINOFEN.Base.Events
{
    public class LoadExternalWebContentEvent : PubSubEvent<string>
    {
    }
}
