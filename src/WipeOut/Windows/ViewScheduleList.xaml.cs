/*
 * Lists the open document's schedule views as tickable rows and returns the ticked ones through
 * SelectedFamiliesExtension, with the static Ok flag telling the caller that OK was pressed. Saved
 * ticks for a project with the same title are restored from the ViewScheduleList path when the
 * window opens, and are written back only on OK.
 */
using System.IO;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.WipeOut.Windows;

// ReSharper disable once RedundantExtendsListEntry
public partial class ViewScheduleList : Window
{
    public ViewScheduleList(UIDocument uiDoc)
    {
        // Static, so it is reset per window and only btnOk_Click sets it true.
        Ok = false;
        doc = uiDoc.Document;
        InitializeComponent();
        DataContext = this;
        Icon = AppConfig.Instance.IconWindow;
        SelectAll.IsChecked = true;

        // The collector's order sets row positions.
        var schedules = new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).WhereElementIsNotElementType()
            .Cast<ViewSchedule>().ToList();
        foreach (var e in schedules)
        {
            AllFamiliesExtension.Add(new VarExtension(e));
        }

        // Any read or parse failure, including a null deserialised result, is swallowed and leaves
        // SelectAll ticked; a successful read clears both boxes whether or not the title matched.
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
        // ToList makes the lazy Select run, since the assignment inside the lambda is what unticks
        // each highlighted row.
        selectedFamilies.Select(v => v.IsSelected = false).ToList();
    }

    private void CheckedClick(object sender, RoutedEventArgs e)
    {
        var selectedFamilies = DataGridMla.SelectedItems.Cast<VarExtension>();
        selectedFamilies.Select(v => v.IsSelected = true).ToList();
    }

    private void Click_Click(object sender, RoutedEventArgs e)
    {
        // These checks keep the two boxes from showing a state the rows have left, and UnselectAll
        // drops the highlight so the next click starts fresh.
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
        // Only ticked rows are handed back, while WriteJson still saves the flags of every row.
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
        // One flag per row, stored with the row's view.
        wipeOutClass.SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList();
        // Built from the same rows in the same order as the flags, so position i in both lists
        // refers to one schedule.
        wipeOutClass.UniqueIds = AllFamiliesExtension.Select(ex => ex.View.UniqueId).ToList();
        wipeOutClass.ProjectTitle = doc.Title;
        var json = JsonConvert.SerializeObject(wipeOutClass, Newtonsoft.Json.Formatting.Indented);

        File.WriteAllText(AppConfig.Instance.Paths.ViewScheduleList, json);
    }

    private void ReadJson()
    {
        var json = File.ReadAllText(AppConfig.Instance.Paths.ViewScheduleList);
        var wipeOutClass = JsonConvert.DeserializeObject<WipeOutClass>(json);
        // A title mismatch leaves every row as it was built.
        if (doc.Title == wipeOutClass.ProjectTitle)
        {
            // Flags go back to their own views; rows not saved keep their state.
            wipeOutClass.RestoreTo(AllFamiliesExtension, ex => ex.View);
        }
    }
}
