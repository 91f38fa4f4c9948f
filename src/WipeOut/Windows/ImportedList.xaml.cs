using Autodesk.Revit.UI;

namespace LanvoRo.WipeOut.Windows;
/// <summary>
/// Interaction logic for ImportedList.xaml
/// </summary>
public partial class ImportedList
{
    /// <summary>
    /// Lists the imported and linked CAD instances in the project for ticking.
    /// </summary>
    public ImportedList(UIDocument uiDoc)
    {
        InitializeComponent();
        Fill(uiDoc, import => new VarExtension(import), AppConfig.Instance.Paths.ImportedList);
    }
}
