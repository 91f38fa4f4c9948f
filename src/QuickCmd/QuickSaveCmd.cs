/*
 * Runs as the Revit command behind the Project Info ribbon button and serves two modes chosen by a
 * flag stored on disk. Execute loads the settings file and the background-run file into the
 * class's fields and builds the progress text. It then either waits for BgRun's countdown and
 * syncs or saves the document under a progress window, or opens the project info window. After
 * either path the pending-run flag is written back as false. Failures to read either file are only
 * logged, leaving the defaults in place.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.QuickCmd
{
    /// <summary>
    /// Revit opens no transaction around Execute, and none is opened here; the save and sync calls
    /// run outside any transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class QuickSaveCmd : IExternalCommand
    {
        /// <summary>
        /// Progress text shown in the auto-save window, filled by BuildGuideText.
        /// </summary>
        private string _guideTxt;
        /// <summary>
        /// Read from the background-run file and shown in the project info window as whether
        /// auto-save is running.
        /// </summary>
        private bool _newBgRun;
        /// <summary>
        /// When true, Execute takes the auto-save path instead of opening the info window.
        /// </summary>
        private bool _isAutoRunning;

        private int MinuteTime { get; set; }
        private int NumberBackupFile { get; set; }
        private bool AutoSave { get; set; }
        private bool AutoSync { get; set; }
        private bool DatExt { get; set; }
        private bool RwsExt { get; set; }
        private bool Rec { get; set; }
        private bool AutoClean { get; set; }
        private string SyncComment { get; set; }
        /// <summary>
        /// These three default to true and the others to false or zero; the defaults hold whenever
        /// the settings file cannot be read.
        /// </summary>
        private bool CustomExt { get; set; } = true;
        private bool SaveProject { get; set; } = true;
        private bool SaveFamily { get; set; } = true;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            // Settings must be read before BuildGuideText, which builds the progress text from
            // MinuteTime and AutoSync.
            ReadJson();
            ReadRunBgStt();
            BuildGuideText(doc);

            try
            {
                if (_isAutoRunning)
                {
                    // Execute waits for the countdown and the save, pumping the window messages, so
                    // the save runs inside this command. Exceptions there are caught inside
                    // AutoSaveRunning, not by the catch below.
                    var frame = new DispatcherFrame();
                    Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
                    {
                        try { await AutoSaveRunning(uiapp, doc); }
                        finally { frame.Continue = false; }
                    });
                    Dispatcher.PushFrame(frame);
                }
                else
                {
                    ManuallyFeature(doc);
                }

                // The pending-run flag is cleared and persisted after the run so the next invocation
                // opens the info window unless the timer sets it again.
                _isAutoRunning = false;
                WriteRunBgStt();
            }
            catch (Exception ex)
            {
                // An exception from the info window skips WriteRunBgStt, so the flag file keeps
                // its old contents.
                new LanvoRo.LanvoRoConnect.ShowError(ex);
            }

            // Succeeded is returned on every path, so failures surface only through ShowError or
            // the message boxes.
            return Result.Succeeded;
        }

        private void ManuallyFeature(Document doc)
        {
            ProjectInfoWd projectInfoWd = new ProjectInfoWd(doc, _newBgRun, MinuteTime);
            projectInfoWd.ShowDialog();
        }

        private async Task AutoSaveRunning(UIApplication uiapp, Document doc)
        {
            // The save does not start until this wait completes.
            await new BgRun().RunAndStopStopwatch(uiapp.ActiveUIDocument, 30);

            // The nested initializer sets Text on the window's existing TextContent element rather
            // than assigning a new one.
            AutoCloseProgressWd progressBarWd = new AutoCloseProgressWd()
            {
                TextContent = { Text = _guideTxt }
            };

            try
            {
                progressBarWd.FilePath = doc.PathName;

                // Keep the progress window on top of the Revit main window
                IntPtr windowHandle = uiapp.ActiveUIDocument.Application.MainWindowHandle;
                new WindowInteropHelper(progressBarWd).Owner = windowHandle;
                progressBarWd.Show();

                // Sync takes precedence over a plain save; AutoSave then only controls whether the
                // local copy is saved after syncing. A document that cannot sync is saved when
                // AutoSave is on.
                if (AutoSync && !doc.IsFamilyDocument && doc.IsWorkshared)
                {
                    try
                    {
                        // QuickSync catches failures of the sync call itself and shows them in a
                        // TaskDialog, so this message box only sees errors raised while setting up
                        // the options.
                        doc.SyncWithoutRelinquishing(this.AutoSave, SyncComment);
                    }
                    catch (Exception ex)
                    {
                        MyMsgBox.Show("AutoSync will be skipped this time.\nBecause:\n" + ex.Message + "\nMaybe you are in the middle of a Revit command!", "Error", MessageBoxButton.OK, MessageBoxImage.None);
                    }
                }
                else if (this.AutoSave)
                {
                    try
                    {
                        doc.Save();
                    }
                    catch (Exception ex)
                    {
                        MyMsgBox.Show("AutoSave will be skipped this time.\nBecause:\n" + ex.Message + "\nMaybe you are in the middle of a Revit command!", "Error", MessageBoxButton.OK, MessageBoxImage.None);
                    }
                }

                // Cleanup needs AutoClean and a path IsCloudPathInvalid accepts; an unsaved
                // document's empty PathName is accepted too.
                if (!IsCloudPathInvalid(doc) && AutoClean)
                {
                    new LanvoRo.AutoSave.AutoCleanUp(doc.PathName);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.None);
            }
            finally
            {
                // The progress window closes whether the save succeeded, was skipped or threw.
                progressBarWd.Close();
            }
        }

        /// <summary>
        /// Picks one of three texts. E.g. MinuteTime 15 with AutoSync on and AutoSave off gives
        /// "(15M)-AUTOSYNC RUNNING..." then the central path; with both on it gives a three-line
        /// text with local and central paths. The central path is empty for a non-workshared
        /// document.
        /// </summary>
        private void BuildGuideText(Document doc)
        {
            _guideTxt = $"({MinuteTime}M)-AUTOSAVE...\n{doc.PathName}";
            string centralPath = string.Empty;

            if (AutoSync)
            {
                centralPath = GetCentralServerPath(doc);
                _guideTxt = $"({MinuteTime}M)-AUTOSYNC RUNNING...\n{centralPath}";
            }

            if (this.AutoSave && AutoSync)
            {
                _guideTxt = $"({MinuteTime}M)-AUTOSAVE & AUTOSYNC RUNNING...\n" +
                            $"Local Path: {doc.PathName}\n" +
                            $"Central Path: {centralPath}";
            }
        }

        /// <summary>
        /// True only for a non-empty PathName that Path.GetFullPath rejects by throwing; an empty
        /// path counts as valid.
        /// </summary>
        private bool IsCloudPathInvalid(Document doc)
        {
            if (!string.IsNullOrEmpty(doc.PathName))
            {
                try
                {
                    Path.GetFullPath(doc.PathName);
                }
                catch
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the window's version, a non-workshared document yields an empty string here, not
        /// "&lt;None&gt;".
        /// </summary>
        private string GetCentralServerPath(Document doc)
        {
            if (!doc.IsWorkshared)
            {
                return string.Empty;
            }

            ModelPath centralModelPath = doc.GetWorksharingCentralModelPath();
            string centralServerPath = ModelPathUtils.ConvertModelPathToUserVisiblePath(centralModelPath);
            return centralServerPath;
        }

        /// <summary>
        /// A missing or malformed file, or one that deserializes to null, only writes a debug line
        /// and properties keep their values, so an unreadable file means MinuteTime 0, no sync and
        /// no save.
        /// </summary>
        private void ReadJson()
        {
            try
            {
                string json = File.ReadAllText(AppConfig.Instance.Paths.Settings);
                AutoSaveJsonClass settings = JsonConvert.DeserializeObject<AutoSaveJsonClass>(json);

                this.AutoSave = settings.AutoSave;
                CustomExt = settings.CustomExt;
                MinuteTime = settings.MinuteTime;
                DatExt = settings.DatExt;
                RwsExt = settings.RwsExt;
                Rec = settings.Rec;
                AutoClean = settings.AutoClean;
                NumberBackupFile = settings.NumberBackupFile;
                AutoSync = settings.AutoSync;
                SyncComment = settings.SyncComment;
                SaveProject = settings.SaveProject;
                SaveFamily = settings.SaveFamily;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error reading JSON settings: " + ex.Message);
            }
        }

        /// <summary>
        /// Overwrites the background-run file with both flags; it has no catch of its own, so a
        /// write failure reaches Execute's handler.
        /// </summary>
        private void WriteRunBgStt()
        {
            BackgroundRuning bgRunning = new BackgroundRuning();
            bgRunning.NewBgRun = _newBgRun;
            bgRunning.IsAutoRunning = _isAutoRunning;

            string json = JsonConvert.SerializeObject(bgRunning, Formatting.Indented);
            File.WriteAllText(AppConfig.Instance.Paths.BgRunning, json);
        }

        /// <summary>
        /// With no readable file both flags stay false, so Execute opens the info window.
        /// </summary>
        private void ReadRunBgStt()
        {
            try
            {
                string json = File.ReadAllText(AppConfig.Instance.Paths.BgRunning);
                BackgroundRuning bgRunning = JsonConvert.DeserializeObject<BackgroundRuning>(json);

                _newBgRun = bgRunning.NewBgRun;
                _isAutoRunning = bgRunning.IsAutoRunning;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Error reading JSON settings: " + ex.Message);
            }
        }
    }
}
