/*
 * A Revit window binds to its own auto-save options, persists them to a JSON settings file and,
 * when closed, starts or keeps a background loop that saves the active document at the chosen
 * interval. Options are loaded from that file in the constructor and again on every pass of the
 * loop, so the loop follows whatever the last closed window wrote. A second JSON file holds two
 * run flags, NewBgRun and IsAutoRunning, and these decide whether closing the window restarts the
 * loop. Each pass waits the interval less a 30-second margin. It then runs the exception-list,
 * first-save, unsaved-change and project/family checks on the window's dispatcher thread before
 * posting a quick save command. The static cancellation source and project list are shared across
 * window instances, so a newer window can stop an older loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using IOPath = System.IO.Path;
using LanvoRo.Exceptions;
using LanvoRo.QuickCmd;
using LanvoRo.ThisApp;
using Newtonsoft.Json;
using LanvoRo.LanvoRoMessageBox;

namespace LanvoRo.AutoSave {
    public partial class AutoSaveClearBackupWd {
        private readonly Autodesk.Revit.ApplicationServices.Application _app;
        private readonly Autodesk.Revit.UI.UIApplication UiApp;
        public List<string> DocPaths = new List<string>();
        private Autodesk.Revit.DB.Document _doc;
        private string _guideTxt;
        /// <summary>
        /// These defaults stand only until ReadJson replaces them, and they remain when the
        /// settings file cannot be read.
        /// </summary>
        public int MinuteTime { get; set; } = 5;
        /// <summary>
        /// Holds the interval as last read from the settings file; on close it is compared with the
        /// edited MinuteTime to decide whether the running loop must restart.
        /// </summary>
        private int _savedMinuteTime;
        public int NumberBackupFile { get; set; } = 1;
        public bool CustomExt { get; set; } = true;
        public bool SaveProject { get; set; } = true;
        public bool SaveFamily { get; set; } = true;
        private Autodesk.Revit.UI.UIDocument UiDoc;

        /// <summary>
        /// Set when the loop posts a save, and written to the status file together with NewBgRun.
        /// </summary>
        private bool _isAutoRunning = false;

        // Safety margin in milliseconds to account for save operation duration
        private const int SafetyMarginInMilliseconds = 30000; // 30 seconds

        // CancellationTokenSource to control task cancellation; shared by every window, so closing
        // one can cancel the loop that an earlier window started
        private static CancellationTokenSource? _cts;

        // current background run belong to this those process, other process have to used
        private bool _newBgRun;

        // Project name in Exceptions list; shared, so the running loop sees the list as it now stands
        private static List<string>  _projectList;

        public AutoSaveClearBackupWd(Autodesk.Revit.UI.UIApplication uiapp) {
            UiApp = uiapp;
            UiDoc = uiapp.ActiveUIDocument;
            _doc = uiapp.ActiveUIDocument.Document;
            _app = uiapp.Application;
            InitializeComponent();
            this.DataContext = this; // Kết nối DataContext với chính cửa sổ
            Icon = AppConfig.Instance.IconWindow;
            AppIcon.Source = new System.Windows.Media.Imaging.BitmapImage(
            new Uri(IOPath.Combine(AppConfig.Instance.ImageFolder, "AutoSave Icon 120x120.png")));
            MainWindow.Title = "AUTO-SAVE - VER: " + AppConfig.AssemVersion;

            // Read project in Exceptions
            var projectListWd = new ProjectListWd();
            _projectList = projectListWd.GetProjectName();

            // Overwrites the defaults above with the stored settings; a missing or unreadable file
            // leaves the defaults.
            ReadJson();
            
            // Workshared model: Sync is enabled
            if (!_doc.IsWorkshared) {
                // When the model is not workshared, both sync controls are hidden and AutoSync is
                // cleared.
                AutoSyncCheck.Visibility = AutoSyncLabel.Visibility = Visibility.Hidden;
                AutoSync = false;
            }
        }

        public bool AutoSave { get; set; }
        public bool AutoSync { get; set; }

        public bool DatExt { get; set; }
        public bool RwsExt { get; set; }
        public bool Rec { get; set; }
        public bool AutoClean { get; set; }
        public string SyncComment { get; set; }

        private async Task AutoSaveBackground(object sender, DoWorkEventArgs e, CancellationToken cancellationToken) {
            try {
                // ReadJson inside the loop refreshes AutoSave and AutoSync, so clearing both in
                // the settings file ends the loop at the start of the next pass.
                while (AutoSave || AutoSync) {
                    cancellationToken.ThrowIfCancellationRequested();
                    ReadJson();

                    // Revit's API is only called on its own thread, the window's dispatcher thread.
                    // With no open documents the loop polls every second and does not wait a full
                    // interval.
                    if (Dispatcher.Invoke(() => _app.Documents.IsEmpty)) {
                        await Task.Delay(1000, cancellationToken); // Ensuring the task is cancellable
                        continue;
                    }

                    _doc = Dispatcher.Invoke(() => UiApp.ActiveUIDocument.Document);

                    try {
                        // Example: MinuteTime 5 gives 5*60*1000 - 30000 = 270000 ms (4.5 minutes),
                        // and MinuteTime 1 gives 30000 ms. A stored 0 gives -30000, which
                        // Task.Delay rejects with ArgumentOutOfRangeException; that lands in the
                        // general catch below and stops the loop.
                        int delayInMilliseconds = MinuteTime * 60 * 1000 - SafetyMarginInMilliseconds;
                        await Task.Delay(delayInMilliseconds, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();

                        // Both checks touch the Revit API, so they run on the dispatcher thread.
                        // Because of &&, SkipCondition runs only when CheckCondition passed, so at
                        // most one notice appears per pass.
                        if (Dispatcher.Invoke(() => CheckCondition() && SkipCondition())) {
                            // The flags are set and written before the save is posted, so the
                            // status file already shows a run in progress when the command
                            // executes.
                            _newBgRun = true;
                            _isAutoRunning = true;
                            WriteRunBgStt();
                            Dispatcher.Invoke(() => SaveCommand.RunQuickCmd(UiApp));
                        }
                    }
                    catch (OperationCanceledException) {
                        // Handle the cancellation gracefully
                        break;
                    }
                    catch (Exception ex) {
                        // Any other failure shows the exception text and a stop notice, then
                        // leaves the loop; the finally block still updates the status file.
                        MyMsgBox.Show(ex.ToString(), "LanvoRo Notification!");
                        MyMsgBox.Show("AUTOSAVE STOPPED!!!", string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
                        _doc?.Dispose();
                        break;
                    }
                }
            }
            finally {
                // A loop cancelled by a newer one leaves the status file to that loop. A loop that
                // ends by itself clears NewBgRun, so the next window close starts a new loop, and
                // keeps IsAutoRunning as the last Project Info run left it.
                if (!cancellationToken.IsCancellationRequested) {
                    ReadRunBgStt();
                    _newBgRun = false;
                    WriteRunBgStt();
                }
            }
        }


        private bool CheckCondition() {
            // Documents can close during the wait, so emptiness is tested again here.
            if (UiApp.Application.Documents.IsEmpty) {
                return false;
            }

            // Doc in Exception list
            if (_projectList!= null && _projectList.Contains(IOPath.GetFileNameWithoutExtension(_doc.PathName))) {
                // The notice is built on the window's dispatcher thread and closes itself after 3
                // seconds without blocking that thread.
                Dispatcher.Invoke(async () => {
                    var progressBarWd = new ThisApp.AutoCloseProgressWd {
                        TextContent = {
                            Text = "Project: " + IOPath.GetFileNameWithoutExtension(_doc.PathName)
                                   + "\n---> in Exceptions!"
                        }
                    };
                    // The notice is owned by Revit's main window handle, so it stays above Revit.
                    IntPtr revitHandle = UiDoc.Application.MainWindowHandle;
                    new WindowInteropHelper(progressBarWd).Owner = revitHandle;
                    progressBarWd.Show();
                    await Task.Delay(3000);
                    progressBarWd.Close();
                });
                // The exception list is matched by file name without folder or extension,
                // case-sensitively, through List<string>.Contains. For example,
                // "C:\Jobs\Tower.rvt" becomes "Tower" and matches only an entry spelled exactly
                // "Tower".
                return false;
            }

            // First save
            if (FirstSave()) {
                // A document that has never been saved gets Revit's own Save command instead, and
                // this pass skips the quick save. If that command cannot be posted, FirstSave
                // returns false and the checks go on.
                return false;
            }

            // no change
            if (!_doc.IsModified) {
                Dispatcher.Invoke(async () => {
                    var progressBarWd = new ThisApp.AutoCloseProgressWd {
                        TextContent = { Text = "The AutoSave feature ignores this session because nothing has changed!" }
                    };
                    IntPtr revitHandle = UiDoc.Application.MainWindowHandle;
                    new WindowInteropHelper(progressBarWd).Owner = revitHandle;
                    progressBarWd.Show();
                    await Task.Delay(3000);
                    progressBarWd.Close();
                });
                // An unmodified document is not saved, and the loop simply waits another interval.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a Save command was posted for a document without a usable path,
        /// either because PathName is empty or because reading it threw.
        /// </summary>
        private bool FirstSave() {
            try {
                if (string.IsNullOrEmpty(_doc.PathName)) {
                    return DoSave();
                }
            }
            catch (Exception) {
                return DoSave();
            }

            return false;
        }

        /// <summary>
        /// PostCommand only queues Save, and Revit runs it after the current API call returns, so
        /// true means posted, not saved. If the command cannot be posted, a Revit task dialog is
        /// shown and false lets CheckCondition continue.
        /// </summary>
        private bool DoSave() {
            const Autodesk.Revit.UI.PostableCommand saveFileCommandId = Autodesk.Revit.UI.PostableCommand.Save;
            var postableCommandId = Autodesk.Revit.UI.RevitCommandId.LookupPostableCommandId(saveFileCommandId);
            if (UiApp.CanPostCommand(postableCommandId)) {
                UiApp.PostCommand(postableCommandId);
                return true;
            }

            Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog("The document cannot be saved!");
            taskDialog.Show();
            return false;
        }

        /// <summary>
        /// Returns false, with a notice, when the active document's kind is switched off:
        /// SaveProject false skips project documents and SaveFamily false skips family documents.
        /// With both true, every document passes.
        /// </summary>
        private bool SkipCondition() {
            if (!SaveProject) {
                if (!_doc.IsFamilyDocument) {
                    Dispatcher.Invoke(async () => {
                        var progressBarWd = new ThisApp.AutoCloseProgressWd {
                            TextContent = { Text = "The AutoSave feature ignores PROJECT documents!" }
                        };
                        IntPtr revitHandle = UiDoc.Application.MainWindowHandle;
                        new WindowInteropHelper(progressBarWd).Owner = revitHandle;
                        progressBarWd.Show();
                        await Task.Delay(3000);
                        progressBarWd.Close();
                    });
                    return false;
                }
            }

            if (!SaveFamily) {
                if (_doc.IsFamilyDocument) {
                    Dispatcher.Invoke(async () => {
                        var progressBarWd = new ThisApp.AutoCloseProgressWd {
                            TextContent = { Text = "The AutoSave feature ignores FAMILY documents!" }
                        };
                        IntPtr revitHandle = UiDoc.Application.MainWindowHandle;
                        new WindowInteropHelper(progressBarWd).Owner = revitHandle;
                        progressBarWd.Show();
                        await Task.Delay(3000);
                        progressBarWd.Close();
                    });
                    return false;
                }
            }

            return true;
        }

        private void AutoSaveClearBackupWd_OnClosed(object sender, EventArgs e) {
            // Invalid input returns before anything is written, so the settings file and any
            // running loop are left untouched; for example, 0 or 61 only shows the notice.
            if (MinuteTime < 1 || MinuteTime > 60) {
                MyMsgBox.Show("Minimum save time must be >= 1 minute and <= 60 minutes", "LanvoRo Notification!");
                return;
            }
            if (!SaveFamily && !SaveProject) {
                MyMsgBox.Show("One of Auto-Save project or Auto-Save family option must be set to true", "LanvoRo Notification!");
                return;
            }
            WriteJsonSaving();
            // Loads the flags before the comparison; _savedMinuteTime still holds the interval
            // read before WriteJsonSaving ran.
            ReadRunBgStt();
            // If the interval is unchanged and a loop is already flagged, the running loop keeps
            // its timing and picks up the other new settings on its next pass. Example: stored 5,
            // still 5, so nothing restarts; changed to 10, so the old loop is cancelled and a new
            // one waits 9.5 minutes.
            if (MinuteTime == _savedMinuteTime && _newBgRun) return;
            _newBgRun = true;
            // Update json file
            WriteRunBgStt();

            // cancel old process
            _cts?.Cancel();
            // Each loop gets its own token, so cancelling the old source never reaches the new
            // loop.
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            var bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            // The worker thread blocks on the async loop until it ends, while the loop's Revit
            // calls go through the window's dispatcher.
            bw.DoWork += (sender, e) => AutoSaveBackground(sender, e, token).GetAwaiter().GetResult();
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// ShowDialog blocks until the list window closes. The shared list is then reloaded, so the
        /// running loop uses the edits at its next check.
        /// </summary>
        private void OpenExceptionsBtn(object sender, RoutedEventArgs e) {
            ProjectListWd projectListWd = new ProjectListWd();
            projectListWd.ShowDialog();
            _projectList = projectListWd.GetProjectName();
        }

        /**
        * Update json file
        * */
        private void WriteJsonSaving() {
            // Every option is written each time, overwriting the whole settings file, and ReadJson
            // reads the same fields back.
            AutoSaveJsonClass autoSaveJson = new AutoSaveJsonClass();
            autoSaveJson.AutoSave = AutoSave;
            autoSaveJson.AutoSync = AutoSync;
            autoSaveJson.MinuteTime = MinuteTime;
            autoSaveJson.CustomExt = CustomExt;
            autoSaveJson.DatExt = DatExt;
            autoSaveJson.Rec = Rec;
            autoSaveJson.RwsExt = RwsExt;
            autoSaveJson.AutoClean = AutoClean;
            autoSaveJson.NumberBackupFile = NumberBackupFile;
            autoSaveJson.SyncComment = SyncComment;
            autoSaveJson.SaveProject = SaveProject;
            autoSaveJson.SaveFamily = SaveFamily;

            string result = JsonConvert.SerializeObject(autoSaveJson, Formatting.Indented);
            File.WriteAllText(AppConfig.Instance.Paths.Settings, result);
        }

        /*
         * Read json file
         */
        private void ReadJson() {
            try {
                // Any failure, such as a missing file, invalid JSON or a null result, is only
                // logged to the debug output and leaves every current value as it was.
                string dataJson = File.ReadAllText(AppConfig.Instance.Paths.Settings);

                AutoSaveJsonClass data = JsonConvert.DeserializeObject<AutoSaveJsonClass>(dataJson);
                AutoSave = data.AutoSave;
                // Sets both values so that _savedMinuteTime always matches the interval last read
                // from the file.
                _savedMinuteTime = MinuteTime = data.MinuteTime;
                CustomExt = data.CustomExt;
                DatExt = data.DatExt;
                RwsExt = data.RwsExt;
                Rec = data.Rec;
                AutoClean = data.AutoClean;
                NumberBackupFile = data.NumberBackupFile;
                AutoSync = data.AutoSync;
                SyncComment = data.SyncComment;
                SaveProject = data.SaveProject;
                SaveFamily = data.SaveFamily;
            }
            catch (Exception e) {
                Debug.WriteLine("Error reading JSON settings: " + e.Message);
            }
        }

        /*
         * update BackgroundRuning file
         */
        private void WriteRunBgStt() {
            // The status file holds only the two flags and is overwritten whole.
            BackgroundRuning data = new BackgroundRuning();
            data.NewBgRun = _newBgRun;
            data.IsAutoRunning = _isAutoRunning;
            string result = JsonConvert.SerializeObject(data, Formatting.Indented);
            File.WriteAllText(AppConfig.Instance.Paths.BgRunning, result);
        }

        /*
         * read BackgroundRuning file
         */
        private void ReadRunBgStt() {
            try {
                // On failure, both flags keep their in-memory values.
                string dataJson = File.ReadAllText(AppConfig.Instance.Paths.BgRunning);
                BackgroundRuning data = JsonConvert.DeserializeObject<BackgroundRuning>(dataJson);
                _newBgRun = data.NewBgRun;
                _isAutoRunning = data.IsAutoRunning;
            }
            catch (Exception e) {
                Debug.WriteLine("Error reading JSON settings: " + e.Message);
            }
        }
    }
}
