using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using Newtonsoft.Json;
using System;

namespace LanvoRo.WipeOut.Windows;
/// <summary>
/// Base of the pickers that list every element of one class (images, levels, links, imports) as
/// VarExtension rows for ticking; the ticks are saved per project title like the element list.
/// A picker's XAML names its grid DataGridMla and its radio buttons SelectAll and SelectNone.
/// </summary>
public class VarList<T> : Window where T : Element
{
    /// <summary>
    /// Static and one per element class, so a caller reads a picker's result from its type.
    /// </summary>
    public static bool Ok;
    private Document doc;
    private string _jsonPath;
    private RadioButton _selectAll;
    private RadioButton _selectNone;
    private DataGrid _dataGrid;
    public List<VarExtension> AllFamiliesExtension { get; set; } = new List<VarExtension>();
    public List<VarExtension> SelectedFamiliesExtension { get; set; } = new List<VarExtension>();

    /// <summary>
    /// Fills the picker once its XAML is loaded: one row per element, made by newRow, and the
    /// ticks saved in jsonPath.
    /// </summary>
    protected void Fill(UIDocument uiDoc, Func<T, VarExtension> newRow, string jsonPath)
    {
        Ok = false;
        doc = uiDoc.Document;
        _jsonPath = jsonPath;
        _selectAll = (RadioButton)FindName("SelectAll");
        _selectNone = (RadioButton)FindName("SelectNone");
        _dataGrid = (DataGrid)FindName("DataGridMla");
        DataContext = this;
        Icon = AppConfig.Instance.IconWindow;
        _selectAll.IsChecked = true;

        // Elements are kept in collector order with no sorting.
        var elements = new FilteredElementCollector(doc)
            .OfClass(typeof(T)).Cast<T>().ToList();

        foreach (var element in elements)
        {
            AllFamiliesExtension.Add(newRow(element));
        }

        // A missing or unreadable settings file is ignored and everything stays ticked. When it
        // loads, neither radio button stays checked.
        try
        {
            ReadJson();
            _selectAll.IsChecked = _selectNone.IsChecked = false;
        }
        catch (Exception) { }
    }
    protected void UnCheckedClick(object sender, RoutedEventArgs e)
    {
        var selectedFamilies = _dataGrid.SelectedItems.Cast<VarExtension>();
        // A tick goes to every row highlighted in the grid; ToList forces the lazy Select to run.
        selectedFamilies.Select(v => v.IsSelected = false).ToList();
    }
    protected void CheckedClick(object sender, RoutedEventArgs e)
    {
        var selectedFamilies = _dataGrid.SelectedItems.Cast<VarExtension>();
        selectedFamilies.Select(v => v.IsSelected = true).ToList();
    }
    protected void Click_Click(object sender, RoutedEventArgs e)
    {
        if (AllFamiliesExtension.Any())
        {
            _selectNone.IsChecked = false;
        }

        if (AllFamiliesExtension.Any(v => !v.IsSelected))
        {
            _selectAll.IsChecked = false;
        }

        _dataGrid.UnselectAll();

    }
    protected void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        Ok = false;
        Close();
    }
    protected void btnOk_Click(object sender, RoutedEventArgs e)
    {
        // Captured before Close so a caller can read the ticked rows afterwards.
        SelectedFamiliesExtension = AllFamiliesExtension.Where(ex => ex.IsSelected).ToList();
        Ok = true;
        WriteJson();
        Close();
    }
    protected void SelectAll_Checked(object sender, RoutedEventArgs e)
    {
        foreach (var v in AllFamiliesExtension)
        {
            v.IsSelected = true;
        }
    }

    protected void SelectNone_Checked(object sender, RoutedEventArgs e)
    {
        foreach (var v in AllFamiliesExtension)
        {
            v.IsSelected = false;
        }
    }
    /// <summary>
    /// Writes one flag per row, with the row's element, so each flag goes back to its own element.
    /// </summary>
    private void WriteJson()
    {
        var wClass = new WipeOutClass
        {
            SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList(),
            UniqueIds = AllFamiliesExtension.Select(ex => ElementOf(ex).UniqueId).ToList(),
            ProjectTitle = doc.Title
        };
        var json = JsonConvert.SerializeObject(wClass, Formatting.Indented);
        File.WriteAllText(_jsonPath, json);
    }
    private void ReadJson()
    {
        var jsonText = File.ReadAllText(_jsonPath);
        var wClass = JsonConvert.DeserializeObject<WipeOutClass>(jsonText);

        if (doc.Title != wClass.ProjectTitle) return;

        // Matched by element: an element that was not saved keeps its current state.
        wClass.RestoreTo(AllFamiliesExtension, ElementOf);
    }
    // The one element a row of this picker holds
    private static Element ElementOf(VarExtension row) =>
        (Element)row.Level ?? (Element)row.LinkInstance ?? (Element)row.ImportInstanceEl ?? row.ImageInstanceEl;
}
