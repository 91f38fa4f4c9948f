/*
 * Records an exception and shows it in an error window. The constructor stores the full exception
 * text in PluginActivityService.ReportError, which later analytics payloads copy, and fills the
 * window's static message fields. Show then opens the window.
 */
using System;
using LanvoRo.SendError;

namespace LanvoRo.LanvoRoConnect
{
    public class ShowError
    {
        public ShowError(Exception ex)
        {
            PluginActivityService.ReportError = ex.ToString();
            ErrorWindow.ErrorMessage = ex.Message;
            ErrorWindow.ErrorMessageDetail = PluginActivityService.ReportError;
        }

        public void Show()
        {
            ErrorWindow errorWindow = new ErrorWindow(
                AppConfig.Instance.AppName,
                AppConfig.AssemVersion,
                AppConfig.Instance.DllFolder,
                AppConfig.Instance.Paths.LogPath);
                
            errorWindow.Show();
        }
    }
}
