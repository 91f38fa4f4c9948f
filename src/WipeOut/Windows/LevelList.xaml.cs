using Autodesk.Revit.UI;

namespace LanvoRo.WipeOut.Windows;
/// <summary>
/// Interaction logic for LevelList.xaml
/// </summary>
public partial class LevelList
{
    /// <summary>
    /// Lists the project's levels, by elevation in mm and ft, for ticking.
    /// </summary>
    public LevelList(UIDocument uiDoc)
    {
        InitializeComponent();
        Fill(uiDoc, level => new VarExtension(level), AppConfig.Instance.Paths.LevelList);
    }
}
