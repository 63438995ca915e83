// Stand-in for Xamarin.Essentials' platform part, which is the device's: its clipboard (each copy logged) and its launcher,
// which opens an address as Device.OpenUri does.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        static string text;

        public static Task SetTextAsync(string text)
        {
            Clipboard.text = text;
            Console.WriteLine("Clipboard: " + text);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Device.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }
    }
}
