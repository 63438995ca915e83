// Stand-in for Prism.Forms (not served here): page dialogs shown through the main page.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }

    class PageDialogService : IPageDialogService
    {
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            Application.Current.MainPage.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            Application.Current.MainPage.DisplayAlert(title, message, cancelButton);
    }
}
