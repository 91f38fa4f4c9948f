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
/// Interaction logic for ImageList.xaml
/// </summary>
public partial class ImageList : Window
{
    public static bool Ok;
    private readonly Document doc;
    public List<VarExtension> AllFamiliesExtension { get; set; } = new List<VarExtension>();
    public List<VarExtension> SelectedFamiliesExtension { get; set; } = new List<VarExtension>();
    /// <summary>
    /// Lists the images placed in the project for ticking; the ticks are saved per project title
    /// like the element list.
    /// </summary>
    public ImageList(UIDocument uiDoc)
    {
        doc = uiDoc.Document;
        InitializeComponent();
        DataContext = this;
        Icon = AppConfig.Instance.IconWindow;
        SelectAll.IsChecked = true;

        // Images are kept in collector order with no sorting, and the saved ticks are matched to
        // that order.
        var images = new FilteredElementCollector(doc)
            .OfClass(typeof(ImageInstance)).Cast<ImageInstance>().ToList();

        foreach (var image in images)
        {
            var var = new VarExtension(image);
            AllFamiliesExtension.Add(var);
        }

        // A missing or unreadable settings file is ignored and everything stays ticked. When it
        // loads, neither radio button stays checked.
        try
        {
            ReadJson();
            SelectAll.IsChecked = SelectNone.IsChecked = false;
        }
        catch (Exception) { }
    }
    private void UnCheckedClick(object sender, RoutedEventArgs e)
    {
        var selectedFamilies = SelectedFamiliesExtension;
        // ToList forces the lazy Select to run; the list is empty until OK is pressed.
        selectedFamilies.Select(v => v.IsSelected = false).ToList();
    }
    private void CheckedClick(object sender, RoutedEventArgs e)
    {
        var selectedFamilies = SelectedFamiliesExtension;
        selectedFamilies.Select(v => v.IsSelected = true).ToList();
    }
    private void Click_Click(object sender, RoutedEventArgs e)
    {
        var selectedFamilies = SelectedFamiliesExtension;
        if (selectedFamilies.Any())
        {
            SelectNone.IsChecked = false;
        }

        if (selectedFamilies.Any(v => !v.IsSelected))
        {
            SelectAll.IsChecked = false;
        }

        DataGridMla.UnselectAll();

    }
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        Ok = false;
        Close();
    }
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        // Captured before Close so a caller can read the ticked images afterwards.
        SelectedFamiliesExtension = AllFamiliesExtension.Where(ex => ex.IsSelected).ToList();
        Ok = true;
        WriteJson();
        Close();
    }
    private void SelectAll_Checked(object sender, RoutedEventArgs e)
    {
        foreach (var variante in AllFamiliesExtension)
        {
            variante.IsSelected = true;
        }
    }

    private void SelectNone_Checked(object sender, RoutedEventArgs e)
    {
        foreach (var variante in AllFamiliesExtension)
        {
            variante.IsSelected = false;
        }
    }
    /// <summary>
    /// Writes one flag per image in list order, so the file only fits while the set and order of
    /// images stay the same.
    /// </summary>
    private void WriteJson()
    {
        var wClass = new WipeOutClass
        {
            SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList(),
            ProjectTitle = doc.Title
        };
        var file = JsonConvert.SerializeObject(wClass, Formatting.Indented);
        File.WriteAllText(AppConfig.Instance.Paths.ImageList, file);
    }
    private void ReadJson()
    {
        var jsonText = File.ReadAllText(AppConfig.Instance.Paths.ImageList);
        var wClass = new WipeOutClass();
        wClass = JsonConvert.DeserializeObject<WipeOutClass>(jsonText);

        if (doc.Title != wClass.ProjectTitle) return;

        var checkboxes = wClass.SelectedFamilies;
        // Matched by position; Zip stops at the shorter list, so extra images keep their current
        // state.
        AllFamiliesExtension.Zip(checkboxes, (a, b) => a.IsSelected = b).ToList();
    }
}
