/*
 * Shows a window with one table row describing the document: title, paths, active view,
 * worksharing and state flags. The row also holds the auto-save status and interval passed in by
 * the caller. Boolean flags are turned into strings before binding.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;

namespace LanvoRo.QuickCmd
{
    /// <summary>
    /// Interaction logic for ProjectInfoWd.xaml
    /// </summary>
    public partial class ProjectInfoWd : Window
    {
        public ProjectInfoWd(Document doc, bool autoSave, int minutes)
        {
            InitializeComponent();

            // Binding to the window itself lets the XAML reach its own properties; the table rows
            // come from ItemsSource below.
            this.DataContext = this;

            // Set the window icon and the title bar icon
            this.Icon = AppConfig.Instance.IconWindow;

            ProjectInfoClass prjInfo = new ProjectInfoClass()
            {
                Title = doc.Title,
                PathName = doc.PathName,
                ActiveView = doc.ActiveView.Title,
                IsWorkShared = doc.IsWorkshared.ToString(),
                CentralServerPath = GetCentralServerPath(doc),
                IsDetached = doc.IsDetached.ToString(),
                IsLinked = doc.IsLinked.ToString(),
                IsModelInCloud = doc.IsModelInCloud.ToString(),
                IsModified = doc.IsModified.ToString(),
                IsReadOnly = doc.IsReadOnly.ToString(),
                IsAutoSaveRunning = autoSave.ToString(),
                AutoSaveInterval = minutes
            };

            // Wrapped in a one-item list because ItemsSource needs a collection, so the table
            // shows a single row.
            ProjectInfoTable.ItemsSource = new List<ProjectInfoClass>(){ prjInfo};
        }
        /// <summary>
        /// Returns "&lt;None&gt;" for a document that is not workshared, otherwise the central
        /// model path in user-visible form.
        /// </summary>
        private string GetCentralServerPath(Document doc)
        {
            string centralServerPath = "<None>";

            if(doc.IsWorkshared)
            {
                // 获取中心文件模型路径
                ModelPath centralModelPath = doc.GetWorksharingCentralModelPath();

                // 将模型路径转换为用户可见的路径
                centralServerPath = ModelPathUtils.ConvertModelPathToUserVisiblePath(centralModelPath);
            }

            return centralServerPath;
        }
    }
}
