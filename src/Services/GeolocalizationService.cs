/*
 * Singleton that keeps the app's current culture and the device location. The culture is read
 * lazily from the platform ILocalize service and cached. SetCultureInfo replaces it, passes it to
 * TranslateExtension for translated text and to DataService as a language header, and falls back
 * to the previous culture if any of these steps throws. GetLocation runs its lookup at most once
 * per instance: it tries the last known fix before a medium-accuracy request and returns the
 * cached result on every later call.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Sollalin.General;
using Sollalin.Localization;
using Sollalin.Services;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sollalin.Services
{
    public class GeolocalizationService: Singleton<GeolocalizationService>
    {
        private CultureInfo ci = null;
        private Location location = null;

        private bool alreadySearchedForLocation = false;

        public CultureInfo GetCurrentCultureInfo()
        {
            // Cached after the first read, so the platform is asked only until a culture is
            // stored.
            if (ci == null)
            {
                ci = DependencyService.Get<Interfaces.ILocalize>().GetCurrentCultureInfo();
            }

            return ci;
        }

        public void SetDefaultCultureInfo()
        {
            // Forgets the culture chosen through SetCultureInfo, so the platform's is read again.
            ci = null;
            TranslateExtension.Current.SetDefaultCultureInfo();

            // Sends the culture that TranslateExtension has just read again from the platform.
            DataService.Current.AddLanguageHeader(ci);
        }

        public void SetCultureInfo(string language)
        {
            // A null or empty name leaves the current culture and headers untouched.
            if (string.IsNullOrEmpty(language))
            {
                return;
            }

            // Saved so a failure in the try block restores the culture that was active before,
            // e.g. a name .NET does not recognise makes the CultureInfo constructor throw.
            var oldci = ci;

            try
            {
                ci = new CultureInfo(language);

                TranslateExtension.SetCultureInfo(ci);

                DataService.Current.AddLanguageHeader(ci);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                ci = oldci;
            }
        }

        /// <summary>
        /// Returns the device's latitude and longitude.
        /// </summary>
        /// <returns>The location.</returns>
        public async Task<Location> GetLocation()
        {
            // The flag is set before the lookup, so a failed or empty lookup is not retried: later
            // calls return the cached value, which is null then. A call made while the first one
            // is still awaiting also returns at once with the current, still null, value.
            if (alreadySearchedForLocation)
            {
                return location;
            }

            alreadySearchedForLocation = true;

            try
            {
                if (location == null)
                {
                    // Try fast method first
                    location = await Geolocation.GetLastKnownLocationAsync();

                    if (location == null)
                    {
                        // Fall back to medium accuracy instead of the default accuracy (GPS)
                        location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                    }
                }

                return location;
            }
            catch (Exception ex)
            {
                // Failures are logged to App Center, the user gets a long toast, and the caller
                // receives null.
                Crashes.TrackError(ex);
                Singleton<MessagesService>.Current.ShowLongToast(Resources.AppResources.GPSNotAvailable);
                return null;
            }
        }
    }
}
