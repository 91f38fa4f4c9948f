using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace LanvoRo.Update
{
    /// <summary>
    /// The update check that BaseCommand starts before each command: it runs at most once a
    /// session, in the background, and keeps its failures to itself.
    /// </summary>
    public static class UpdateChecker
    {
        private static int _started;

        /// <summary>
        /// Returns at once; only the first call of the session starts the check.
        /// </summary>
        public static void Run(string appName, string version)
        {
            if (Interlocked.Exchange(ref _started, 1) == 1) return;

            Task.Run(() =>
            {
                try
                {
                    new CheckUpdate().CheckUpdateMt(
                        AppConfig.Instance.AppId,
                        AppConfig.Instance.VersionWeb,
                        version,
                        AppConfig.Instance.AppWeb);
                }
                catch (Exception ex)
                {
                    // No network or no version list: the commands go on without the check.
                    Debug.WriteLine($"[{appName} Update Check]: {ex}");
                }
            });
        }
    }
}
