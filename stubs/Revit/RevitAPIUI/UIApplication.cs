// Stand-in for Revit's UI API (Revit, a CAD host, can't be had): the application and document
// that a command is handed, posted commands and the task dialog. Revit runs a posted command
// once the current command returns; here the host does it through RunPostedCommands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        // One Revit per process: every UIApplication posts to the same queue.
        private static readonly ConcurrentQueue<RevitCommandId> Posted = new ConcurrentQueue<RevitCommandId>();

        public UIApplication(ApplicationServices.Application application) { Application = application; }

        public ApplicationServices.Application Application { get; }

        public UIDocument ActiveUIDocument
            => Application.ActiveDocument == null ? null : new UIDocument(Application.ActiveDocument, this);

        public IntPtr MainWindowHandle => Process.GetCurrentProcess().MainWindowHandle;

        public bool CanPostCommand(RevitCommandId commandId) => commandId != null;

        public void PostCommand(RevitCommandId commandId)
        {
            if (commandId == null) throw new ArgumentNullException(nameof(commandId));
            Posted.Enqueue(commandId);
        }

        /// <summary>Revit's part: runs the commands posted so far, in order, and returns their results.</summary>
        public IList<Result> RunPostedCommands()
        {
            var results = new List<Result>();
            while (Posted.TryDequeue(out var commandId)) results.Add(Run(commandId));
            return results;
        }

        private Result Run(RevitCommandId commandId)
        {
            if (commandId.Postable == PostableCommand.Save)
            {
                ActiveUIDocument?.Document.Save();
                return Result.Succeeded;
            }

            var button = commandId.Button;
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                               .FirstOrDefault(a => !a.IsDynamic && string.Equals(a.GetName().Name,
                                   Path.GetFileNameWithoutExtension(button.AssemblyName), StringComparison.OrdinalIgnoreCase))
                           ?? Assembly.LoadFrom(button.AssemblyName);
            var command = (IExternalCommand)Activator.CreateInstance(assembly.GetType(button.ClassName, true));
            string message = string.Empty;
            var result = command.Execute(new ExternalCommandData(this), ref message, new ElementSet());
            if (result == Result.Failed) Console.WriteLine($"{button.Name} failed: {message}");
            return result;
        }
    }

    public class UIDocument
    {
        internal UIDocument(Document document, UIApplication application)
        {
            Document = document;
            Application = application;
        }

        public Document Document { get; }
        public UIApplication Application { get; }

        /// <summary>Places one instance of the symbol in the active view's document.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            if (!familySymbol.IsActive) throw new InvalidOperationException("The symbol is not active.");
            using (var transaction = new Transaction(Document, "Place " + familySymbol.Name))
            {
                transaction.Start();
                Document.AddElement(new FamilyInstance { Symbol = familySymbol });
                transaction.Commit();
            }
        }
    }

    public enum PostableCommand { Save = 33014 }

    public class RevitCommandId
    {
        private RevitCommandId() { }

        internal PushButtonData Button { get; private set; }
        internal PostableCommand? Postable { get; private set; }

        /// <summary>
        /// Finds a ribbon button by Revit's id for it, "CustomCtrl_%CustomCtrl_%tab%panel%button";
        /// null when no button has that id.
        /// </summary>
        public static RevitCommandId LookupCommandId(string name)
            => RibbonPanel.Buttons.TryGetValue(name ?? string.Empty, out var button)
                ? new RevitCommandId { Button = button }
                : null;

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand)
            => new RevitCommandId { Postable = postableCommand };
    }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Close = 8 }

    /// <summary>Writes its text out: the stand-in has no Revit window to show it in.</summary>
    public class TaskDialog
    {
        public TaskDialog(string title) { Title = title; }

        public string Title { get; }
        public string MainInstruction { get; set; }

        public TaskDialogResult Show()
        {
            Console.WriteLine(string.IsNullOrEmpty(MainInstruction) ? Title : $"{Title}: {MainInstruction}");
            return TaskDialogResult.Close;
        }

        public static TaskDialogResult Show(string title, string mainInstruction)
            => new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
    }
}
