// Stand-in for Xamarin.Essentials.TextToSpeech, Locale and SpeechOptions: the phone's voice.
// Here SpeakAsync prints what it would say ("speak: <text>", or "speak [<locale>]: <text>") and
// completes; GetLocalesAsync lists this machine's installed specific cultures as locales.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Locale
    {
        internal Locale(CultureInfo culture)
        {
            Language = culture.Name;
            var dash = culture.Name.IndexOf('-');
            Country = dash < 0 ? string.Empty : culture.Name.Substring(dash + 1);
            Name = culture.DisplayName;
            Id = culture.Name;
        }

        // The culture's name, e.g. "pt-BR".
        public string Language { get; }
        public string Country { get; }
        public string Name { get; }
        public string Id { get; }
    }

    public class SpeechOptions
    {
        public Locale Locale { get; set; }
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text, CancellationToken cancelToken = default)
            => SpeakAsync(text, null, cancelToken);

        public static Task SpeakAsync(string text, SpeechOptions options, CancellationToken cancelToken = default)
        {
            cancelToken.ThrowIfCancellationRequested();
            var locale = options?.Locale?.Language;
            Console.Out.WriteLine(string.IsNullOrEmpty(locale) ? "speak: " + text : "speak [" + locale + "]: " + text);
            return Task.CompletedTask;
        }

        // Each language's default culture (pt → pt-BR, en → en-US) comes before its other regions,
        // so a caller taking the first locale of a language gets the usual one.
        public static Task<IEnumerable<Locale>> GetLocalesAsync()
        {
            var locales = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Where(c => !string.IsNullOrEmpty(c.Name))
                .OrderBy(c => IsDefaultForLanguage(c) ? 0 : 1)
                .ThenBy(c => c.Name, StringComparer.Ordinal)
                .Select(c => new Locale(c))
                .ToList();
            return Task.FromResult<IEnumerable<Locale>>(locales);
        }

        static bool IsDefaultForLanguage(CultureInfo culture)
        {
            try
            {
                return CultureInfo.CreateSpecificCulture(culture.TwoLetterISOLanguageName).Name == culture.Name;
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }
    }
}
