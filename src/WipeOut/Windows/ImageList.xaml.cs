/*
 * Builds the image list window, filling it through Fill with one VarExtension per image.
 */
using Autodesk.Revit.UI;

namespace LanvoRo.WipeOut.Windows;
/// <summary>
/// Interaction logic for ImageList.xaml
/// </summary>
public partial class ImageList
{
    public ImageList(UIDocument uiDoc)
    {
        InitializeComponent();
        Fill(uiDoc, image => new VarExtension(image), AppConfig.Instance.Paths.ImageList);
    }
}
