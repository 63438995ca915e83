/*
 * User table row keyed by Id, holding sign-in state, token, email, membership id, permissions and
 * CPD years as text.
 */
using System;
using System.Globalization;
using SQLite;

namespace BRINOFEN.Base.Models.Profile
{
    [Table("User")]
    public class AppUser
    {
        [PrimaryKey]
        public string Id { get; set; }
        public bool IsAuthorized { get; set; }
        public bool IsCurrentUser { get; set; }
        public string LastAuth { get; set; }
        /// <summary>
        /// Parsed on each read. It throws FormatException unless LastAuth matches this layout
        /// exactly, including seven fractional-second digits, and ArgumentNullException when
        /// LastAuth is null.
        /// </summary>
        public DateTime LastAuthDateTime => DateTime.ParseExact(LastAuth, "yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
        public string UserToken { get; set; }
        public string UserEmail { get; set; }
        public string RpsMembershipId { get; set; }
        public string LoginType { get; set; }
        public string PermissionList { get; set; }
        public string CPDYear { get; set; }
        public string ActiveCPDYear { get; set; }
    }
}
