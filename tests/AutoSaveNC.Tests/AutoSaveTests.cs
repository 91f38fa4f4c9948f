/*
 * Checks two behaviours by what they leave behind: backup clean-up against a fixed file layout
 * written to a fresh temp folder, and the options that a sync without relinquishing hands to a
 * workshared document. The clean-up theory builds the layout and runs CleanUp on the main project
 * path with one extension switch per case. It then compares the surviving files with the layout
 * minus the expected deletions. The sync fact reads back the options the document exposes after
 * the call.
 */
using Autodesk.Revit.DB;
using LanvoRo.AutoSave;
using LanvoRo.QuickCmd;
using LanvoRo.ThisApp;
using Xunit;

namespace AutoSaveNC.Tests
{
    public class AutoSaveTests
    {
        /// <summary>
        /// Numbered project backups sit beside near-misses (a family file, another base name,
        /// another extension), and a backup folder holds .dat, .rws and .txt files, so each case
        /// also shows what must be left alone.
        /// </summary>
        private static readonly string[] Layout =
        {
            "House.rvt", "House.0001.rvt", "House.0002.rvt", "House.0003.rvt",
            "House.0001.rfa", "HouseB.0001.rvt", "House.0001.txt", "notes.txt",
            "House_backup/a.dat", "House_backup/b.rws", "House_backup/c.txt",
        };

        /// <summary>
        /// With custom extensions on and keep 2, only House.0001.rvt, the lowest of the three
        /// numbered .rvt backups, is expected gone. The other two cases expect only the .dat or
        /// only the .rws file in House_backup to be deleted, while c.txt stays.
        /// </summary>
        [Theory]
        [InlineData(true, false, false, 2, "House.0001.rvt")]
        [InlineData(false, true, false, 1, "House_backup/a.dat")]
        [InlineData(false, false, true, 1, "House_backup/b.rws")]
        public void CleanUpKeepsNewestBackupsAndDeletesOnlyWhatIsAsked(bool customExt, bool datExt, bool rwsExt, int keep, string deleted)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "House_backup"));
            foreach (string file in Layout) File.WriteAllText(Path.Combine(folder, file), "x");

            AutoCleanUp.CleanUp(Path.Combine(folder, "House.rvt"), new AutoSaveJsonClass
            {
                CustomExt = customExt, DatExt = datExt, RwsExt = rwsExt, NumberBackupFile = keep
            });

            var left = Layout.Where(file => File.Exists(Path.Combine(folder, file)));
            // Where and Except both keep Layout's order, so Equal compares the sequences in layout
            // order; splitting on commas lets a case name several deleted files.
            Assert.Equal(Layout.Except(deleted.Split(',')), left);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SyncWithoutRelinquishingHandsOverItsOptions()
        {
            var doc = new Document { IsWorkshared = true };

            doc.SyncWithoutRelinquishing(true, "timed sync");

            SynchronizeWithCentralOptions sync = doc.LastSynchronizeWithCentralOptions;
            RelinquishOptions relinquish = sync.GetRelinquishOptions();
            Assert.True(sync.SaveLocalAfter);
            Assert.Equal("timed sync", sync.Comment);
            // Every relinquish flag must be false, so the sync gives nothing back.
            Assert.False(relinquish.StandardWorksets || relinquish.ViewWorksets || relinquish.FamilyWorksets
                         || relinquish.UserWorksets || relinquish.CheckedOutElements);
            Assert.False(doc.LastTransactWithCentralOptions.GetLockCallback().ShouldWaitForLockAvailability());
        }
    }
}
