/*
 * Acts as a XAML markup extension that turns a resource key in Text into a localized string from
 * the AppResources resource set. The culture lives in a static field shared by all instances.
 * Every construction resets it from the geolocation service and records the new instance as
 * Current.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Globalization;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Sollalin.Services;

namespace Sollalin.Localization
{
	[ContentProperty("Text")]
	public class TranslateExtension : IMarkupExtension
	{
		private static CultureInfo ci;

		public static TranslateExtension Current { get; private set; }

		const string ResourceId = "Sollalin.Resources.AppResources";

		public TranslateExtension()
		{
			TranslateExtension.Current = this;
			this.SetDefaultCultureInfo();
		}

		public void SetDefaultCultureInfo()
		{
			ci = Singleton<GeolocalizationService>.Current.GetCurrentCultureInfo();

			Sollalin.Resources.AppResources.Culture = ci;
		}

		public static void SetCultureInfo(CultureInfo cultureInfo)
		{
			// Before any constructor has set ci, this call does nothing.
			if (ci == null) return;

			ci = cultureInfo;

			Sollalin.Resources.AppResources.Culture = ci;
		}

		public string Text { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Text == null)
				return "";
			// A new ResourceManager is created on each lookup.
			ResourceManager resmgr = new ResourceManager
			(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);

			var translation = resmgr.GetString(Text, ci);

			if (translation == null)
			{
				translation = Text;// it returns the key itself (EXAMPLE: if the key was not found in a file)
			}
			return translation;
		}
	}
}
