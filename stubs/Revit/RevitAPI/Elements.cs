// Stand-in for Revit's API (Revit, a CAD host, can't be had): the element kinds the add-in lists,
// renames, duplicates and deletes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        public Category FamilyCategory { get => Category; set => Category = value; }
        public bool IsEditable { get; set; } = true;
        public bool IsInPlace { get; set; }

        /// <summary>The .rfa file the family came from; empty when it has none.</summary>
        internal string SourcePath { get; set; } = string.Empty;

        public ISet<ElementId> GetFamilySymbolIds()
            => new HashSet<ElementId>(Document?.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id)
                                      ?? Enumerable.Empty<ElementId>());
    }

    public class FamilySymbol : ElementType
    {
        private Family _family;

        public Family Family
        {
            get => _family;
            set { _family = value; Category = value?.FamilyCategory; }
        }

        public string FamilyName => Family?.Name;
        public bool IsActive { get; private set; }
        public void Activate() => IsActive = true;

        internal override bool DependsOn(ElementId id) => base.DependsOn(id) || Family?.Id == id;
    }

    public class FamilyInstance : Element
    {
        private FamilySymbol _symbol;

        public FamilySymbol Symbol
        {
            get => _symbol;
            set { _symbol = value; Category = value?.Category; }
        }

        /// <summary>The instance this one is nested in; null for a placed instance.</summary>
        public Element SuperComponent { get; set; }

        public override string Name { get => Symbol?.Name ?? base.Name; set => base.Name = value; }
        public override ElementId GetTypeId() => Symbol?.Id ?? ElementId.InvalidElementId;
    }

    public class Level : Element
    {
        /// <summary>Elevation in feet, Revit's internal unit.</summary>
        public double Elevation { get; set; }
    }

    public class ReferencePlane : Element { }
    public class Grid : Element { }
    public class RevitLinkType : ElementType { }
    public class RevitLinkInstance : Element { }
    public class ImportInstance : Element { }
    public class ImageInstance : Element { }
}
