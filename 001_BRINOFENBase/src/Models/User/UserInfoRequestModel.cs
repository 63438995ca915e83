/*
 * Pairs a user id with a DateTime time stamp.
 */
using System;

namespace BRINOFEN.Base.Models.User
{
    public class UserInfoRequestModel
    {
        public string UserId { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
