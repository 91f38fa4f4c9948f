/*
 * Lists the rooms, room separation lines and grids of the open Revit document as tickable rows,
 * and hands back the ticked rows through SelectedFamiliesExtension with the static Ok flag set.
 * The constructor builds the rows, then ReadJson tries to restore the ticks last saved for a
 * project of the same title. OK saves every row's tick to the RoomList path and closes; Cancel
 * closes without writing, so the saved ticks stay unchanged.
 */
using System.IO;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.WipeOut.Windows;

// ReSharper disable once RedundantExtendsListEntry
public partial class RoomList : Window
{
    public RoomList(UIDocument uiDoc)
    {
        // Ok is static and shared, so it is reset for each new window; only btnOk_Click turns it
        // true.
        Ok = false;
        doc = uiDoc.Document;
        InitializeComponent();
        DataContext = this;
        Icon = AppConfig.Instance.IconWindow;
        SelectAll.IsChecked = true;

        var elements = new List<List<Element>>();
        elements.Add(new FilteredElementCollector(doc).OfCategory(
            BuiltInCategory.OST_Rooms).ToList());
        elements.Add(new FilteredElementCollector(doc).OfCategory(
            BuiltInCategory.OST_RoomSeparationLines).ToList());
        elements.Add(new FilteredElementCollector(doc).OfClass(typeof(Grid)).ToList());
        // Row order is rooms, then separation lines, then grids.
        var allElements = elements.SelectMany(ids => ids).ToList();
        foreach (var e in allElements)
        {
            AllFamiliesExtension.Add(new VarExtension(e));
        }

        // A missing file, unreadable JSON or a null deserialised result throws and is swallowed,
        // leaving SelectAll ticked; once reading succeeds both boxes are cleared, even when the
        // title differs and nothing was restored.
        try
        {
            ReadJson();
            SelectAll.IsChecked = SelectNone.IsChecked = false;
        }
        catch (Exception)
        {
        }
    }

    public static bool Ok;
    public List<VarExtension> AllFamiliesExtension { get; set; } = new ();
    public List<VarExtension> SelectedFamiliesExtension { get; set; } = new ();
    private readonly Document doc;
    private string _viewName;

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

    private void Click_Click(object sender, RoutedEventArgs e)
    {
        // SelectNone is cleared whenever any row exists, and SelectAll when at least one row is
        // unticked, so neither box shows a state the rows no longer have.
        if (AllFamiliesExtension.Any()) SelectNone.IsChecked = false;
        if (AllFamiliesExtension.Any(v => !v.IsSelected)) SelectAll.IsChecked = false;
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
        Ok = true;
        WriteJson();
        Close();
    }

    private void SelectAll_Checked(object sender, RoutedEventArgs e)
    {
        foreach (var v in AllFamiliesExtension) v.IsSelected = true;
    }

    private void SelectNone_Checked(object sender, RoutedEventArgs e)
    {
        foreach (var v in AllFamiliesExtension) v.IsSelected = false;
    }

    private void WriteJson()
    {
        var wipeOutClass = new WipeOutClass();
        // Saves one flag per row, with the row's element.
        wipeOutClass.SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList();
        // Both lists come from the same rows in the same order, so index i in each belongs to one
        // row: rows A ticked and B not give flags [true, false] and ids A then B.
        wipeOutClass.UniqueIds = AllFamiliesExtension.Select(ex => ex.ElementDoc.UniqueId).ToList();
        wipeOutClass.ProjectTitle = doc.Title;
        var json = JsonConvert.SerializeObject(wipeOutClass, Newtonsoft.Json.Formatting.Indented);

        File.WriteAllText(AppConfig.Instance.Paths.RoomList, json);
    }

    private void ReadJson()
    {
        var json = File.ReadAllText(AppConfig.Instance.Paths.RoomList);
        var wipeOutClass = JsonConvert.DeserializeObject<WipeOutClass>(json);
        // Ticks saved under another project title are ignored.
        if (doc.Title == wipeOutClass.ProjectTitle)
        {
            // Flags go back to their own elements; rows not saved keep their state.
            wipeOutClass.RestoreTo(AllFamiliesExtension, ex => ex.ElementDoc);
        }
    }
}
