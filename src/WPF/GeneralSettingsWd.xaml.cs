/*
 * Loads the countdown box's saved settings into the window's own properties and binds the window
 * to itself. On OK it serializes every property into a new SettingBox that replaces the settings
 * file. When the file is missing or unreadable, the defaults below stay in place.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.WPF
{
    /// <summary>
    /// Edits the countdown box's settings (AppPaths.BoxSetup); OK writes them all back.
    /// </summary>
    public partial class GeneralSettingsWd : Window
    {
        public bool TurnOff { get; set; } = true;
        public double LeftTime { get; set; } = 30;
        public string CustomText { get; set; } = "Auto-Save in";
        public int SeColorIndex { get; set; }
        public double FontSizeWd { get; set; } = 20;
        /// <summary>
        /// These defaults stand whenever the file can't be read; the font falls back to the system
        /// message font.
        /// </summary>
        public string FontFamilyName { get; set; } = SystemFonts.MessageFontFamily.Source;
        public FontWeight CtFontWeight { get; set; } = FontWeights.Normal;
        public FontStyle CtFontStyle { get; set; } = FontStyles.Normal;
        public FontStretch CtFontStretch { get; set; } = FontStretches.Normal;
        public double LeftWindow { get; set; }
        public double TopWindow { get; set; }

        public GeneralSettingsWd()
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            ReadJson();
            // Set after ReadJson so the bindings pick up the loaded values; these plain properties
            // raise no change notice, so a binding set earlier would keep the defaults.
            DataContext = this;
        }

        private void ReadJson()
        {
            try
            {
                // A failure part way, such as a null box from a file holding only null, keeps the
                // properties copied so far and leaves the rest at their defaults.
                var box = JsonConvert.DeserializeObject<SettingBox>(File.ReadAllText(AppConfig.Instance.Paths.BoxSetup));
                TurnOff = box.TurnOff;
                LeftTime = box.LeftTime;
                CustomText = box.CustomText;
                SeColorIndex = box.SeColorIndex;
                FontSizeWd = box.FontSizeWd;
                // Only the family name is kept; OK builds a FontFamily from it again.
                FontFamilyName = box.CtFontFamily?.Source;
                CtFontWeight = box.CtFontWeight;
                CtFontStyle = box.CtFontStyle;
                CtFontStretch = box.CtFontStretch;
                LeftWindow = box.LeftWindow;
                TopWindow = box.TopWindow;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Error reading JSON settings: " + e.Message);
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            var box = new SettingBox
            {
                TurnOff = TurnOff,
                LeftTime = LeftTime,
                CustomText = CustomText,
                SeColorIndex = SeColorIndex,
                FontSizeWd = FontSizeWd,
                CtFontFamily = new FontFamily(FontFamilyName),
                CtFontWeight = CtFontWeight,
                CtFontStyle = CtFontStyle,
                CtFontStretch = CtFontStretch,
                LeftWindow = LeftWindow,
                TopWindow = TopWindow
            };
            // The whole file is rewritten from the current properties, so values the user didn't
            // touch are saved as they were loaded.
            File.WriteAllText(AppConfig.Instance.Paths.BoxSetup, JsonConvert.SerializeObject(box, Formatting.Indented));
            Close();
        }
    }
}
