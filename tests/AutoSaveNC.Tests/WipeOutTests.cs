/*
 * Drives RevitWipeOutVm against an in-memory document holding one level at 3500 mm. Deleting that
 * level's id must return 1 and remove it. Deleting an id the document is not expected to hold must
 * return 0, leave the document unmodified and leave no open transaction. A VarExtension row shows
 * the elevation in both units.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.WipeOut;
using Xunit;

namespace AutoSaveNC.Tests;

public class WipeOutTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every fact gets its own document and level.
    /// </summary>
    private readonly Document _doc = new Document { Title = "Project" };
    private readonly Level _level;
    private readonly RevitWipeOutVm _vm;

    public WipeOutTests()
    {
        // Elevation is stored in feet: 3500 / 304.8 ≈ 11.48.
        _level = _doc.AddElement(new Level { Elevation = 3500 / 304.8 });
        _vm = new RevitWipeOutVm(new UIApplication(new Application { ActiveDocument = _doc }));
    }

    [Fact]
    public void DeleteElementId_DeletesTheElementAndCountsIt()
    {
        Assert.Equal(1, _vm.DeleteElementId(_level.Id, "Delete Levels"));
        Assert.Null(_doc.GetElement(_level.Id));
        Assert.True(_doc.IsModified);
    }

    [Fact]
    public void DeleteElementId_RefusedByRevit_CountsNothingAndLeavesTheDocument()
    {
        Assert.Equal(0, _vm.DeleteElementId(new ElementId(42), "Delete Levels"));
        Assert.Same(_level, _doc.GetElement(_level.Id));
        Assert.False(_doc.IsModified);
        // The transaction is closed, so the next delete can start its own.
        Assert.False(_doc.IsModifiable);
    }

    [Fact]
    public void LevelRow_ShowsElevationInMillimetresAndFeet()
    {
        // 11.48 ft is shown as 11ft, and the millimetres come back as exactly 3500.
        Assert.Equal("Elevation: 3500mm (11ft)", new VarExtension(_level).Name);
    }
}
