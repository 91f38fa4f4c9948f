// Stand-in for the maker's usage spreadsheet (it can't be had): each call appends its values as
// one row to a local CSV sheet under LocalApplicationData/LanvoRo/<appName>/.
using System;
using System.IO;
using System.Linq;

namespace LanvoRo.Auth
{
    public class SpreadSheetConnector
    {
        private const string SheetFileName = "UsageSheet.csv";
        private static readonly object SheetLock = new object();

        private readonly string _sheetPath;

        /// <summary>The DLL folder is not needed by the local sheet.</summary>
        public SpreadSheetConnector(string appName, string dllFolder)
        {
            _sheetPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LanvoRo", appName, SheetFileName);
        }

        public void SendDataSheet(string userName, string loginUserId, string rvtVersion, string appName,
            string features, string reportError, string docPath, int count)
        {
            string[] values = { userName, loginUserId, rvtVersion, appName, features, reportError, docPath, count.ToString() };
            // Every value is quoted, with inner quotes doubled, so commas and line breaks stay in
            // their cell.
            string row = string.Join(",", values.Select(v => "\"" + (v ?? string.Empty).Replace("\"", "\"\"") + "\""));

            Directory.CreateDirectory(Path.GetDirectoryName(_sheetPath));
            // Several commands may send at once from background tasks.
            lock (SheetLock)
            {
                File.AppendAllText(_sheetPath, row + Environment.NewLine);
            }
        }
    }
}
