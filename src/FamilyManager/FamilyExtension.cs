/*
 * Wraps a Revit family, or a bare grouping label, as a bindable row whose setters raise change
 * notices through the base class's OnPropertyChanged. The main constructor reads the family's
 * types, counts its placed instances across the document, and checks the active view and hidden
 * state. From these it picks the row's eye icon and text colour. Later checks overwrite earlier
 * ones, so their order decides the result. The other constructors set only a name (and, for a
 * type, its symbol and two button icons), leaving counts, colour and family unset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.ThisApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace LanvoRo.FamilyManager
{
    public class FamilyExtension : Others.ViewModelBase
    {
        
        /// <summary>
        /// Child rows, created empty; nothing in this class adds to it.
        /// </summary>
        public ObservableCollection<FamilyExtension> Families { get; set; } =
            new ObservableCollection<FamilyExtension>();

        public Autodesk.Revit.DB.Family Family {
            get => _family;
            set
            {
                _family = value;
                OnPropertyChanged(nameof(Family));
            }
        }

        /// <summary>
        /// Unlike most properties here, Name raises no change notice, so a change after
        /// construction won't refresh a binding.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                OnPropertyChanged(nameof(Count));
            }
        }

        public int TypeCount
        {
            get => _typeCount;
            set
            {
                _typeCount = value;
                OnPropertyChanged(nameof(TypeCount));
            }
        }

        public Category FamilyCategory{ get;set; }
        public string CategoryName { get; set; }
        public string ImageInfo { get; set; }

        public string Image
        {
            get => _image;
            set
            {
                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }
        public string ImageType { get; set; }
        public string ImageDup { get; set; }

        public string ImageDel { get; set; }

        public SolidColorBrush ColorFg
        {
            get => _colorFg;
            set
            {
                _colorFg = value;
                OnPropertyChanged(nameof(ColorFg));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// The main constructor sets this to every FamilyInstance in the document, not only those
        /// of this family; the count and hidden checks filter it themselves.
        /// </summary>
        public List<FamilyInstance> FamilyInstances { get; set; }
        public FamilySymbol FamilySymbol { get; set; }
        #region Fields
        /// <summary>
        /// Black stays the colour for rows built by the label and type constructors; the family
        /// constructor always replaces it.
        /// </summary>
        SolidColorBrush _colorFg = new SolidColorBrush(Colors.Black);
        private bool _isSelected;
        private bool _isVisible = true;
        private bool _isExpanded = true;
        private int _count;
        private Autodesk.Revit.DB.Family _family;
        private string _image;

        private int _typeCount;

        #endregion
        public FamilyExtension(Document doc, View activeView, Autodesk.Revit.DB.Family family)
        {
            this.Family = family;
            this.Name = family.Name;
            FamilyCategory = family.FamilyCategory;
            CategoryName = FamilyCategory.Name;
            IsSelected = false;
            ISet<ElementId> allFamilyTypeIds = family.GetFamilySymbolIds();
            TypeCount = allFamilyTypeIds.Count;

            // FamilySymbol is the first id in the set's enumeration order; a family with no types
            // leaves it null.
            if (TypeCount != 0)
            {
                FamilySymbol = doc.GetElement(allFamilyTypeIds.First()) as FamilySymbol;
            }



            FamilyInstances = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();

            ColorFg = new SolidColorBrush(Colors.Fuchsia);

            List<ElementId> ftIds = allFamilyTypeIds.ToList();
            // Instances are matched to this family by type id: e.g. type ids {10, 11} and placed
            // instances of types 10, 10, 11, 12 give Count 3.
            List<ElementId> allFamInsIds = FamilyInstances.Select(ins => ins.GetTypeId()).Where(id => ftIds.Contains(id)).ToList();

            Count = allFamInsIds.Count;
            Image = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "icons8-closed-eye-50.png");
            ImageInfo = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "icons8-information-48.png");
            ImageType = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "type-24.png");
            ImageDup = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "clone-figure-32.png");
            ImageDel = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "remove-32.png");


            // Image precedence, last match wins: icons8-closed-eye-50.png by default,
            // icons8-sharingan-500.png when placed, closed eye again when the family is not
            // editable or none of its instances is in the active view, and sasuke.png when any of
            // its instances is hidden in activeView.
            if (Count != 0)
            {
                Image = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "icons8-sharingan-500.png");
                ColorFg = new SolidColorBrush(Colors.Blue);
            }

            if (!family.IsEditable)
            {
                Image = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "icons8-closed-eye-50.png");
            }

            // Colour checks run after the placed check, so an annotation family with placed
            // instances ends OrangeRed, and a category named exactly "Profiles" ends DarkGreen; an
            // unplaced model family stays Fuchsia.
            if (FamilyCategory.CategoryType == CategoryType.Annotation)
            {
                ColorFg = new SolidColorBrush(Colors.OrangeRed);
            }

            if (FamilyCategory.Name == "Profiles")
            {
                ColorFg = new SolidColorBrush(Colors.DarkGreen);
            }

            // This collector uses doc.ActiveView, while the hidden check below uses the activeView
            // argument.
            List<FamilyInstance> allFamInsInActiveView =
                new FilteredElementCollector(doc, doc.ActiveView.Id)
                    .OfClass(typeof(FamilyInstance))
                    .Cast<FamilyInstance>().ToList();

            List<ElementId> allFamIns = allFamInsInActiveView.Select(ins => ins.GetTypeId()).Where(id => ftIds.Contains(id)).ToList();

            if (!allFamIns.Any())
            {
                Image = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "icons8-closed-eye-50.png");
            }


            // Here the family is matched by its symbol's FamilyName against Name rather than by
            // type id.
            List<FamilyInstance> instancesOfFamily = FamilyInstances
                .Where(ins => ins.Symbol.FamilyName == this.Name).ToList();
            if (instancesOfFamily.Any(ins => ins.IsHidden(activeView)))
            {
                Image = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "sasuke.png");
            }
        }
        /// <summary>
        /// Label row named after the category type's enum name; Family and FamilyCategory stay
        /// null.
        /// </summary>
        public FamilyExtension(CategoryType catType)
        {
            this.Name = catType.ToString();
            IsSelected = false;
        }
        /// <summary>
        /// Label row named after a category; no counts, images or family are set.
        /// </summary>
        public FamilyExtension(Category cat)
        {
            this.Name = cat.Name;
            IsSelected = false;
        }

        /// <summary>
        /// Row for one family type: only Name, FamilySymbol and the duplicate and delete icons are
        /// set, and doc is not read.
        /// </summary>
        public FamilyExtension(Document doc, FamilySymbol familySymbol)
        {
            this.Name = familySymbol.Name;
            FamilySymbol = familySymbol;
            ImageDel = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "remove-32.png");
            ImageDup = System.IO.Path.Combine(AppConfig.Instance.ImageFolder, "clone-figure-32.png");
        }


    }
}
