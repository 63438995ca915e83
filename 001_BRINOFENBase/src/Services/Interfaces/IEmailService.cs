/*
 * Sends one email body and subject to an array of recipients.
 */
namespace BRINOFEN.Base.Services.Interfaces
{
    public interface IEmailService
    {
        void SendEmail(string body, string subject, string[] recipients);
    }
}
