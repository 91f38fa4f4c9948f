/*
 * Finds a named 3D view or a floor plan for a level in a Revit document, or creates it when none
 * exists. Each public method first searches the document and returns a match untouched. Otherwise
 * it creates the view in its own transaction, names it and fixes its template and detail settings.
 * Because each method starts its own transaction, callers must not hold one open.
 */
using System.Linq;
using Autodesk.Revit.DB;
using static LanvoRo.CustomMn.MNUnitUtils;

namespace LanvoRo.WipeOut.Windows;
public class CreateView
{
    public View3D Create3DView(Document doc, string viewName)
    {
        // Takes the first 3D view family type found; the id is null when the document has none.
        var ft3D = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType))
            .Cast<ViewFamilyType>().FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional)?.Id;

        // Matching is by exact name only, so a found view keeps its own settings and none below
        // are reapplied.
        var v3D = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(v => v.Name == viewName);

        if (v3D != null) return v3D;
        var t = new Transaction(doc);
        t.Start("3D View");
        v3D = View3D.CreateIsometric(doc, ft3D);
        v3D.Name = viewName;
        // Detaching any view template lets the settings that follow apply to this view.
        v3D.ViewTemplateId = ElementId.InvalidElementId;
        v3D.Discipline = ViewDiscipline.Architectural;
        v3D.DisplayStyle = DisplayStyle.ShadingWithEdges;
        v3D.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
        v3D.DetailLevel = ViewDetailLevel.Fine;
        t.Commit();

        return v3D;

    }
    /// <summary>
    /// The plan view takes the level's name, so a second call for the same level returns the floor
    /// plan made before, not a ceiling plan of the same name.
    /// </summary>
    public ViewPlan CreateViewPlan(Document doc, Level level)
    {
        // Takes the first floor plan family type found, or null when there is none.
        var planFamilyTypeId = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType))
            .Cast<ViewFamilyType>().FirstOrDefault(v => v.ViewFamily == ViewFamily.FloorPlan)?.Id;

        var viewPlan = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>()
            .FirstOrDefault(v => v.Name == level.Name && v.ViewType == ViewType.FloorPlan);

        if (viewPlan != null) return viewPlan;

        var t = new Transaction(doc);
        t.Start("Plan View");
        viewPlan = ViewPlan.Create(doc, planFamilyTypeId, level.Id);
        viewPlan.Name = level.Name;
        viewPlan.ViewTemplateId = ElementId.InvalidElementId;
        viewPlan.DetailLevel = ViewDetailLevel.Fine;
        t.Commit();

        return viewPlan;

    }

    /// <summary>
    /// Ties the cut, view depth and bottom clip planes to PlanViewRange.Unlimited and gives the top
    /// clip an offset of MmToFeet(10000), then hands the range back to the caller.
    /// </summary>
    private PlanViewRange ViewRange(Document doc, ViewPlan viewPlan)
    {
        var viewRange = viewPlan.GetViewRange();
        var id = PlanViewRange.Unlimited;
        viewRange.SetLevelId(PlanViewPlane.CutPlane, id);
        viewRange.SetLevelId(PlanViewPlane.ViewDepthPlane, id);
        viewRange.SetLevelId(PlanViewPlane.BottomClipPlane, id);
        viewRange.SetOffset(PlanViewPlane.TopClipPlane, MmToFeet(10000));
        return viewRange;
    }


}
