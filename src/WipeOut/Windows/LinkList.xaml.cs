using Autodesk.Revit.UI;

namespace LanvoRo.WipeOut.Windows;
/// <summary>
/// Interaction logic for LinkList.xaml
/// </summary>
public partial class LinkList
{
    /// <summary>
    /// Lists the Revit link instances placed in the project for ticking.
    /// </summary>
    public LinkList(UIDocument uiDoc)
    {
        InitializeComponent();
        Fill(uiDoc, link => new VarExtension(link), AppConfig.Instance.Paths.LinkList);
    }
}
