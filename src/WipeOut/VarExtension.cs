/*
 * Wraps one Revit object as a checkable list entry with a display name. Each constructor takes a
 * different kind of object (element, view, level, link, import or image), stores it in the
 * matching property, builds Name from it and starts the entry selected. Only the property matching
 * the constructor used is set; the others stay null, so callers must read the one that fits the
 * list they built.
 */
using System;
using System.Windows;
using Autodesk.Revit.DB;
using LanvoRo.CustomMn;
using LanvoRo.Others;

namespace LanvoRo.WipeOut
{
    public class VarExtension : ViewModelBase
    {
        /// <summary>
        /// Backing field for IsSelected, so that the setter can raise a change notification.
        /// </summary>
        private bool _isSelected;

        public VarExtension(Element element)
        {
            ElementDoc = element;
            // The name joins the element's category name and its own name with a colon.
            Name = $"{element.Category.Name}: {element.Name}";
            IsSelected = true;
        }

        public VarExtension(View v)
        {
            Name = $"{v.ViewType}: {v.Name}";
            View = v;
            IsSelected = true;
        }

        public VarExtension(Level level)
        {
            // Both figures come from the level's own elevation, each rounded: 3500 mm reads
            // "Elevation: 3500mm (11ft)".
            var ft = Math.Round(level.Elevation);
            Name = $"Elevation: {Math.Round(level.Elevation.FeetToMm())}mm ({ft}ft)";
            Level = level;
            IsSelected = true;
        }

        public VarExtension(RevitLinkInstance linkInstance)
        {
            Name = linkInstance.Name;
            LinkInstance = linkInstance;
            IsSelected = true;
        }

        public VarExtension(ImportInstance importInstance)
        {
            // The display name is the string value of the import's IMPORT_SYMBOL_NAME parameter,
            // not its Name property.
            Name = importInstance.get_Parameter(BuiltInParameter.IMPORT_SYMBOL_NAME).AsString();
            ImportInstanceEl = importInstance;
            IsSelected = true;
        }

        public VarExtension(ImageInstance imageInstance)
        {
            Name = imageInstance.Name;
            ImageInstanceEl = imageInstance;
            IsSelected = true;
        }

        public string Name { get; set; }
        public Element ElementDoc { get; set; }

        /// <summary>
        /// Each assignment calls OnPropertyChanged, so bound controls such as checkboxes refresh
        /// even when the value is set from code.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public View View { get; set; }
        public Level Level { get; set; }
        public RevitLinkInstance LinkInstance { get; set; }
        public ImportInstance ImportInstanceEl { get; set; }
        public ImageInstance ImageInstanceEl { get; set; }
    }
}
