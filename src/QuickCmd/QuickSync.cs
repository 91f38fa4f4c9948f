/*
 * Adds an extension that synchronizes a workshared document with its central model while keeping
 * every borrowed element and workset, optionally saving the local copy afterwards.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace LanvoRo.QuickCmd
{
    public static class QuickSync
    {
        private class SynchLockCallback : ICentralLockedCallback
        {
            /// <summary>
            /// Returning false tells Revit not to wait when the central model is locked.
            /// </summary>
            public bool ShouldWaitForLockAvailability()
            {
                return false;
            }
        }

        public static void SyncWithoutRelinquishing(this Document doc, bool autoSave, string comment)
        {
            TransactWithCentralOptions transOptions = new TransactWithCentralOptions();
            transOptions.SetLockCallback(new SynchLockCallback());

            SynchronizeWithCentralOptions syncOptions =
                new SynchronizeWithCentralOptions();

            // false means nothing is relinquished, so what this user holds stays held after the
            // sync.
            RelinquishOptions relinquishOptions = new RelinquishOptions(false);

            syncOptions.SetRelinquishOptions(relinquishOptions);
            syncOptions.SaveLocalAfter = autoSave;
            
            // An empty or null comment leaves the sync comment unset.
            if(!string.IsNullOrEmpty(comment))
            {
                syncOptions.Comment = comment;
            }
            try
            {
                doc.SynchronizeWithCentral(transOptions, syncOptions);
            }
            catch (Exception ex)
            {
                // Sync failures are shown here and not rethrown, so callers cannot tell a failed
                // sync from a successful one.
                TaskDialog.Show("Synchronize Failed", ex.Message);
            }
        }
    }
}
