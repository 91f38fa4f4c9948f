/*
 * Keeps a list of project names, which are Revit file names without their extension, and saves it
 * as JSON in the app folder. DocPaths holds the saved names and Projects mirrors them as rows for
 * the ProjectData grid. The constructor and ReadJson load DocPaths from the file. Adding and
 * deleting change both lists and then call WriteJson, and closing the window writes once more.
 * Other code can call GetProjectName to read the saved list without going through the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using LanvoRo.DataGridLib;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.Exceptions
{
    public partial class ProjectListWd : INotifyPropertyChanged
    {
        private readonly string jsonFile = "exceptionList.json";
        private ObservableCollection<ProjectList> _projects = new ObservableCollection<ProjectList>();

        public ProjectListWd()
        {
            InitializeComponent();
            DataContext = this;
            
            // A missing or unreadable file leaves DocPaths null, so the grid opens empty.
            Icon = AppConfig.Instance.IconWindow;
            try
            {
                ReadJson();
            }
            catch (Exception e)
            {
               
            }


            if (DocPaths != null)
                foreach (var t in DocPaths)
                {
                    Projects.Add(new ProjectList(t));

                }
        }

        public ObservableCollection<ProjectList> Projects
        {
            get => _projects;
            set
            {
                _projects = value;
                OnPropertyChanged("Projects");
            }
        }

        /// <summary>
        /// This is the list that gets written to the file; Projects is rebuilt from it or kept in
        /// step by hand.
        /// </summary>
        public List<string> DocPaths { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        private void AboutWPFWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Closing by key still runs ProjectListWd_OnClosed, so the list is saved.
            if (e.Key == Key.Escape || e.Key == Key.Enter) Close();
        }

        private void DeleteFamilyBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                List<ProjectList> deleteProject = GetSelectedProjects(sender);
                // Only a delete of two or more rows asks first; for example, three selected rows
                // give the prompt "Delete 3 projects?". A single row goes without asking.
                if (deleteProject.Count > 1)
                {
                    MessageBoxResult answer = MyMsgBox.Show($"Delete {deleteProject.Count} projects?",
                        "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (answer == MessageBoxResult.No) return;
                }

                foreach (ProjectList projectList in deleteProject)
                {
                    Projects.Remove(projectList);
                    // Remove takes out only the first matching name, so when a name was added
                    // twice, each deleted row removes one copy.
                    DocPaths.Remove(projectList.ProjectName);
                }

                ProjectData.ItemsSource = Projects;
                
                WriteJson();
            }
            catch (Exception exception)
            {
                MyMsgBox.Show(exception.ToString(), "LanvoRo Notification!", MessageBoxButton.OK,
                    MessageBoxImage.None);
                return;
            }
        }

        private List<ProjectList> GetSelectedProjects(object sender)
        {
            var selectedItems = ProjectData.SelectedItems;
            List<ProjectList> selectedProjects = new List<ProjectList>();

            // With fewer than two rows selected, the clicked button's row is used, whatever the
            // selection is. With two or more selected, the whole selection is used, even if the
            // button sits in a row outside it.
            if (selectedItems.Count < 2)
            {
                var row = ((System.Windows.Controls.Button)sender).GetParent<DataGridRow>();
                // The row's own item, so a sorted grid still removes the project in that row.
                ProjectList selectedProject = (ProjectList)row.Item;

                selectedProjects.Add(selectedProject);
            }
            else
            {
                foreach (var selectProject in selectedItems)
                {
                    ProjectList proj = (ProjectList)selectProject;
                    selectedProjects.Add(proj);
                }
            }

            return selectedProjects;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void AddProjectBtn(object sender, RoutedEventArgs e)
        {
            bool check = new BrowseSavePath().BrowseOpenRevitFiles();
            if (check)
            {

                try
                {
                    // Reloads from the file first, so the new names are added to the saved list
                    // and not to a stale copy in memory.
                    ReadJson();
                    if (DocPaths == null) DocPaths = new List<string>();
                    // PathXs holds the paths that BrowseOpenRevitFiles picked; for example,
                    // "Tower.rvt" becomes "Tower". Names are not checked for duplicates.
                    var projectNames = BrowseSavePath.PathXs.Select(Path.GetFileNameWithoutExtension).ToList();

                    DocPaths.AddRange(projectNames);
                    // The rows are rebuilt from DocPaths so that the grid matches what is about to
                    // be written.
                    Projects.Clear();

                    foreach (string t in DocPaths)
                        Projects.Add(new ProjectList(t));
                    ProjectData.ItemsSource = Projects;
                    WriteJson();
                    Note.Visibility = Visibility.Visible;

                }
                catch (Exception ex)
                {
                    MyMsgBox.Show(ex.ToString(), "LanvoRo Notification!", MessageBoxButton.OK,
                        MessageBoxImage.None);
                }
            }
        }

        public List<string> GetProjectName()
        {
            
                ReadJson();
                // Returns null both when the list is empty and when the file could not be read,
                // never an empty list.
                if (DocPaths == null || !DocPaths.Any()) return null;

                return DocPaths;
           
        }

        public void WriteJson()
        {
            // Wraps the list in ExceptionProjects so the file holds an object with a DocPaths
            // property, which is the shape ReadJson expects.
            var temp = new ExceptionProjects() { DocPaths = DocPaths };
            string json = JsonConvert.SerializeObject(temp, Formatting.Indented);
            // The list has its own file in the app's folder, apart from the Auto-Save settings.
            File.WriteAllText(Path.Combine(AppConfig.Instance.Paths.AppFolderPath, jsonFile), json);
        }

        public void ReadJson()
        {
            try
            {
                // A successful read replaces DocPaths outright; a failed read leaves the current
                // value as it is.
                string jsonData = File.ReadAllText(Path.Combine(AppConfig.Instance.Paths.AppFolderPath, jsonFile));
                ExceptionProjects temp = JsonConvert.DeserializeObject<ExceptionProjects>(jsonData);
                DocPaths = temp.DocPaths;
            }
            catch (Exception e)
            {
            }
        }

        private void ProjectListWd_OnClosed(object sender, EventArgs e)
        {
            WriteJson();
        }
    }

    public class ProjectList
    {
        public ProjectList(string projectName)
        {
            ProjectName = projectName;

            // Each row carries the path of the remove icon, taken from the app's image folder.
            ImageDel = Path.Combine(AppConfig.Instance.ImageFolder, "remove-32.png");
        }

        public string ProjectName { get; set; }
        public string ImageDel { get; set; }
    }
}
