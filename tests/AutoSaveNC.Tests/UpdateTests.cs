using System;
using System.IO;
using LanvoRo.Update;
using Xunit;

namespace AutoSaveNC.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The version list is read from a local file: only an entry for the app that is newer
        /// by System.Version order (1.10 after 1.9) is reported.
        /// </summary>
        [Theory]
        [InlineData("app1", "1.9.0.0", "1.10.0.0")]
        [InlineData("app1", "1.10.0.0", null)]
        [InlineData("app2", "1.0.0.0", null)]
        public void GetNewVersion_ReportsOnlyANewerEntryForTheApp(string appId, string current, string expected)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.WriteAllText(file, "{ \"app1\": \"1.10.0.0\", \"other\": \"9.0.0.0\" }");
            try
            {
                Assert.Equal(expected, new CheckUpdate().GetNewVersion(appId, new Uri(file).AbsoluteUri, current));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
