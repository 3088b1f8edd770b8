/*
 * Opens the platform dialer for a number by launching a tel: URI through the Xamarin.Essentials
 * Launcher.
 */
using System;
using Sollalin.General;
using Sollalin.Services;
using Xamarin.Essentials;

namespace Sollalin.Services
{
    public class PhoneCallService : Singleton<PhoneCallService>
    {
        readonly string telPrefix = "tel:";

        public void MakeCall(string call_number)
        {
            Launcher.OpenAsync(new Uri(telPrefix + call_number));
        }
    }
}
