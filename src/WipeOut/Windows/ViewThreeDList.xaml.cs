using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace LanvoRo.WipeOut.Windows
{
    /// <summary>
    /// Логика взаимодействия для ViewThreeDList.xaml
    /// </summary>
    public partial class ViewThreeDList : Window
    {
        /// <summary>
        /// Static, so every instance of this window shares one result; it starts false when one opens.
        /// </summary>
        public static bool Ok = false;
        private readonly Autodesk.Revit.DB.Document doc;
        private string _viewName;

        public List<VarExtension> AllFamiliesExtension { get; set; } = new List<VarExtension>();
        public List<VarExtension> SelectedFamiliesExtension { get; set; } = new List<VarExtension>();

      
        /// <summary>
        /// Builds one row per listed 3D view, then restores saved ticks. Select all stays on only
        /// if restoring fails.
        /// </summary>
        public ViewThreeDList(UIDocument uiDoc)
        {
            Ok = false;
            //General form
            this.doc = uiDoc.Document;

            InitializeComponent();

            //Form style
            this.DataContext = this;
            this.Icon = AppConfig.Instance.IconWindow;
            SelectAll.IsChecked = true;

            // Элементы
            var views3D = new FilteredElementCollector(doc).OfClass(typeof(View3D)).WhereElementIsNotElementType().Cast<View3D>().Where(view3D => !view3D.Title.Contains("{")).ToList();

            foreach (var view3D in views3D)
            {
                AllFamiliesExtension.Add(new VarExtension(view3D));
            }

            // A missing, unreadable or malformed settings file lands in the empty catch, so every
            // row stays ticked.
            try
            {
                ReadJson();
                // Clears both radio buttons so neither one claims to describe the restored mix of
                // ticks.
                SelectAll.IsChecked = SelectNone.IsChecked = false;
            }
            catch (Exception)
            {

            }
        }

        private void UnCheckedClick(object sender, RoutedEventArgs e)
        {
            var selectedFamilies = DataGridMla.SelectedItems.Cast<VarExtension>();
            selectedFamilies.Select(v => v.IsSelected = false).ToList();
        }

        private void CheckedClick(object sender, RoutedEventArgs e)
        {
            var selectedFamilies = DataGridMla.SelectedItems.Cast<VarExtension>();
            selectedFamilies.Select(v => v.IsSelected = true).ToList();
        }

        /// <summary>
        /// A row click turns off Select none if there are rows, and Select all if any row is
        /// unticked.
        /// </summary>
        private void Click_Click(object sender, RoutedEventArgs e)
        {
            if (AllFamiliesExtension.Any())
                SelectNone.IsChecked = false;

            if (AllFamiliesExtension.Any(v => v.IsSelected == false))
                SelectAll.IsChecked = false;

            DataGridMla.UnselectAll();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Ok = false;
            Close();
        }

        /// <summary>
        /// The ticked subset is taken before the file is written and the window closes.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SelectedFamiliesExtension = AllFamiliesExtension.Where(ex => ex.IsSelected).ToList();
            Ok = true;
            WriteJson();
            Close();
        }

        private void SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var v in AllFamiliesExtension)
            {
                v.IsSelected = true;
            }
        }

        private void SelectNone_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var v in AllFamiliesExtension)
            {
                v.IsSelected = false;
            }
        }

        /// <summary>
        /// Saves one flag per row with the row's view, together with the project title.
        /// </summary>
        private void WriteJson()
        {
            WipeOutClass dataClass = new WipeOutClass();
            dataClass.SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList();
            dataClass.UniqueIds = AllFamiliesExtension.Select(ex => ex.View.UniqueId).ToList();
            dataClass.ProjectTitle = doc.Title;

            var text = JsonConvert.SerializeObject(dataClass, Formatting.Indented);

            File.WriteAllText(AppConfig.Instance.Paths.ViewThreeDList, text);
        }

        /// <summary>
        /// Flags are matched to rows by view, so a row whose view was not saved keeps its current
        /// state.
        /// </summary>
        private void ReadJson()
        {
            var json = File.ReadAllText(AppConfig.Instance.Paths.ViewThreeDList);
            var data = JsonConvert.DeserializeObject<WipeOutClass>(json);
            if (doc.Title == data.ProjectTitle)
            {
                data.RestoreTo(AllFamiliesExtension, ex => ex.View);
            }
        }

      
    }
}
