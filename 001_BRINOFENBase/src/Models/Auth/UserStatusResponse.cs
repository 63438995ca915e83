/*
 * Result of AuthService.CheckUserStatus: the user's permission and feature lists.
 */
using System.Collections.Generic;

namespace BRINOFEN.Base.Models.Auth
{
    public class UserStatusResponse
    {
        public List<string> Permissions { get; set; }
        public List<string> Features { get; set; }
    }
}
