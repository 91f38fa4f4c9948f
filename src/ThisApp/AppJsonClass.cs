/*
 * Declares an empty public class with no members or logic.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using LanvoRo.WipeOut;
using LanvoRo.WipeOut.Windows;

namespace LanvoRo.ThisApp
{
    public class AppJsonClass
    {
    }
}
