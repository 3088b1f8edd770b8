// Stand-in for Xamarin.Essentials.Clipboard: the phone's clipboard.
// Here SetTextAsync keeps the text in memory; nothing else reads it.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        internal static string Text { get; private set; }

        public static Task SetTextAsync(string text)
        {
            Text = text;
            return Task.CompletedTask;
        }
    }
}
