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
    public partial class ViewSectionList : System.Windows.Window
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
        /// Builds one row per section view, then restores saved ticks. Select all stays on only if
        /// restoring fails.
        /// </summary>
        public ViewSectionList(UIDocument uiDoc)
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
            var sections = new FilteredElementCollector(doc).OfClass(typeof(ViewSection)).WhereElementIsNotElementType().Cast<ViewSection>().ToList();

            foreach (var section in sections)
            {
                AllFamiliesExtension.Add(new VarExtension(section));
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
        private void WriteJson()
        {
            WipeOutClass dataClass = new WipeOutClass();
            dataClass.SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList();
            dataClass.UniqueIds = AllFamiliesExtension.Select(ex => ex.View.UniqueId).ToList();
            dataClass.ProjectTitle = doc.Title;

            var text = JsonConvert.SerializeObject(dataClass, Formatting.Indented);

            File.WriteAllText(AppConfig.Instance.Paths.ViewSectionList, text);
        }

        /// <summary>
        /// Flags are matched to rows by view, so a row whose view was not saved keeps its current
        /// state.
        /// </summary>
        private void ReadJson()
        {
            var json = File.ReadAllText(AppConfig.Instance.Paths.ViewSectionList);
            var data = JsonConvert.DeserializeObject<WipeOutClass>(json);
            // Exact title match; a file saved for another project leaves the grid as it is.
            if (doc.Title == data.ProjectTitle)
            {
                data.RestoreTo(AllFamiliesExtension, ex => ex.View);
            }
        }

      
    }

}

namespace LanvoRo.ThisApp
{
    public class WipeOutClass
    {
        public string ProjectTitle;
        public List<bool> SelectedFamilies;
        // The element of each flag, so the flags go back to the same elements
        public List<string> UniqueIds;

        /// <summary>
        /// Gives each row the flag saved for its own element; a row whose element was not saved
        /// keeps its state.
        /// </summary>
        public void RestoreTo(IEnumerable<LanvoRo.WipeOut.VarExtension> rows, Func<LanvoRo.WipeOut.VarExtension, Autodesk.Revit.DB.Element> element)
        {
            var saved = UniqueIds.Zip(SelectedFamilies, (id, flag) => (id, flag)).ToDictionary(p => p.id, p => p.flag);
            foreach (var row in rows)
            {
                if (saved.TryGetValue(element(row).UniqueId, out var flag)) row.IsSelected = flag;
            }
        }
    }
}
