/*
 * Writes numbered backups (name.NNNN.rvt or .rfa, one in a subfolder) next to plain files and a
 * numbered .txt, then expects FindNumberedBackups with AllDirectories to return exactly the
 * backups' full paths.
 */
using LanvoRo.AutoSave;
using Xunit;

namespace AutoSaveNC.Tests
{
    public class CleanBackupTests
    {
        [Fact]
        public void FinderFindsExactlyTheNumberedBackupsInFolderAndSubfolders()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "Families"));
            string[] backups = { "Tower.0001.rvt", "Tower.0012.rvt", Path.Combine("Families", "Door.0003.rfa") };
            string[] others = { "Tower.rvt", Path.Combine("Families", "Door.rfa"), "Tower.0001.txt" };
            foreach (string file in backups) File.WriteAllText(Path.Combine(folder, file), "x");
            foreach (string file in others) File.WriteAllText(Path.Combine(folder, file), "x");

            var found = AutoCleanUp.FindNumberedBackups(folder, SearchOption.AllDirectories);

            // Both sides are sorted, so the order the finder returns doesn't matter.
            Assert.Equal(backups.Select(file => Path.Combine(folder, file)).OrderBy(f => f), found.OrderBy(f => f));
            Directory.Delete(folder, true);
        }
    }
}
