/*
 * Wraps the WPF file dialogs and the Ookii folder dialog for picking an Excel save path, Revit
 * files or a folder. Each method returns true only when the user confirms the dialog. The chosen
 * value is stored in a static property (PathX, PathXs or FolderPathX), which the caller then
 * reads. These statics are shared by all instances and keep their last value when a dialog is
 * cancelled.
 */
using System.IO;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;

namespace LanvoRo.ThisApp
{
    public class BrowseSavePath
    {
        /// <summary>
        /// The default path.
        /// </summary>
        public static string PathX { set; get; }

        public bool BrowseSavePathX(bool checkExist, string fileName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // GetTempPath already ends in a separator, and GetFullPath below normalizes the
            // doubled separator.
            string folderAppPath = Path.GetTempPath() + "\\FQUL";
            saveFileDialog.InitialDirectory = Path.GetFullPath(folderAppPath);
            saveFileDialog.Title = @"Excel File";
            // With checkExist true, the dialog only accepts a file that already exists.
            saveFileDialog.CheckFileExists = checkExist;
            saveFileDialog.OverwritePrompt = true;
            // The user can type a path into a folder that does not exist yet.
            saveFileDialog.CheckPathExists = false;
            saveFileDialog.DefaultExt = "xlsx";
            saveFileDialog.Filter = @"Excel files (*.xlsx)|*.xlsx";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.FileName = fileName;
            if (saveFileDialog.ShowDialog() == true)
            {
                PathX = saveFileDialog.FileName;
                return true;
            }
            else return false;
        }
        
        public bool BrowseOpenRevitFiles()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            string folderAppPath = Path.GetTempPath() + "\\FQUL";
            openFileDialog.InitialDirectory = Path.GetFullPath(folderAppPath);
            openFileDialog.Title = @"Revit Files";
            openFileDialog.Filter = @"Revit files (*.rfa;*.rvt)|*.rfa;*.rvt|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == true)
            {
                // Multiselect is on, so this can hold several .rfa or .rvt paths.
                PathXs = openFileDialog.FileNames;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The default path.
        /// </summary>
        public static string[] PathXs { set; get; } = new string[]{};

        public bool BrowseOpenPathX(bool multiFiles)
        {
            OpenFileDialog openFileDialogFamily = new OpenFileDialog();
            string folderAppPath = Path.GetTempPath() + "\\FQUL";
            openFileDialogFamily.InitialDirectory = Path.GetFullPath(folderAppPath);
            openFileDialogFamily.Title = @"Revit Files";
            openFileDialogFamily.Filter = @"Revit files (*.rfa)|*.rfa|All files (*.*)|*.*";
            openFileDialogFamily.FilterIndex = 1;
            openFileDialogFamily.RestoreDirectory = true;
            openFileDialogFamily.Multiselect = multiFiles;

            // Short-circuiting means only one of the two ShowDialog calls runs. Multi-select fills
            // PathXs, and single-select falls to the next branch and fills PathX.
            if (multiFiles && openFileDialogFamily.ShowDialog() == true)
            {
                PathXs = openFileDialogFamily.FileNames;
                return true;
            }
            else if (!multiFiles && openFileDialogFamily.ShowDialog() == true)
            {
                PathX = openFileDialogFamily.FileName;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The default path.
        /// </summary>
        public static string FolderPathX { set; get; }

        public bool BrowseFolder()
        {

            VistaFolderBrowserDialog vistaFolderBrowserDialog = new VistaFolderBrowserDialog();
            // Returns false, and leaves FolderPathX as it was, when the dialog is cancelled.
            if (vistaFolderBrowserDialog.ShowDialog() == true)
            {
                FolderPathX = vistaFolderBrowserDialog.SelectedPath;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
