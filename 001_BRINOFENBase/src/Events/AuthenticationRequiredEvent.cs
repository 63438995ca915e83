using Prism.Events;

namespace BRINOFEN.Base.Events
{
    /// <summary>
    /// Payload is true when the content asking for sign-in is free.
    /// </summary>
    public class AuthenticationRequiredEvent : PubSubEvent<bool>
    { }
}
