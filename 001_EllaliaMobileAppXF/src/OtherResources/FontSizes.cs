/*
 * Scales a fixed ladder of font sizes, from 10 to 32, by MvxApp.FontScale and stores each result
 * in a public static field.
 */
using MvvmCross;

namespace Ellalia.Mobile.AppXF.OtherResources
{
    public class FontSizes
    {
        static double GetFontSize (double fontSize)
        {
            return MvxApp.FontScale * fontSize;
        }

        /// <summary>
        /// These are computed once, before the first read of any field, so a later change to
        /// FontScale is not picked up. With FontScale 1.25, for example, DefaultSize is 20.
        /// </summary>
        public static double SmallSize1 = GetFontSize(10);
        public static double SmallSize2 = GetFontSize(12);
        public static double SmallSize3 = GetFontSize(14);
        public static double SmallSize4 = GetFontSize(15);
        public static double DefaultSize = GetFontSize(16);
        public static double MediumSize1 = GetFontSize(18);
        public static double MediumSize2 = GetFontSize(20);
        public static double Large1 = GetFontSize(24);
        public static double Large2 = GetFontSize(27);
        public static double Large3 = GetFontSize(30);
        public static double XLarge1 = GetFontSize(32);

    }
}
