/*
 * Sign-in result returned by AuthService: user id, token, login type, name, email and numeric
 * status.
 */
namespace BRINOFEN.Base.Models.Auth
{
    public class AuthResponse
    {
        public string UserId { get; set; }
        public string UserToken { get; set; }
        public string LoginType { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public long Status { get; set; }
    }
}
