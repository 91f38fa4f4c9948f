using System.IO;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.WipeOut.Windows;

// ReSharper disable once RedundantExtendsListEntry
public partial class ViewList : Window
{
    /// <summary>
    /// Lists the views other than section, schedule, 3D and sheet views, which have pickers of
    /// their own, sorted by view type and then by name, and restores the ticks saved for this
    /// project.
    /// </summary>
    public ViewList(UIDocument uiDoc)
    {
        Ok = false;
        doc = uiDoc.Document;
        InitializeComponent();
        DataContext = this;
        Icon = AppConfig.Instance.IconWindow;
        // Set while the list is still empty, so no row is touched yet.
        SelectAll.IsChecked = true;

        var declaredViewTypes = new List<Type> { typeof(ViewSection), typeof(ViewSchedule), typeof(View3D), typeof(ViewSheet) };
        // The true argument makes the filter exclude these four classes, not select them.
        var filter = new ElementMulticlassFilter(declaredViewTypes, true);
        // Browser views, views without a name and views without a type are left out. The sort
        // order fixes row positions.
        var views = new FilteredElementCollector(doc)
            .OfClass(typeof(View))
            .WhereElementIsNotElementType()
            .WherePasses(filter)
            .Cast<View>()
            .Where(v => v.ViewType != ViewType.ProjectBrowser && v.ViewType!=ViewType.SystemBrowser && v.Name!=null && v.GetTypeId()!=ElementId.InvalidElementId)
            .OrderBy(v => v.ViewType)
            .ThenBy(v => v.Name)
            .ToList()
            ;
        foreach (var e in views)
        {
            AllFamiliesExtension.Add(new VarExtension(e));
        }
        
        // A missing or malformed file throws, and the dialog keeps Select all checked.
        try
        {
            ReadJson();
            // Reached only after a successful read, and then even when the project title differs.
            SelectAll.IsChecked = SelectNone.IsChecked = false;
        }
        catch (Exception)
        {
        }
    }

    public static bool Ok;
    public List<VarExtension> AllFamiliesExtension { get; set; } = new();
    public List<VarExtension> SelectedFamiliesExtension { get; set; } = new();
    private readonly Document doc;
    private string _viewName;

    private void UnCheckedClick(object sender, RoutedEventArgs e)
    {
        var selectedFamilies = DataGridMla.SelectedItems.Cast<VarExtension>();
        // ToList forces the lazy Select to run.
        selectedFamilies.Select(v => v.IsSelected = false).ToList();
    }

    private void CheckedClick(object sender, RoutedEventArgs e)
    {
        var selectedFamilies = DataGridMla.SelectedItems.Cast<VarExtension>();
        selectedFamilies.Select(v => v.IsSelected = true).ToList();
    }

    private void Click_Click(object sender, RoutedEventArgs e)
    {
        if (AllFamiliesExtension.Any()) SelectNone.IsChecked = false;
        if (AllFamiliesExtension.Any(v => !v.IsSelected)) SelectAll.IsChecked = false;
        // Clears the grid's row highlight after a box is clicked.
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
        // Ok is static, so every instance of this dialog shares it.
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

    public void WriteJson()
    {
        var wipeOutClass = new WipeOutClass();
        // One flag per row, stored with the row's view.
        wipeOutClass.SelectedFamilies = AllFamiliesExtension.Select(ex => ex.IsSelected).ToList();
        wipeOutClass.UniqueIds = AllFamiliesExtension.Select(ex => ex.View.UniqueId).ToList();
        wipeOutClass.ProjectTitle = doc.Title;
        var json = JsonConvert.SerializeObject(wipeOutClass, Newtonsoft.Json.Formatting.Indented);

        File.WriteAllText(AppConfig.Instance.Paths.ViewList, json);
    }

    public void ReadJson()
    {
        var json = File.ReadAllText(AppConfig.Instance.Paths.ViewList);
        var wipeOutClass = JsonConvert.DeserializeObject<WipeOutClass>(json);
        // Reuses flags only when the document title matches the stored one.
        if (doc.Title == wipeOutClass.ProjectTitle)
        {
            // Flags go back to their own views; rows not saved keep their state.
            wipeOutClass.RestoreTo(AllFamiliesExtension, ex => ex.View);
        }
    }
}
