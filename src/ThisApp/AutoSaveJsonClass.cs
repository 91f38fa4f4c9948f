/*
 * Holds settings as plain data with no logic: SaveProject and SaveFamily default to true, the
 * other bools to false, and both counts to zero.
 */
namespace LanvoRo.ThisApp
{
    public class AutoSaveJsonClass
    {
        public string SyncComment { get; set; }
        public bool SaveProject { get; set; } = true;
        public bool SaveFamily { get; set; } = true;

        public bool CustomExt;
        public bool AutoSave;
        public bool AutoSync;
        public bool AutoClean;
        public bool Rec;
        public bool DatExt;
        public bool RwsExt;
        public int MinuteTime;
        public int NumberBackupFile;
    }
}
