// Stand-in for Revit's API (Revit, a CAD host, can't be had): a document that holds its elements
// in memory, with the flags, saving, worksharing and family editing that the add-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        private readonly SortedDictionary<long, Element> _elements = new SortedDictionary<long, Element>();
        private long _nextId = 100000;
        private Family _editedFamily;

        public string Title { get; set; } = string.Empty;
        public string PathName { get; set; } = string.Empty;
        public View ActiveView { get; set; }
        public bool IsWorkshared { get; set; }
        public bool IsModified { get; set; }
        public bool IsFamilyDocument { get; set; }
        public bool IsDetached { get; set; }
        public bool IsLinked { get; set; }
        public bool IsModelInCloud { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>The central model of a workshared document, as the user sees its path.</summary>
        public string WorksharingCentralPath { get; set; } = string.Empty;

        /// <summary>True while a transaction is open, the only time the document may change.</summary>
        public bool IsModifiable => OpenTransaction != null;

        public TransactWithCentralOptions LastTransactWithCentralOptions { get; private set; }
        public SynchronizeWithCentralOptions LastSynchronizeWithCentralOptions { get; private set; }

        internal Transaction OpenTransaction { get; set; }
        internal IEnumerable<Element> Elements => _elements.Values;

        /// <summary>Adds a new element to the document and gives it an id.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(_nextId++);
            element.Document = this;
            _elements[element.Id.Value] = element;
            return element;
        }

        public Element GetElement(ElementId id)
            => id != null && _elements.TryGetValue(id.Value, out var element) ? element : null;

        /// <summary>
        /// Deletes the element and everything that depends on it (its types' instances, a
        /// family's types, a level's hosted elements); returns every deleted id.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (!IsModifiable)
                throw new InvalidOperationException("Modification of the document is forbidden: no transaction is open.");
            if (GetElement(elementId) == null)
                throw new ArgumentException($"The element {elementId} does not exist in the document.", nameof(elementId));

            var deleted = new List<ElementId>();
            var pending = new Queue<ElementId>();
            pending.Enqueue(elementId);
            while (pending.Count > 0)
            {
                var id = pending.Dequeue();
                if (!_elements.Remove(id.Value)) continue;
                deleted.Add(id);
                foreach (var dependent in _elements.Values.Where(e => e.DependsOn(id)).ToList())
                    pending.Enqueue(dependent.Id);
            }

            IsModified = true;
            return deleted;
        }

        public void Regenerate()
        {
            if (!IsModifiable)
                throw new InvalidOperationException("Regenerate needs an open transaction.");
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(PathName))
                throw new InvalidOperationException("The document has never been saved; use SaveAs.");
            if (IsModifiable)
                throw new InvalidOperationException("The document cannot be saved while a transaction is open.");
            IsModified = false;
        }

        public void SaveAs(string filepath)
        {
            if (IsModifiable)
                throw new InvalidOperationException("The document cannot be saved while a transaction is open.");
            PathName = filepath;
            Title = Path.GetFileNameWithoutExtension(filepath);
            IsModified = false;
        }

        public ModelPath GetWorksharingCentralModelPath()
        {
            if (!IsWorkshared) throw new InvalidOperationException("The document is not workshared.");
            return new ModelPath(WorksharingCentralPath);
        }

        /// <summary>Keeps the options it was given (the stand-in has no central model to write).</summary>
        public void SynchronizeWithCentral(TransactWithCentralOptions transactOptions, SynchronizeWithCentralOptions syncOptions)
        {
            if (!IsWorkshared) throw new InvalidOperationException("The document is not workshared.");
            if (IsModifiable) throw new InvalidOperationException("Synchronization is not allowed while a transaction is open.");
            LastTransactWithCentralOptions = transactOptions;
            LastSynchronizeWithCentralOptions = syncOptions;
            if (syncOptions.SaveLocalAfter) IsModified = false;
        }

        /// <summary>Opens the family's own document, titled and located after its .rfa file.</summary>
        public Document EditFamily(Family loadedFamily)
        {
            if (loadedFamily.IsInPlace) throw new ArgumentException("An in-place family cannot be edited as a family document.");
            if (!loadedFamily.IsEditable) throw new ArgumentException("The family is not editable.");
            if (IsModifiable) throw new InvalidOperationException("EditFamily is not allowed while a transaction is open.");
            return new Document
            {
                Title = loadedFamily.Name,
                PathName = loadedFamily.SourcePath,
                IsFamilyDocument = true,
                _editedFamily = loadedFamily,
            };
        }

        /// <summary>
        /// Loads this family document into a project: the family takes the name of the document's
        /// file, so a family saved under a new name arrives as a new family with copies of the types.
        /// </summary>
        public Family LoadFamily(Document targetDocument)
        {
            if (!IsFamilyDocument || _editedFamily == null) throw new InvalidOperationException("Only a family document can be loaded.");
            var name = string.IsNullOrEmpty(PathName) ? Title : Path.GetFileNameWithoutExtension(PathName);
            var existing = targetDocument.Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (existing != null) return existing;

            var family = targetDocument.AddElement(new Family
            {
                Name = name,
                FamilyCategory = _editedFamily.FamilyCategory,
                SourcePath = PathName,
            });
            foreach (var symbolId in _editedFamily.GetFamilySymbolIds())
            {
                var symbol = (FamilySymbol)_editedFamily.Document.GetElement(symbolId);
                targetDocument.AddElement(new FamilySymbol { Name = symbol.Name, Family = family });
            }
            targetDocument.IsModified = true;
            return family;
        }

        public bool Close(bool saveModified)
        {
            if (saveModified && IsModified) Save();
            return true;
        }

        public void Dispose() { }

        internal Dictionary<long, Element> Snapshot() => new Dictionary<long, Element>(_elements);

        internal void Restore(Dictionary<long, Element> snapshot)
        {
            _elements.Clear();
            foreach (var pair in snapshot) _elements[pair.Key] = pair.Value;
        }
    }

    public class ModelPath
    {
        internal ModelPath(string userVisiblePath) { UserVisiblePath = userVisiblePath; }
        internal string UserVisiblePath { get; }
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.UserVisiblePath;
    }
}
