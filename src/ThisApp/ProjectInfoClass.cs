/*
 * Stores document details as settable properties with no logic; the Is-named values are strings,
 * not bools, and only AutoSaveInterval is numeric, defaulting to zero.
 */
namespace LanvoRo.ThisApp
{
    public class ProjectInfoClass
    {
        public string Title { get; set; }

        public string PathName { get; set; }

        public string ActiveView { get; set; }

        public string IsWorkShared { get; set; }

        public string CentralServerPath { get; set; }

        public string IsDetached { get; set; }

        public string IsLinked { get; set; }

        public string IsModelInCloud { get; set; }

        public string IsModified { get; set; }

        public string IsReadOnly { get; set; }

        public string IsAutoSaveRunning { get; set; }

        public int AutoSaveInterval { get; set; }
    }
}
