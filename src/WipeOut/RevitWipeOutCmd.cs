using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LanvoRo.WipeOut
{
    /// <summary>
    /// Ribbon's "Wipe-Out Elements": the element wipe-out window on the active document.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class RevitWipeOutCmd : BaseCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return ShowOwned(new RevitWipeOutWd(new RevitWipeOutVm(uiapp)), uiapp);
        }

        /// <summary>
        /// Shows the window modally, owned by Revit's main window so it stays on top of it; the
        /// owner is a raw handle, so it is set through the interop helper before ShowDialog.
        /// </summary>
        internal static Result ShowOwned(Window window, UIApplication uiApp)
        {
            new WindowInteropHelper(window) { Owner = uiApp.MainWindowHandle };
            window.ShowDialog();
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Ribbon's "Wipe-Out Views": the view wipe-out window on the active document.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ViewWipeOutCmd : BaseCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return RevitWipeOutCmd.ShowOwned(new ViewWipeOutWd(new RevitWipeOutVm(uiapp)), uiapp);
        }
    }
}
