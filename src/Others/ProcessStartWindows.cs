using System;
using System.IO;

namespace LanvoRo.Others
{
    public static class ProcessStartWindows
    {
        /// <summary>
        /// Path of Windows' explorer.exe, which opens the folder or file it is given.
        /// </summary>
        public static string GetExplorerExe()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe");
        }
    }
}
