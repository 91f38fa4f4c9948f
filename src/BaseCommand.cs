using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace LanvoRo
{
    /// <summary>
    /// Template base for add-in commands: fills the Revit context, runs ExecuteCommand, maps
    /// exceptions to a Result, and records usage only for succeeded or cancelled runs.
    /// </summary>
    public abstract class BaseCommand : IExternalCommand
    {
        protected UIApplication UiApp => uiapp;
        protected UIDocument UiDoc => uidoc;
        protected Autodesk.Revit.DB.Document Doc => doc;
        protected Autodesk.Revit.DB.View ActiveView => activeView;

        // Common properties
        protected UIApplication uiapp { get; private set; }
        protected UIDocument uidoc { get; private set; }
        protected Document doc { get; private set; }
        protected View activeView => doc?.ActiveView;

        // Virtual property for update checking - can be overridden by derived classes
        protected virtual bool CheckUpdate => true;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Initialize common properties
            uiapp = commandData.Application;
            // No active document is possible, so uidoc and doc may be null; derived commands must
            // check before use.
            uidoc = uiapp?.ActiveUIDocument;
            doc = uidoc?.Document;

            // Runs before the command body; the check itself runs once a session in the
            // background, so the command neither waits on it nor sees its failures.
            if (CheckUpdate)
            {
                // Check for updates (can be conditionally enabled/disabled in derived classes)
                Update.UpdateChecker.Run(AppConfig.Instance.AppName, AppConfig.AssemVersion);
            }

            // Starts as Failed so the finally block sees a failure if anything throws before
            // result is assigned.
            var result = Result.Failed;

            try
            {
                // Call the derived class implementation
                result = ExecuteCommand(commandData, ref message, elements);
                return result;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // User cancelled the operation - this is not an error
                result = Result.Cancelled;
                return result;
            }
            catch (System.Exception ex)
            {
                // Revit shows this message to the user when Failed is returned.
                message = ex.Message;
                result = Result.Failed;
                return result;
            }
            finally
            {
                // Cancelled runs are counted as usage too; Failed runs never are.
                if (result == Result.Succeeded || result == Result.Cancelled)
                {
                    try
                    {
                        // The runtime type name is the counter key, so renaming a command class
                        // starts a new count.
                        var commandName = this.GetType().Name;
                        string version = uiapp?.Application?.VersionNumber ?? "Unknown";
                        string username = uiapp?.Application?.Username ?? "Unknown";
                        LanvoRoTelemetry.RecordCommand(commandName, version, username);
                    }
                    catch { } // Never crash the host if telemetry fails
                }
            }
        }

        /// <summary>
        /// Abstract method for derived classes to implement their command logic
        /// </summary>
        protected abstract Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
}
