using Autodesk.Revit.UI;
using LanvoRo.LanvoRoMessageBox;
using System;
using System.Windows;

namespace LanvoRo.QuickCmd
{
    public static class SaveCommand
    {
        public static void RunQuickCmd(this UIApplication uiApplication)
        {
            try
            {
                // Revit's id for a custom ribbon button is built from the tab, panel and button
                // names; changing any of "LanvoRo", "About" or "QuickCommand" in the ribbon
                // breaks this lookup.
                string ribbonId =
                    "CustomCtrl_%CustomCtrl_%LanvoRo%About%QuickCommand";


                RevitCommandId commandId = RevitCommandId.LookupCommandId(ribbonId);

                // PostCommand runs the command only after the current API context returns, not
                // synchronously.
                uiApplication.PostCommand(commandId);
            }
            catch (Exception ex)
            {
                LanvoRo.LanvoRoMessageBox.MyMsgBox.Show(ex.ToString(), "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);


            }
        }
    }
}
