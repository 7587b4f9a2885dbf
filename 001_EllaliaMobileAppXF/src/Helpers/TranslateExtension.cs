/*
 * Three XAML markup extensions look up a resource string by key in the app's AppResource
 * resources, for the culture that CrossMultilingual reports as current. They differ only in the
 * property that carries the key, Text, Title or Placeholder. ContentProperty makes that property
 * the default argument, so XAML can pass the key positionally. Each class keeps its own lazily
 * created ResourceManager, reused after the first lookup. A null key gives an empty string, while
 * a key missing from the resources throws when the XAML loads.
 */
using Xamarin.Forms;
using Plugin.Multilingual;
using System;
using System.Reflection;
using Xamarin.Forms.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace Ellalia.Mobile.AppXF.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "Ellalia.Mobile.AppXF.Resources.AppResource";

        /// <summary>
        /// Lazy delays building the ResourceManager until the first ProvideValue and is thread-safe
        /// by default, so concurrent page loads share one instance.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
        static readonly Lazy<System.Resources.ResourceManager> resmgr = new Lazy<System.Resources.ResourceManager>(() => new System.Resources.ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            // The culture is read on every call, so pages built after a language change pick up
            // the new culture, while pages already built keep their text.
            var ci = CrossMultilingual.Current.CurrentCultureInfo;

            // GetString falls back through parent cultures to the neutral resources, so null means
            // the key is in none of them; for example, th-TH tries th-TH, then th, then neutral.
            var translation = resmgr.Value.GetString(Text, ci);
            if (translation == null)
            {
                throw new ArgumentException(
                    $"Key '{Text}' was not found in resources '{ResourceId}' for culture '{ci.Name}'.",
                    "Text");
            }
            return translation;
        }
    }

    [ContentProperty("Title")]
    public class TranslateTitleExtension : IMarkupExtension
    {
        const string ResourceId = "Ellalia.Mobile.AppXF.Resources.AppResource";

        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
        static readonly Lazy<System.Resources.ResourceManager> resmgr = new Lazy<System.Resources.ResourceManager>(() => new System.Resources.ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
        public string Title { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Title == null)
                return "";

            var ci = CrossMultilingual.Current.CurrentCultureInfo;

            var translation = resmgr.Value.GetString(Title, ci);
            if (translation == null)
            {
                throw new ArgumentException(
                    $"Key '{Title}' was not found in resources '{ResourceId}' for culture '{ci.Name}'.",
                    "Text");
            }
            return translation;
        }
    }

    [ContentProperty("Placeholder")]
    public class TranslatePlaceholderExtension : IMarkupExtension
    {
        const string ResourceId = "Ellalia.Mobile.AppXF.Resources.AppResource";

        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
        static readonly Lazy<System.Resources.ResourceManager> resmgr = new Lazy<System.Resources.ResourceManager>(() => new System.Resources.ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
        public string Placeholder { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Placeholder == null)
                return "";

            var ci = CrossMultilingual.Current.CurrentCultureInfo;

            var translation = resmgr.Value.GetString(Placeholder, ci);
            if (translation == null)
            {
                throw new ArgumentException(
                    $"Key '{Placeholder}' was not found in resources '{ResourceId}' for culture '{ci.Name}'.",
                    "Text");
            }
            return translation;
        }
    }
}
