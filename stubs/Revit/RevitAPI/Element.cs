// Stand-in for Revit's API (Revit, a CAD host, can't be had): elements, ids, categories and
// parameters, held in memory by a Document. Only the members that the add-in calls, plus the
// setters a host needs to build a document.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1L);

        public ElementId(long value) { Value = value; }

        public long Value { get; }

        public bool Equals(ElementId other) => other is not null && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public enum CategoryType { Invalid, Model, Annotation }

    public enum BuiltInCategory
    {
        OST_Rooms = -2000160,
        OST_RoomSeparationLines = -2000066,
        OST_GridChains = -2000221,
        OST_Doors = -2000023,
    }

    public class Category
    {
        public Category(string name, BuiltInCategory builtInCategory, CategoryType categoryType, bool canAddSubcategory = true)
        {
            Name = name;
            BuiltInCategory = builtInCategory;
            CategoryType = categoryType;
            CanAddSubcategory = canAddSubcategory;
        }

        public string Name { get; }
        public BuiltInCategory BuiltInCategory { get; }
        public CategoryType CategoryType { get; }
        public bool CanAddSubcategory { get; }
    }

    public enum BuiltInParameter { IMPORT_SYMBOL_NAME = -1002303, ALL_MODEL_MARK = -1001203 }

    public class Parameter
    {
        private readonly string _value;
        public Parameter(string value) { _value = value; }
        public string AsString() => _value;
    }

    public class ParameterSet : IEnumerable<Parameter>
    {
        private readonly ICollection<Parameter> _items;
        internal ParameterSet(ICollection<Parameter> items) { _items = items; }
        public int Size => _items.Count;
        public IEnumerator<Parameter> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The elements a command was handed; the add-in never reads it.</summary>
    public class ElementSet { }

    public class Element
    {
        private readonly Dictionary<BuiltInParameter, Parameter> _parameters = new Dictionary<BuiltInParameter, Parameter>();
        private ElementId _typeId = ElementId.InvalidElementId;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; } = Guid.NewGuid().ToString();
        public Document Document { get; internal set; }
        public virtual string Name { get; set; } = string.Empty;
        public virtual Category Category { get; set; }

        /// <summary>The level that hosts the element; deleting the level deletes the element.</summary>
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Whether the element carries phase parameters, as model elements do.</summary>
        public bool Phased { get; set; }

        public ParameterSet Parameters => new ParameterSet(_parameters.Values);

        public Parameter get_Parameter(BuiltInParameter parameterId)
            => _parameters.TryGetValue(parameterId, out var parameter) ? parameter : null;

        public void SetParameter(BuiltInParameter parameterId, string value)
            => _parameters[parameterId] = new Parameter(value);

        public bool HasPhases() => Phased;

        public virtual ElementId GetTypeId() => _typeId;
        public void SetTypeId(ElementId typeId) => _typeId = typeId ?? ElementId.InvalidElementId;

        public bool IsHidden(View view) => view != null && view.HiddenElementIds.Contains(Id);

        /// <summary>Elements that go with this one when it is deleted.</summary>
        internal virtual bool DependsOn(ElementId id) => LevelId == id || GetTypeId() == id;
    }

    public class ElementType : Element
    {
        /// <summary>Copies this type under a new name into its document.</summary>
        public virtual ElementType Duplicate(string name)
        {
            var copy = (ElementType)MemberwiseClone();
            copy.Id = ElementId.InvalidElementId;
            copy.Name = name;
            Document.AddElement(copy);
            return copy;
        }
    }

    /// <summary>Revit's id for a spec or group; the add-in only declares fields of it.</summary>
    public class ForgeTypeId
    {
        private ForgeTypeId() { }
    }
}
