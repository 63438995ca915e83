/*
 * Declares Active as 1, so the default value 0 names no member.
 */
namespace BRINOFEN.Base.Models
{
    public enum UserStatus
    {
        Active = 1
    }
}
