/*
 * Carries two public bool flags, both false by default.
 */
namespace LanvoRo.ThisApp
{
    public class BackgroundRuning
    {
        public bool NewBgRun;
        public bool IsAutoRunning;
    }
}
