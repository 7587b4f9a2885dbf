// Stand-in for Mono.Android (not served here): the Java base object and the device locale.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private static Locale _default;

        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }
        public string Country { get; }

        // The phone's language setting: the machine's UI culture unless the host sets one, en_US
        // when the machine has none.
        public static Locale Default
        {
            get => _default ??= FromCulture(CultureInfo.CurrentUICulture);
            set => _default = value;
        }

        private static Locale FromCulture(CultureInfo culture)
        {
            var parts = culture.Name.Split('-');
            return parts.Length < 2 ? new Locale("en", "US") : new Locale(parts[0], parts[parts.Length - 1]);
        }

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }
}
