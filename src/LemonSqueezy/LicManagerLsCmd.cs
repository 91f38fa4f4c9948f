/*
 * Revit command that opens the license manager window as a modal dialog owned by Revit's main
 * window.
 */
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;

namespace LanvoRo.LemonSqueezy
{
    [Transaction(TransactionMode.Manual)]
    public class LicManagerLsCmd : BaseCommand
    {
        protected override bool CheckUpdate => false;
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var revitWindowHandle = uiapp.MainWindowHandle;
            var licm = new LicenseManagerLs();
            // Setting Owner through the interop helper ties the WPF window to Revit's native
            // handle, so the modal dialog stays above Revit.
            var helper = new WindowInteropHelper(licm) { Owner = revitWindowHandle };
            licm.ShowDialog();
            return Result.Succeeded;
        }
    }
}
