/*
 * At Revit start-up, reads the auto-save flag from the shared settings file. If the flag is set, a
 * worker thread waits until a document is open and then posts a custom command found by its
 * command ID. The settings are read only once, in the constructor, before the worker starts.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.AutoSave {
    public class BackGroundSaving {
        private bool _autoSaveBool;
        private Autodesk.Revit.ApplicationServices.Application App;
        int _minuteTime;
        private readonly Autodesk.Revit.UI.UIApplication UiApp;
        private readonly string jsonFile = "settings.json";
        // Revit's API thread: the one that builds this object, at ApplicationInitialized
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public BackGroundSaving(UIApplication uiapp) {
            try {
                // ReadJson swallows its own errors, so a failed read leaves _autoSaveBool false
                // and the worker returns at once.
                ReadJson();
            }
            catch (Exception) {
                /*ignore*/
            }

            UiApp = uiapp;
            App = uiapp.Application;
            var bw = new BackgroundWorker();
            bw.DoWork += PostAutoSaveWhenDocumentOpens;
            bw.RunWorkerAsync();
        }

        void PostAutoSaveWhenDocumentOpens(object sender, DoWorkEventArgs e) {
            if (!_autoSaveBool) return;
            const string command = "CustomCtrl_%CustomCtrl_%LanvoRo%AutoSave%AutoSave";
            // This runs on a worker thread, so each call to Revit's API is made on its own thread.
            var postableCommandId = _dispatcher.Invoke(() => RevitCommandId.LookupCommandId(command));
            // Polls once a second, and each check is marshalled to the dispatcher thread, which
            // must be free for this loop to advance.
            while (_dispatcher.Invoke(() => UiApp.Application.Documents.IsEmpty)) {
                Thread.Sleep(1000);
            }

            Thread.Sleep(1000);
            // PostCommand only queues the command, and Revit runs it once its current API context
            // ends.
            _dispatcher.Invoke(() => UiApp.PostCommand(postableCommandId));
        }

        public void ReadJson() {
            try {
                string dataJson = File.ReadAllText(AppConfig.Instance.Paths.Settings);
                var data = JsonConvert.DeserializeObject<AutoSaveJsonClass>(dataJson);
                _autoSaveBool = data.AutoSave;
                _minuteTime = data.MinuteTime;
            }
            catch {
                /*ignore*/
            }
        }
    }
}
