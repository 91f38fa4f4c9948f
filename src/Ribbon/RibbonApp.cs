/*
 * Registers the add-in with Revit. At startup it hooks a dependency resolver, builds the ribbon,
 * and waits for ApplicationInitialized before it touches the application object. After
 * initialization it resets the background-run flag file and starts background saving with a
 * UIApplication built from the event sender. Shutdown detaches both handlers.
 */
using System;
using System.IO;
using Autodesk.Revit.UI;
using System.Reflection;
using Autodesk.Revit.DB.Events;
using Microsoft.Win32;
using LanvoRo.AutoSave;
using Newtonsoft.Json;
using ApplicationServices = Autodesk.Revit.ApplicationServices.Application;


namespace LanvoRo.Ribbon
{
    public class RibbonApp : IExternalApplication
    {
        private ApplicationServices _app;
        private UIApplication _uiapp;

        public Result OnStartup(UIControlledApplication app)
        {
            // Hooked before the helpers run, so any dependency they load can already be found in
            // the add-in's own folder.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            RibbonHelpers.OnStartupHelper(app);
            RibbonHelpers.CreateRibbonPanel(app);

            app.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;
            return Result.Succeeded;
        }

        private void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            // The flag file is reset before BackGroundSaving is created, so that code starts with
            // NewBgRun set to false.
            ResetRunBgStt();
            // The event sender is Revit's Application object, and the UIApplication wrapped around
            // it is what the background saver receives.
            _app = sender as ApplicationServices;
            _uiapp = new UIApplication(_app);
            new BackGroundSaving(_uiapp);
        }

        private void ResetRunBgStt()
        {
            //Thiết lập để app có thể chay ngầm
            var backgroundRunning = new ThisApp.BackgroundRuning {NewBgRun = false};
            var settingsJson = JsonConvert.SerializeObject(backgroundRunning, Formatting.Indented);
            // Overwrites setBg.json in the app folder on every Revit start and creates it if it is
            // absent.
            File.WriteAllText(AppConfig.Instance.Paths.BgRunning, settingsJson);
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // Only the simple name is kept, so a full name such as "Newtonsoft.Json,
                // Culture=neutral, PublicKeyToken=..." becomes "Newtonsoft.Json.dll".
                string assemblyToResolve = new AssemblyName(args.Name).Name + ".dll";
                //Get current dll folder location
                string assemblyFileName = Assembly.GetExecutingAssembly().Location;
                //GET FOLDER CURRENT FILE
                var folderPath = Path.GetDirectoryName(assemblyFileName);
                if (folderPath != null)
                {
                    var combineFilePath = Path.Combine(folderPath, assemblyToResolve);
                    // Only files sitting next to this add-in's DLL are loaded; any other request
                    // falls through.
                    if (File.Exists(combineFilePath))
                        return Assembly.LoadFrom(combineFilePath);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Returning null, whether the file is absent or something threw, lets the runtime
            // carry on with its normal failure or try other resolvers.
            return null;
        }

        public Result OnShutdown(UIControlledApplication app)
        {
            RibbonHelpers.OnShutdownHelper(app);
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            app.ControlledApplication.ApplicationInitialized -= OnApplicationInitialized;
            return Result.Succeeded;
        }
    }
}
