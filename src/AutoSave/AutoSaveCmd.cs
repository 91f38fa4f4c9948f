using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LanvoRo.AutoSave {
    /// <summary>
    /// Opens the Auto-Save window for the active document; closing it saves the settings and
    /// starts the timed loop.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AutoSaveCmd : BaseCommand {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements) {
            var autoSaveWd = new AutoSaveClearBackupWd(uiapp);
            new WindowInteropHelper(autoSaveWd) { Owner = uiapp.MainWindowHandle };
            autoSaveWd.ShowDialog();
            return Result.Succeeded;
        }
    }
}
