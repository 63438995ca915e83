/*
 * Wraps the StatusTypes enum, whose only member LIVE has the value 1.
 */
namespace BRINOFEN.Base.Models.Auth
{
    public class AuthStatus
    {
        public enum StatusTypes
        {
            LIVE = 1
        }
    }
}
