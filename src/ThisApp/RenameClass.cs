/*
 * Holds two bool flags and three name strings, initially false or null.
 */
namespace LanvoRo.ThisApp
{
    public class RenameClass
    {
        public bool SelectFiles;
        public bool SelectFolder;
        public string PrefixName;
        public string SuffixName;
        public string RemoveName;
    }
}
