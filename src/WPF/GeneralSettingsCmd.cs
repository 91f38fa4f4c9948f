using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LanvoRo.WPF
{
    /// <summary>
    /// Ribbon "Timer Settings": the settings of the countdown box shown before a timed save.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class GeneralSettingsCmd : BaseCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var settingsWd = new GeneralSettingsWd();
            new WindowInteropHelper(settingsWd) { Owner = uiapp.MainWindowHandle };
            settingsWd.ShowDialog();
            return Result.Succeeded;
        }
    }
}
