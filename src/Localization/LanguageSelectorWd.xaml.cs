/*
 * Lets the user pick a UI language from radio buttons whose Tag holds a culture code, then saves
 * the choice and asks for a restart. The constructor loads the stored code, remembers it as the
 * original and checks the matching button. Language_Checked then tracks each later selection in
 * _selectedLangCode. On OK, an empty or unchanged choice just closes the window; otherwise the
 * code is persisted through LanguageConfigHelper and a restart notice is shown in the newly chosen
 * language.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace LanvoRo.Localization
{
    public partial class LanguageSelectorWd : Window
    {
        private string _selectedLangCode;
        /// <summary>
        /// The code stored when the window opened; comparing against it on OK avoids saving and
        /// prompting when nothing changed.
        /// </summary>
        private readonly string _originalLangCode;

        public LanguageSelectorWd()
        {
            InitializeComponent();

            this.Icon = AppConfig.Instance.IconWindow;

            _originalLangCode = LanguageConfigHelper.LoadLanguage();

            SetCurrentLanguage(_originalLangCode);
        }

        private void SetCurrentLanguage(string langCode)
        {
            // Only the first button whose Tag string equals the code gets checked; if none
            // matches, no button is checked and the selection stays null, so OK just closes.
            if (string.IsNullOrEmpty(langCode)) return;

            foreach (var child in LanguageStackPanel.Children)
            {
                if (child is RadioButton rbtn && rbtn.Tag?.ToString() == langCode)
                {
                    rbtn.IsChecked = true;
                    _selectedLangCode = langCode;
                    break;
                }
            }
        }

        private void Language_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton rbtn)
            {
                _selectedLangCode = rbtn.Tag.ToString();
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_selectedLangCode) || _selectedLangCode == _originalLangCode)
            {
                this.Close();
                return;
            }

            LanguageConfigHelper.SaveLanguage(_selectedLangCode);

            string message = GetRestartMessage(_selectedLangCode);

            // Hidden first so only the message box shows while it waits, and Close follows once it
            // is dismissed.
            this.Hide();

            LanvoRoMessageBox.MyMsgBox.Show(
                message,
                "LanvoRo Revit Plugin",
                MessageBoxButton.OK,
                MessageBoxImage.Information
            );
            this.Close();
        }

        /// <summary>
        /// Maps the newly selected code, not the current UI language, to a fixed notice, and any
        /// unlisted code such as en-US gets the English text.
        /// </summary>
        private string GetRestartMessage(string language)
        {
            switch (language)
            {
                case "es-ES": return "Por favor, reinicie el programa para que el cambio de idioma surta efecto.";
                case "fr-FR": return "Veuillez redémarrer le programme pour que le changement de langue prenne effet.";
                case "zh-CN": return "请重启程序以使语言更改生效。";
                case "zh-TW": return "請重新啟動程式以使語言變更生效。";
                case "pt-BR": return "Por favor, reinicie o programa para que a alteração de idioma tenha efeito.";
                case "ar-SA": return "يرجى إعادة تشغيل البرنامج حتى يسري تغيير اللغة.";
                case "vi-VN": return "Vui lòng khởi động lại chương trình để thay đổi ngôn ngữ có hiệu lực.";
                default: return "Please restart the program for the language change to take effect.";
            }
        }
    }
}
