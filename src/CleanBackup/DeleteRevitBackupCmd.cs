using System.Collections.Generic;
using System.IO;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.AutoSave;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.ThisApp;

namespace LanvoRo.CleanBackup
{
    /// <summary>
    /// Deletes the numbered backups Revit wrote in a picked folder and its subfolders.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class DeleteRevitBackupCmd : BaseCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // BrowseFolder leaves the picked folder in the static FolderPathX read below.
            if (!new BrowseSavePath().BrowseFolder()) return Result.Cancelled;

            // No model path is given, so every model's numbered backups match, in every subfolder;
            // the models themselves never do.
            List<string> backups = AutoCleanUp.FindNumberedBackups(BrowseSavePath.FolderPathX, SearchOption.AllDirectories);
            if (backups.Count == 0)
            {
                MyMsgBox.Show("No backup files found in:\n" + BrowseSavePath.FolderPathX, "LanvoRo Notification!");
                return Result.Succeeded;
            }

            MessageBoxResult answer = MyMsgBox.Show($"Delete {backups.Count} backup files?", "LanvoRo Notification!",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Nothing is deleted unless the user answers Yes.
            if (answer != MessageBoxResult.Yes) return Result.Cancelled;

            foreach (string file in backups)
                File.Delete(file);
            MyMsgBox.Show($"{backups.Count} backup files deleted.", "LanvoRo Notification!");
            return Result.Succeeded;
        }
    }
}
