// Stand-in for Xamarin.Essentials.Launcher: opens a URI in another app of the phone.
// Here it prints what it would open ("open: <uri>"); a tel: URI is a phone call ("call: <number>").
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            var text = uri.OriginalString;
            if (uri.Scheme == "tel")
                Console.Out.WriteLine("call: " + Uri.UnescapeDataString(text.Substring(text.IndexOf(':') + 1)));
            else
                Console.Out.WriteLine("open: " + text);
            return Task.CompletedTask;
        }
    }
}
