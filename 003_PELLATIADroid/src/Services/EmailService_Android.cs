/*
 * Implements IEmailService by building a mailto URI: each recipient is escaped and comma-joined, a
 * null subject or body becomes empty, and a space in the subject becomes %20.
 */
using System;
using System.Linq;
using BRINOFEN.Base.Services.Interfaces;
using Xamarin.Forms;

namespace PELLATIA.Droid.Services
{
    public class EmailService_Android : IEmailService
    {
        public void SendEmail(string body, string subject, string[] recipients)
        {
            // Hands a mailto: address to the device's mail app.
            Device.OpenUri(new Uri("mailto:" + string.Join(",", recipients.Select(Uri.EscapeDataString))
                + "?subject=" + Uri.EscapeDataString(subject ?? "") + "&body=" + Uri.EscapeDataString(body ?? "")));
        }
    }
}
