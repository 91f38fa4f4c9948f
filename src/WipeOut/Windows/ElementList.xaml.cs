/*
 * Shows a dialog listing the model elements visible in the active view so the user can tick which
 * ones to use. The constructor builds the list, then tries to restore the ticks saved last time.
 * On OK the ticked rows go to SelectedFamiliesExtension, the static Ok flag is set and every
 * element's tick is written to a JSON file. The flag reports how the window closed, so callers
 * should read it after the dialog ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using LanvoRo.WipeOut.Windows;
using Newtonsoft.Json;
using System;

namespace LanvoRo.WipeOut.Windows
{
    /// <summary>
    /// Interaction logic for ElementList.xaml
    /// </summary>
    public partial class ElementList : Window
    {
        /// <summary>
        /// Static, so all instances share it; each constructor resets it and only OK sets it to
        /// true.
        /// </summary>
        public static bool Ok;
        private readonly Document doc;
        private string _viewName;
        public List<VarExtension> AllFamiliesExtension { get; set; } = new List<VarExtension>();
        public List<VarExtension> SelectedFamiliesExtension { get; set; } = new List<VarExtension>();
        public ElementList(UIDocument uiDoc)
        {
            Ok = false;
            doc = uiDoc.Document;
            InitializeComponent();
            DataContext = this;
            Icon = AppConfig.Instance.IconWindow;
            // If the saved file is missing or cannot be parsed, the exception below is swallowed
            // and this box stays ticked.
            SelectAll.IsChecked = true;

            // Lists non-type model elements with parameters and phases that are not hidden in the
            // active view, sorted by category name.
            var elementsFlat = new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .Where(element => element.Category != null && element.Parameters.Size > 0 && element.HasPhases())
                .Where(element => element.Category.CategoryType == CategoryType.Model && element.Category.CanAddSubcategory)
                .Where(el => !el.IsHidden(doc.ActiveView))
                .OrderBy(el => el.Category.Name).ToList();

            foreach (var element in elementsFlat)
            {
                AllFamiliesExtension.Add(new VarExtension(element));
            }

            try
            {
                ReadJson();
                // Also runs when the saved project title differs, since ReadJson then returns
                // without error; both boxes end up unticked with nothing restored.
                SelectAll.IsChecked = SelectNone.IsChecked = false;
            }
            catch (Exception) { }
        }
        private void UnCheckedClick(object sender, RoutedEventArgs e)
        {
            var selectedFamilies = DataGridMla.SelectedItems.Cast<VarExtension>();
            // A tick goes to every row highlighted in the grid. ToList forces the lazy Select to
            // run so the assignments happen.
            selectedFamilies.Select(v => v.IsSelected = false).ToList();
        }
        private void CheckedClick(object sender, RoutedEventArgs e)
        {
            var selectedFamilies = DataGridMla.SelectedItems.Cast<VarExtension>();
            selectedFamilies.Select(v => v.IsSelected = true).ToList();
        }
        /// <summary>
        /// After a tick change, Select None is cleared whenever the list has rows, even if all are
        /// now unticked, and Select All is cleared if any row is unticked.
        /// </summary>
        private void Click_Click(object sender, RoutedEventArgs e)
        {
            if (AllFamiliesExtension.Any())
            {
                SelectNone.IsChecked = false;
            }

            if (AllFamiliesExtension.Any(v => !v.IsSelected))
            {
                SelectAll.IsChecked = false;
            }

            // Clears the grid highlight so the next highlight-and-tick starts from no rows.
            DataGridMla.UnselectAll();

        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Ok = false;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SelectedFamiliesExtension = AllFamiliesExtension.Where(ex => ex.IsSelected).ToList();
            // Ok is set before writing, so if the file cannot be written it stays true but the
            // window is not closed.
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
        private void WriteJson()
        {
            // The two lists run in parallel by index: three elements ticked true, false, true give
            // SelectedFamilies [true, false, true] and their UniqueIds in the same order.
            var wClass = new WipeOutClass
            {
                SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList(),
                UniqueIds = AllFamiliesExtension.Select(ex => ex.ElementDoc.UniqueId).ToList(),
                ProjectTitle = doc.Title
            };
            var json = JsonConvert.SerializeObject(wClass, Formatting.Indented);
            File.WriteAllText(AppConfig.Instance.Paths.ElementList, json);
        }
        private void ReadJson()
        {
            var jsonText = File.ReadAllText(AppConfig.Instance.Paths.ElementList);
            var wClass = JsonConvert.DeserializeObject<WipeOutClass>(jsonText);

            // Ticks saved for another project are ignored.
            if (doc.Title != wClass.ProjectTitle) return;

            // Matched by element: an element that was not saved keeps its current state.
            wClass.RestoreTo(AllFamiliesExtension, ex => ex.ElementDoc);
        }
    }
}
