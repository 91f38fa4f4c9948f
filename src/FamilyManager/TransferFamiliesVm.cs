using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.Others;

namespace LanvoRo.FamilyManager
{
    /// <summary>
    /// The family manager's data: the project's families as a tree (category type, category,
    /// family) and the working list of families that the window acts on.
    /// </summary>
    public class TransferFamiliesVm : ViewModelBase
    {
        /// <summary>
        /// The family whose types FamilyTypeWd last changed; null while nothing was changed.
        /// </summary>
        public static Family FamilyTransfer { get; set; }

        public UIDocument UiDoc { get; }
        public Document Doc { get; }

        /// <summary>The document whose family types FamilyTypeWd edits.</summary>
        public Document SelectedDocRvt { get; }

        public ObservableCollection<FamilyExtension> AllFamiliesExtension { get; } =
            new ObservableCollection<FamilyExtension>();

        public ObservableCollection<FamilyExtension> AllFamiliesTransfer
        {
            get => _allFamiliesTransfer;
            set
            {
                _allFamiliesTransfer = value;
                OnPropertyChanged(nameof(AllFamiliesTransfer));
            }
        }

        /// <summary>Nodes picked in the tree.</summary>
        public ObservableCollection<FamilyExtension> SelectedFamiliesTransfer { get; } =
            new ObservableCollection<FamilyExtension>();

        /// <summary>Rows picked in the working list.</summary>
        public ObservableCollection<FamilyExtension> SelectedFamiliesExtension { get; } =
            new ObservableCollection<FamilyExtension>();

        public double Percent
        {
            get => _percent;
            set
            {
                _percent = value;
                OnPropertyChanged(nameof(Percent));
            }
        }

        private ObservableCollection<FamilyExtension> _allFamiliesTransfer =
            new ObservableCollection<FamilyExtension>();
        private double _percent;

        public TransferFamiliesVm(UIApplication uiApp)
        {
            UiDoc = uiApp.ActiveUIDocument;
            Doc = UiDoc.Document;
            SelectedDocRvt = Doc;
            // A family left from an earlier window must not count as changed in this one.
            FamilyTransfer = null;
            GetFamiliesExtension();
        }

        /// <summary>Rebuilds the tree from the document's families.</summary>
        public void GetFamiliesExtension()
        {
            AllFamiliesExtension.Clear();
            var families = new FilteredElementCollector(Doc).OfClass(typeof(Family)).Cast<Family>()
                .OrderBy(f => f.Name).ToList();

            foreach (var byType in families.GroupBy(f => f.FamilyCategory.CategoryType).OrderBy(g => g.Key))
            {
                var typeNode = new FamilyExtension(byType.Key);
                foreach (var byCategory in byType.GroupBy(f => f.FamilyCategory.Name).OrderBy(g => g.Key))
                {
                    var categoryNode = new FamilyExtension(byCategory.First().FamilyCategory);
                    foreach (var family in byCategory)
                    {
                        categoryNode.Families.Add(new FamilyExtension(Doc, Doc.ActiveView, family));
                    }

                    typeNode.Families.Add(categoryNode);
                }

                AllFamiliesExtension.Add(typeNode);
            }
        }

        /// <summary>
        /// Adds the families picked in the tree to the working list; a picked category (or
        /// category type) adds every family under it. Families already listed are skipped.
        /// </summary>
        public void AddFamilies()
        {
            foreach (var row in SelectedFamiliesTransfer.SelectMany(FamilyRows))
            {
                AddFamily(row);
            }
        }

        /// <summary>Takes the rows picked in the working list out of it.</summary>
        public void RemoveFamilies()
        {
            // A copy, because each removal changes the grid's selection and so this collection.
            foreach (var row in SelectedFamiliesExtension.ToList())
            {
                AllFamiliesTransfer.Remove(row);
            }
        }

        /// <summary>Adds every family of the project to the working list.</summary>
        public void AddAllFamilies()
        {
            foreach (var row in ProjectFamilies())
            {
                AddFamily(row);
            }
        }

        /// <summary>
        /// Fills the working list with the project's annotation families (0), used families (1)
        /// or unused families (2).
        /// </summary>
        public void FilterFamiliesTransfer(int filter)
        {
            AllFamiliesTransfer.Clear();
            foreach (var row in ProjectFamilies())
            {
                if (filter == 0 && row.FamilyCategory.CategoryType == CategoryType.Annotation
                    || filter == 1 && row.Count != 0
                    || filter == 2 && row.Count == 0)
                {
                    AllFamiliesTransfer.Add(row);
                }
            }
        }

        /// <summary>
        /// Isolates the placed instances of the row's family temporarily in the active view and
        /// returns their ids.
        /// </summary>
        public ICollection<ElementId> IsolateFamily(int index)
        {
            var row = AllFamiliesTransfer[index];
            ICollection<ElementId> ids = row.FamilyInstances
                .Where(ins => ins.Symbol.Family.Id == row.Family.Id)
                .Select(ins => ins.Id).ToList();

            using (var t = new Transaction(Doc, "Isolate Family"))
            {
                t.Start();
                Doc.ActiveView.IsolateElementsTemporary(ids);
                t.Commit();
            }

            return ids;
        }

        /// <summary>Shows the active view as wireframe.</summary>
        public void WireFrame()
        {
            using (var t = new Transaction(Doc, "Wireframe"))
            {
                t.Start();
                Doc.ActiveView.DisplayStyle = DisplayStyle.Wireframe;
                t.Commit();
            }
        }

        private void AddFamily(FamilyExtension row)
        {
            if (AllFamiliesTransfer.All(ex => ex.Family.Id != row.Family.Id)) AllFamiliesTransfer.Add(row);
        }

        /// <summary>Fresh rows for the document's families, so deleted ones are never listed.</summary>
        private List<FamilyExtension> ProjectFamilies()
        {
            return new FilteredElementCollector(Doc).OfClass(typeof(Family)).Cast<Family>()
                .OrderBy(f => f.Name)
                .Select(f => new FamilyExtension(Doc, Doc.ActiveView, f)).ToList();
        }

        /// <summary>The family rows at or under a tree node.</summary>
        private static IEnumerable<FamilyExtension> FamilyRows(FamilyExtension node)
        {
            return node.Family != null ? new[] { node } : node.Families.SelectMany(FamilyRows);
        }
    }
}
