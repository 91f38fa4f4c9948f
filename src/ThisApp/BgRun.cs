/*
 * Shows a stopwatch window owned by Revit's main window for a fixed number of seconds, then closes
 * it. The duration and an on/off flag come from TimeBoxSetup.json. Because these settings and the
 * document are held in static fields, the latest call overwrites them for every instance.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using LanvoRo.AutoSave;
using LanvoRo.Others;
using LanvoRo.WPF;
using Autodesk.Revit.UI;
using Newtonsoft.Json;

namespace LanvoRo.ThisApp
{
    public class BgRun
    {
        private StopWatchWd _stopWatchWd = new StopWatchWd();
        public BgRun()
        {
        }
        private static UIDocument UiDoc;

        private static double _seconds;
        private static bool _turnOff;
        private static Thread thread;

        public static void ReadJson()
        {
            // Throws if the file is missing or the JSON is invalid. A JSON "null" gives a null
            // object, and the next line then throws. RunAndStopStopwatch catches all of these.
            var readText = File.ReadAllText(AppConfig.Instance.Paths.BoxSetup);
            var rootObject = JsonConvert.DeserializeObject<SettingBox>(readText);
            _seconds = rootObject.LeftTime;
            _turnOff = rootObject.TurnOff;
        }

        public async Task RunAndStopStopwatch(UIDocument uidoc, int seconds = 30)
        {
            UiDoc = uidoc;
            try
            {
                ReadJson();
            }
            catch (Exception)
            {
                // If the settings can't be read, the caller's seconds are used and the window is
                // forced on.
                _seconds = seconds;
                _turnOff = true;
            }
            
            ShowStopWatch2();
            // Fractions count: 2.7 seconds waits 2700 ms.
            await Task.Delay((int)(_seconds * 1000));
            // Runs after the delay whether or not the window was shown.
            _stopWatchWd.Close();
        }


        private static string _stt = "App Running";

        private static void ShowStopWatch()
        {
            var stopWatchWindow = new StopWatchWd();
            if (_turnOff == false) return;
            var windowHandle = UiDoc.Application.MainWindowHandle;
            var hwnd = new WindowInteropHelper(stopWatchWindow);
            hwnd.Owner = windowHandle;
            stopWatchWindow.Show();
            System.Windows.Threading.Dispatcher.Run();
        }

        private void ShowStopWatch2()
        {
            // When TurnOff is false the window stays hidden, but the caller still waits the full
            // delay.
            if (_turnOff == false) return;
            // The work is dispatched to the thread that created the window, which WPF requires.
            _stopWatchWd.Dispatcher.Invoke(() =>
            {
                var windowHandle = UiDoc.Application.MainWindowHandle;
                var hwnd = new WindowInteropHelper(_stopWatchWd);
                // Owning the window by Revit's main window handle keeps it above Revit and ties it
                // to Revit's window.
                hwnd.Owner = windowHandle;
                _stopWatchWd.Show();
            });
        }

        private static void RunProgressThreadStopwatch()
        {
            thread = new Thread(ShowStopWatch);
            if (_turnOff == false)
            {
                thread.Abort();
                return;
            }
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
