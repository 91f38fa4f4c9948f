/*
 * Checks that telemetry counts saved by an earlier session come back. It writes telemetry.json
 * with AutoSaveCmd at 3 under LocalApplicationData/LanvoRo/<plugin>, configures telemetry for that
 * plugin, initializes the cache and records one more AutoSaveCmd. It then expects 4 in the private
 * static _commandCache, read by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LanvoRo;
using Xunit;

namespace AutoSaveNC.Tests
{
    public class TelemetryTests
    {
        [Fact]
        public void InitializeCacheBringsBackTheCountsAnEarlierSessionSaved()
        {
            // A fresh name per run keeps the folder apart from real data and from other runs.
            string plugin = "AutoSaveNC.Tests." + System.Guid.NewGuid().ToString("N");
            string folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "LanvoRo", plugin);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "telemetry.json"), "{ \"AutoSaveCmd\": 3 }");
            try
            {
                LanvoRoTelemetry.Configure(plugin, null);
                LanvoRoTelemetry.InitializeCache();
                LanvoRoTelemetry.RecordCommand("AutoSaveCmd", "2025", "user");

                // Reflection ties the test to the field's exact name and its Dictionary<string,
                // int> type.
                var counts = (Dictionary<string, int>)typeof(LanvoRoTelemetry)
                    .GetField("_commandCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Equal(4, counts["AutoSaveCmd"]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
