using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LanvoRo.WipeOut.Windows
{
    /// <summary>
    /// Логика взаимодействия для ViewSheetList.xaml
    /// </summary>
    public partial class ViewSheetList : Window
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
        /// Builds one row per sheet, then restores saved ticks. Select all stays on only if
        /// restoring fails.
        /// </summary>
        public ViewSheetList(Autodesk.Revit.UI.UIDocument uiDoc)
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
            var sheets = new FilteredElementCollector(doc).OfClass(typeof(ViewSheet)).WhereElementIsNotElementType().Cast<ViewSheet>().ToList();

            foreach (var sheet in sheets)
            {
                AllFamiliesExtension.Add(new VarExtension(sheet));
            }

            // A missing, unreadable or malformed settings file lands in the empty catch, so every
            // row stays ticked from Select all.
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
            // ToList forces the Select to run, because the assignments happen only while it is
            // enumerated.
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
        public void WriteJson()
        {
            LanvoRo.ThisApp.WipeOutClass dataClass = new LanvoRo.ThisApp.WipeOutClass();
            dataClass.SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList();
            dataClass.UniqueIds = AllFamiliesExtension.Select(ex => ex.View.UniqueId).ToList();
            dataClass.ProjectTitle = doc.Title;

            var text = Newtonsoft.Json.JsonConvert.SerializeObject(dataClass, Newtonsoft.Json.Formatting.Indented);

            System.IO.File.WriteAllText(AppConfig.Instance.Paths.ViewSheetList, text);
        }

        /// <summary>
        /// Flags are matched to rows by view, so a row whose view was not saved keeps its current
        /// state.
        /// </summary>
        public void ReadJson()
        {
            var json = System.IO.File.ReadAllText(AppConfig.Instance.Paths.ViewSheetList);
            var data = Newtonsoft.Json.JsonConvert.DeserializeObject<LanvoRo.ThisApp.WipeOutClass>(json);
            // Exact title match; a file saved for another project leaves the grid as it is.
            if (doc.Title == data.ProjectTitle)
            {
                data.RestoreTo(AllFamiliesExtension, ex => ex.View);
            }
        }
    }
}
