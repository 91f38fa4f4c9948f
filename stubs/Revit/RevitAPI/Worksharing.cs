// Stand-in for Revit's API (Revit, a CAD host, can't be had): the options a synchronization
// with the central model is given.
namespace Autodesk.Revit.DB
{
    public interface ICentralLockedCallback
    {
        bool ShouldWaitForLockAvailability();
    }

    public class TransactWithCentralOptions
    {
        private ICentralLockedCallback _lockCallback;
        public void SetLockCallback(ICentralLockedCallback lockCallback) => _lockCallback = lockCallback;
        public ICentralLockedCallback GetLockCallback() => _lockCallback;
    }

    public class RelinquishOptions
    {
        public RelinquishOptions(bool relinquishEverything)
        {
            StandardWorksets = ViewWorksets = FamilyWorksets = UserWorksets = CheckedOutElements = relinquishEverything;
        }

        public bool StandardWorksets { get; set; }
        public bool ViewWorksets { get; set; }
        public bool FamilyWorksets { get; set; }
        public bool UserWorksets { get; set; }
        public bool CheckedOutElements { get; set; }
    }

    public class SynchronizeWithCentralOptions
    {
        private RelinquishOptions _relinquishOptions = new RelinquishOptions(true);

        public bool SaveLocalAfter { get; set; }
        public string Comment { get; set; } = string.Empty;

        public void SetRelinquishOptions(RelinquishOptions options) => _relinquishOptions = options;
        public RelinquishOptions GetRelinquishOptions() => _relinquishOptions;
    }
}
