/*
 * A Revit command that opens the family transfer window as a modal dialog over Revit's main window
 * and refuses to run in a family document. Everything committed while the dialog is open is
 * grouped into one undoable step.
 */
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.LanvoRoConnect;
using LanvoRo.LanvoRoMessageBox;
using Document = Autodesk.Revit.DB.Document;

namespace LanvoRo.FamilyManager
{
    [Transaction(TransactionMode.Manual)]
    public class TransferFamiliesCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document doc = uiDoc.Document;

            if (doc.IsFamilyDocument)
            {
                MyMsgBox.Show("The app is unable to run on family document!", string.Empty, MessageBoxButton.OK, MessageBoxImage.Stop);
                return Result.Failed;
            }

            // Assimilate merges the transactions committed inside the group into a single undo
            // entry with the name passed to Start.
            using (TransactionGroup transactionGroup = new TransactionGroup(doc))
            {
                transactionGroup.Start("Family Manager - QuateVik");

                TransferFamiliesVm transferFamiliesVm = new TransferFamiliesVm(uiApp);
                TransferFamiliesWd transferFamilies = new TransferFamiliesWd(transferFamiliesVm);
                var mainWindowHandle = uiApp.MainWindowHandle;
                // Making Revit's main window the owner keeps the dialog on top of it.
                new WindowInteropHelper(transferFamilies) { Owner = mainWindowHandle };
                transferFamilies.ShowDialog();

                transactionGroup.Assimilate();
            }

            new PluginActivityService(uiApp, "InsideProject");

            return Result.Succeeded;
        }
    }
}
