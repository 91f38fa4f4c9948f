using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.Ribbon;

namespace RevitHost
{
    /// <summary>
    /// Does Revit's part and no more: opens a small document, starts the add-in, prints its ribbon,
    /// runs the command named on the command line, then the commands it posted.
    /// Usage: RevitHost LanvoRo.QuickCmd.QuickSaveCmd
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// WPF windows opened by the add-in's commands need a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            var app = new Application { Username = Environment.UserName, VersionNumber = "2025" };
            // The document is in place before the add-in starts, so a command run later finds an
            // active document.
            app.ActiveDocument = CreateDocument();

            var controlled = new UIControlledApplication(app);
            var addIn = new RibbonApp();
            addIn.OnStartup(controlled);
            // Raised after OnStartup, so handlers the add-in subscribed there are called.
            controlled.ControlledApplication.RaiseApplicationInitialized();
            // Printed after the event, so items its handlers add are listed too.
            PrintRibbon(controlled);

            var uiapp = new UIApplication(app);
            if (args.Length > 0)
            {
                // With true, a name not found in the add-in assembly throws instead of returning
                // null; give the full name with its namespace.
                var commandType = typeof(RibbonApp).Assembly.GetType(args[0], true);
                // The type needs a public parameterless constructor and must implement
                // IExternalCommand, or this throws.
                var command = (IExternalCommand)Activator.CreateInstance(commandType);
                string message = string.Empty;
                Console.WriteLine($"{args[0]}: {command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet())} {message}");
                // Commands posted during Execute run only after it has returned.
                foreach (var result in uiapp.RunPostedCommands()) Console.WriteLine($"Posted command: {result}");
            }

            addIn.OnShutdown(controlled);
            // The exit code is 0 whatever the command returned.
            return 0;
        }

        private static Document CreateDocument()
        {
            var doc = new Document { Title = "Sample", PathName = Path.Combine(Path.GetTempPath(), "Sample.rvt"), IsModified = true };
            // Revit lengths are in feet; FeetToMm turns this 10 into 3048 mm.
            var level = doc.AddElement(new Level { Name = "Level 1", Elevation = 10 });
            doc.ActiveView = doc.AddElement(new ViewPlan { Name = "Level 1", ViewType = ViewType.FloorPlan });
            doc.ActiveView.SetTypeId(doc.AddElement(new ElementType { Name = "Floor Plan" }).Id);
            doc.AddElement(new View3D { Name = "{3D}", ViewType = ViewType.ThreeD })
                .SetTypeId(doc.AddElement(new ElementType { Name = "3D View" }).Id);
            var doors = new Category("Doors", BuiltInCategory.OST_Doors, CategoryType.Model);
            var family = doc.AddElement(new Family { Name = "Single Door", FamilyCategory = doors });
            var symbol = doc.AddElement(new FamilySymbol { Name = "900 x 2100", Family = family });
            doc.AddElement(new FamilyInstance { Symbol = symbol, LevelId = level.Id, Phased = true })
                .SetParameter(BuiltInParameter.ALL_MODEL_MARK, "1");
            return doc;
        }

        private static void PrintRibbon(UIControlledApplication controlled)
        {
            foreach (var tab in controlled.Tabs)
            {
                Console.WriteLine($"Tab {tab.Key}");
                foreach (var panel in tab.Value)
                {
                    Console.WriteLine($"  Panel {panel.Name}");
                    foreach (var item in panel.GetItems())
                    {
                        // A push button shows the command class it runs; other items show their
                        // own name.
                        Console.WriteLine($"    {item.ItemText} ({(item as PushButton)?.ClassName ?? item.Name})");
                        // Only one level of pulldown items is listed.
                        if (item is PulldownButton pulldown)
                            foreach (var button in pulldown.GetItems())
                                Console.WriteLine($"      {button.ItemText} ({button.ClassName})");
                    }
                }
            }
        }
    }
}
