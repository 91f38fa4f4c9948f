// Stand-in for Revit's API (Revit, a CAD host, can't be had): a collector that filters a
// document's in-memory elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    /// <summary>Passes elements of any of the given classes (or of none of them, when inverted).</summary>
    public class ElementMulticlassFilter : ElementFilter
    {
        private readonly List<Type> _types;
        private readonly bool _inverted;

        public ElementMulticlassFilter(IList<Type> typeList, bool inverted = false)
        {
            _types = typeList.ToList();
            _inverted = inverted;
        }

        internal override bool Passes(Element element) => _types.Any(t => t.IsInstanceOfType(element)) != _inverted;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            _elements = document.Elements;
        }

        /// <summary>Collects the elements that the view shows: no types, no views, nothing hidden.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            var view = document.GetElement(viewId) as View
                       ?? throw new ArgumentException("viewId is not a view of the document.", nameof(viewId));
            _elements = document.Elements.Where(e => !(e is ElementType) && !(e is View) && view.Shows(e));
        }

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            _elements = _elements.Where(predicate);
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(e => e.Category?.BuiltInCategory == category);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.Passes);

        public ICollection<ElementId> ToElementIds() => _elements.Select(e => e.Id).ToList();

        /// <summary>
        /// Unlike Revit, which throws when a collector with no filter applied is iterated, this
        /// stub hands back every element it holds.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => _elements.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
