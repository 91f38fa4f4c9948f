/*
 * Holds display settings as public fields with no logic, mixing numbers and text with WPF font
 * types; CtFontFamily stays null until set.
 */
using System.Windows;
using System.Windows.Media;

namespace LanvoRo.ThisApp
{
    public class SettingBox
    {
        public double LeftTime;
        public double LeftWindow;
        public bool TurnOff;
        public int SeColorIndex;
        public string CustomText;
        public double FontSizeWd;
        public double TopWindow;

        public FontWeight CtFontWeight;
        public FontStyle CtFontStyle;
        public FontStretch CtFontStretch;
        public FontFamily CtFontFamily;
    }
}
