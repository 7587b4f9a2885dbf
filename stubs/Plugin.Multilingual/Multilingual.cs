// Stand-in for Plugin.Multilingual (not served here): the app's current culture and the neutral cultures.
using System.Globalization;
using System.Threading;
using Plugin.Multilingual.Abstractions;

namespace Plugin.Multilingual.Abstractions
{
    public interface IMultilingual
    {
        CultureInfo CurrentCultureInfo { get; set; }
        CultureInfo[] NeutralCultureInfoList { get; }
    }
}

namespace Plugin.Multilingual
{
    public static class CrossMultilingual
    {
        public static IMultilingual Current { get; } = new Multilingual();

        private sealed class Multilingual : IMultilingual
        {
            // Starts as the device's language.
            private CultureInfo _current = CultureInfo.CurrentUICulture;

            public CultureInfo CurrentCultureInfo
            {
                get => _current;
                set
                {
                    _current = value;
                    Thread.CurrentThread.CurrentCulture = value;
                    Thread.CurrentThread.CurrentUICulture = value;
                }
            }

            // Needs ICU: in invariant-globalization mode this holds only the invariant culture.
            public CultureInfo[] NeutralCultureInfoList => CultureInfo.GetCultures(CultureTypes.NeutralCultures);
        }
    }
}
