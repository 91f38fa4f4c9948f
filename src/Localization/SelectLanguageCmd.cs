/*
 * A Revit command that shows the language selector as a modal dialog owned by the Revit main
 * window, with CheckUpdate set to false.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace LanvoRo.Localization
{
    [Transaction(TransactionMode.Manual)]
    public class SelectLanguageCmd : BaseCommand
    {
        protected override bool CheckUpdate => false;

        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var configWd = new LanguageSelectorWd();

                var revitHandle = uiapp.MainWindowHandle;

                // Setting Owner on a WindowInteropHelper parents the WPF window to the native
                // Revit handle so the dialog stays in front of Revit.
                new System.Windows.Interop.WindowInteropHelper(configWd)
                {
                    Owner = revitHandle
                };
                configWd.ShowDialog();
                // Cancelled is returned on both paths, whatever the user chose.
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                return Result.Cancelled;
            }
        }
    }
}
