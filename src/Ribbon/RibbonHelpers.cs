/*
 * Builds the add-in's ribbon: one tab named from AppConfig, an AutoSave panel, a "Clean CLear"
 * panel with a Wipe-Out pulldown, and an About panel with Support and Project Info buttons. Every
 * button runs a command class from the add-in's own DLL and gets its icons and help through
 * RibbonUtils. RibbonUtils resolves image names against the configured image folder and drops
 * missing ones without error. The startup and shutdown helpers set up telemetry and the license
 * check.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using LanvoRo.LicenseManager;


namespace LanvoRo.Ribbon
{
    public static class RibbonHelpers
    {
        public static void CreateRibbonPanel(UIControlledApplication a)
        {
            // Created once here, so its image and DLL folders are read from AppConfig at this
            // point.
            var ribbonUtils = new RibbonUtils();
            string ribbonName = AppConfig.Instance.RibbonName;
            string tabName = AppConfig.Instance.RibbonName;
            // An exception from CreateRibbonTab, such as for a tab name that already exists, is
            // swallowed so the panels are still added.
            try
            {
                a.CreateRibbonTab(tabName);
            }
            catch
            {

            }

            string panelName1 = "AutoSave";
            string panelName2 = "Clean CLear";

            RibbonPanel panel1 = a.CreateRibbonPanel(ribbonName, panelName1);
            RibbonPanel panel2 = a.CreateRibbonPanel(ribbonName, panelName2);

            // When DllFolder is absolute this path is rooted, and Path.Combine inside
            // CreatePushButtonData then returns it unchanged.
            string thisAssemblyPath = Path.Combine(AppConfig.Instance.DllFolder, AppConfig.Instance.AppName + ".dll");
            // Each full class name must name a command class in that DLL; AutoSave and Timer
            // Settings also get the CHM help from HelperPath.
            PushButtonData btnAutoSave = ribbonUtils.CreatePushButtonData("AutoSave", "Auto-Save", thisAssemblyPath, "LanvoRo.AutoSave.AutoSaveCmd", "AutoSave Icon.png", "Run auto save Revit project", AppConfig.Instance.HelperPath);
            panel1.AddItem(btnAutoSave);
            PushButtonData btnTimerSettings = ribbonUtils.CreatePushButtonData("AtsSettings", "Timer Settings", thisAssemblyPath, "LanvoRo.WPF.GeneralSettingsCmd", "GeneralSettings.png", "Settings of timer box", AppConfig.Instance.HelperPath);
            panel1.AddItem(btnTimerSettings);

            PushButtonData btnCleanBackup = ribbonUtils.CreatePushButtonData("CleanBackup", "Backup Cleaner", thisAssemblyPath, "LanvoRo.CleanBackup.DeleteRevitBackupCmd", "CleanFile.png", "Clean your saved files", AppConfig.Instance.HelperPath);
            panel2.AddItem(btnCleanBackup);

            // CreatePulldownButton adds the pulldown to panel2 at once; its two buttons are
            // attached to it afterwards.
            PulldownButton pulldownWipeOut = ribbonUtils.CreatePulldownButton(panel2, "WipeOutRb", "Wipe-Out", "Clear and clean all visible elements in your project!", "WipeOutIcon 32x32.png");
            PushButtonData btnWipeOutEle = ribbonUtils.CreatePushButtonData("WipeOutEle", "Wipe-Out Elements", thisAssemblyPath, "LanvoRo.WipeOut.RevitWipeOutCmd", "WipeOutIcon 32x32.png", "Clear and clean all visible elements in your project!", AppConfig.Instance.HelperPath);
            pulldownWipeOut.AddPushButton(btnWipeOutEle);
            PushButtonData btnWipeOutView = ribbonUtils.CreatePushButtonData("WipeOutViews", "Wipe-Out Views", thisAssemblyPath, "LanvoRo.WipeOut.ViewWipeOutCmd", "WipeOutIcon 32x32.png", "Clear and clean all views in your project!", AppConfig.Instance.HelperPath);
            pulldownWipeOut.AddPushButton(btnWipeOutView);
            // Looked up by name first, so an About panel already on the tab is reused instead of
            // created again.
            RibbonPanel aboutRibbon = a.GetRibbonPanels(ribbonName).FirstOrDefault(p => p.Name == "About");
            if (aboutRibbon == null)
            {
                aboutRibbon = a.CreateRibbonPanel(ribbonName, "About");
            }

            // A failure adding Support is ignored; Project Info below is added unguarded.
            try
            {
                PushButtonData btnSupport = ribbonUtils.CreatePushButtonData("InformationLanvoRo3", "Support", thisAssemblyPath, "LanvoRo.LicenseManager.AboutWindowCmd", "AboutMe32x32.png", "Information");
                aboutRibbon.AddItem(btnSupport);


            }
            catch (Exception)
            {
            }

            // The name QuickCommand and the About panel make up the id that
            // SaveCommand.RunQuickCmd posts, and the class is QuickSaveCmd in this add-in.
            PushButtonData btnProjectInfo = ribbonUtils.CreatePushButtonData("QuickCommand", "Project Info", thisAssemblyPath, "LanvoRo.QuickCmd.QuickSaveCmd", "exceptions.png", "Project Information");
            aboutRibbon.AddItem(btnProjectInfo);

        }


        public static void OnStartupHelper(UIControlledApplication app)
        {
            // Configure comes first: the counts saved by an earlier session are looked up under the
            // app's name.
            LanvoRoTelemetry.Configure(AppConfig.Instance.AppName, null);
            LanvoRoTelemetry.InitializeCache();
            // The license check runs on the thread pool and is not awaited, so startup does not
            // wait for it.
            Task.Run(ReadLicHelper.CheckDonateLicAsync);
        }



        public static void OnShutdownHelper(UIControlledApplication app)
        {
            // Sends telemetry as Revit shuts down.
            LanvoRoTelemetry.SendTelemetryOnShutdown();
        }
    }

    /// <summary>
    /// Factory for ribbon item data; image names are file names resolved under the image folder.
    /// </summary>
    public class RibbonUtils
    {
        private readonly string _dllFolder;
        private readonly string _imageFolder;
        public RibbonUtils()
        {
            _imageFolder = AppConfig.Instance.ImageFolder;
            _dllFolder = AppConfig.Instance.DllFolder;
        }


        /// <summary>
        /// dllName is joined to the DLL folder, and the same image fills both Image and LargeImage;
        /// a missing image leaves the button without an icon. Optional description, tooltip image
        /// and help are set only when given.
        /// </summary>
        public PushButtonData CreatePushButtonData(string name, string displayName,
            string dllName, string fullClassName, string imageName, string tooltip,
            string helperPath = null, string longDescription = null, string tooltipImageName = null, string linkYoutube = null)
        {
            // Use Path.Combine to ensure the correct format of the DLL path
            // - Assumes your dll are in the same folder as the plugins DLL; 

            string assemblyPath = Path.Combine(_dllFolder, dllName);

            // instantiate PushButton for one of the process
            PushButtonData buttonData = new PushButtonData(
                name,
                displayName,
                assemblyPath,
                fullClassName)
            {
                // UX
                ToolTip = tooltip,
                LargeImage = CreateBitmapImage(imageName),
                Image = CreateBitmapImage(imageName)
            };

            if (!string.IsNullOrEmpty(longDescription))
            {
                buttonData.LongDescription = longDescription;
            }

            if (!string.IsNullOrEmpty(tooltipImageName))
            {
                buttonData.ToolTipImage = CreateBitmapImage(tooltipImageName);
            }

            // Set contextual help if provided
            SetContextualHelp(buttonData, helperPath, linkYoutube);

            return buttonData;
        }

        /// <summary>
        /// Unlike push buttons, no image is set at all when imageName is empty, and nothing is
        /// added to a panel.
        /// </summary>
        public PulldownButtonData CreatePulldownButtonData(string name, string displayName, string tooltip, string imageName, string helperPath = null, string linkYoutube = null, string tooltipImageName = null)
        {
            // instantiate PulldownButton for one of the tool process
            PulldownButtonData pulldownButtonData = new PulldownButtonData(name, displayName)
            {
                // UX
                ToolTip = tooltip
            };

            if (!string.IsNullOrEmpty(imageName))
            {
                pulldownButtonData.Image = CreateBitmapImage(imageName);
                pulldownButtonData.LargeImage = CreateBitmapImage(imageName);
            }

            if (!string.IsNullOrEmpty(tooltipImageName))
            {
                pulldownButtonData.ToolTipImage = CreateBitmapImage(tooltipImageName);
            }


            // Set contextual help if provided
            SetContextualHelp(pulldownButtonData, helperPath, linkYoutube);

            return pulldownButtonData;
        }

        /// <summary>
        /// Returns null if the panel's AddItem result is not a PulldownButton.
        /// </summary>
        public PulldownButton CreatePulldownButton(RibbonPanel ribbonPanel, string name, string displayName, string tooltip, string imageName, string tooltipImageName = null, string helperPath = null, string linkYoutube = null)
        {
            // instantiate PulldownButton for one of the tool process
            PulldownButtonData pulldownButtonData = CreatePulldownButtonData(name, displayName, tooltip, imageName, helperPath, linkYoutube, tooltipImageName);

            // Add the PulldownButton to the panel
            var pulldownButton = ribbonPanel.AddItem(pulldownButtonData) as PulldownButton;

            return pulldownButton;
        }

        /// <summary>
        /// Split button with tooltip and help only; it carries no image.
        /// </summary>
        public SplitButton CreateSplitButton(RibbonPanel ribbonPanel, string name, string displayName, string tooltip, string helperPath = null, string linkYoutube = null)
        {
            // instantiate SplitButton for one of the tool process
            SplitButtonData splitButtonData = new SplitButtonData(name, displayName)
            {
                // UX
                ToolTip = tooltip
            };

            // Set contextual help if provided
            SetContextualHelp(splitButtonData, helperPath, linkYoutube);

            // Add the SplitButton to the panel
            var splitButton = ribbonPanel.AddItem(splitButtonData) as SplitButton;

            return splitButton;
        }

        /// <summary>
        /// linkYoutube wins over helperPath: both given sets a URL help, only helperPath sets a CHM
        /// file help, and neither leaves help unset.
        /// </summary>
        private void SetContextualHelp(RibbonItemData itemData, string helperPath, string linkYoutube)
        {
            if (!string.IsNullOrEmpty(linkYoutube))
            {
                itemData.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, linkYoutube));
            }
            else if (!string.IsNullOrEmpty(helperPath))
            {
                itemData.SetContextualHelp(new ContextualHelp(ContextualHelpType.ChmFile, helperPath));
            }
        }
        /// <summary>
        /// Returns null for an empty name, a file missing from the image folder, or any error while
        /// creating the bitmap, so callers never have to handle an exception.
        /// </summary>
        private BitmapImage CreateBitmapImage(string imageName)
        {
            if (string.IsNullOrEmpty(imageName))
                return null;

            try
            {
                string imagePath = Path.Combine(_imageFolder, imageName);
                if (!File.Exists(imagePath))
                    return null;

                Uri imageUri = new Uri(imagePath, UriKind.Absolute);
                return new BitmapImage(imageUri);
            }
            catch
            {
                // Handle any errors related to loading the image
                return null;
            }
        }
    }
}
