using System;
using System.Globalization;
using Sollalin.CustomControls;
using Sollalin.Host.Platform;
using Sollalin.Interfaces;
using Sollalin.Services;
using TextPlatform;
using Xamarin.Forms;

namespace Sollalin.Host
{
    /// <summary>
    /// The app's start on this machine, the part a phone project plays: the terminal platform, the
    /// backend address, the platform implementations, then the app.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var terminal = new Terminal())
            {
                Start(terminal);
                terminal.Run(Console.In);
            }
        }

        public static void Start(Terminal terminal)
        {
            var apiUrl = Environment.GetEnvironmentVariable("SOLLALIN_API_URL");
            if (!string.IsNullOrEmpty(apiUrl))
                DataService.BaseAddress = apiUrl;

            // A phone always has a named culture; a machine without one (LANG=C) gets en-US.
            if (string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name))
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");

            DependencyService.Register<ISQLite, SQLiteService>();
            DependencyService.Register<ILocalize, LocalizeService>();
            DependencyService.Register<IMessage, MessageService>();
            DependencyService.Register<IScreenSizeHandling, ScreenSizeService>();
            DependencyService.Register<IFirebaseCloudService, Platform.FirebaseCloudService>();
            DependencyService.Register<IAppVersion, AppVersionService>();
            DependencyService.Register<IBuildMode, AppVersionService>();
            DependencyService.Register<IPlatformParam, SignInServices>();
            DependencyService.Register<ICacheHandler, SignInServices>();
            DependencyService.RegisterSingleton<ISpeechToText>(new SpeechToTextService(terminal));

            // As a phone's back handling does: a page that overrides the back button runs its own
            // action; the others go back as usual.
            terminal.BackHandler = page =>
            {
                var customPage = page as CustomPage;
                if (customPage == null || !customPage.EnableBackButtonOverride || customPage.CustomBackButtonAction == null)
                    return false;
                customPage.CustomBackButtonAction();
                return true;
            };

            terminal.LoadApplication(() => new App());
        }
    }
}
