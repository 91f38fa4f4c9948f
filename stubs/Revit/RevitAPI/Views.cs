// Stand-in for Revit's API (Revit, a CAD host, can't be had): views as plain elements that keep
// which elements they hide or isolate and how they are displayed; nothing is drawn.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined, FloorPlan, ThreeD, ProjectBrowser, SystemBrowser }

    public enum DisplayStyle { Undefined, Wireframe, HLR, Shading }

    public class View : Element
    {
        private readonly HashSet<ElementId> _isolated = new HashSet<ElementId>();

        public ViewType ViewType { get; set; }
        public bool IsTemplate { get; set; }
        public string Title => $"{ViewType}: {Name}";
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.HLR;

        /// <summary>Elements hidden in this view (Element.IsHidden reads it).</summary>
        public ISet<ElementId> HiddenElementIds { get; } = new HashSet<ElementId>();

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds)
        {
            _isolated.Clear();
            _isolated.UnionWith(elementIds);
        }

        /// <summary>False for an element outside a temporary isolation or hidden in this view.</summary>
        internal bool Shows(Element element)
            => !element.IsHidden(this) && (_isolated.Count == 0 || _isolated.Contains(element.Id));
    }

    public class ViewPlan : View { }
    public class View3D : View { }
    public class ViewSection : View { }
    public class ViewSchedule : View { }
    public class ViewSheet : View { }
}
