// Stand-in for Revit's API (Revit, a CAD host, can't be had): transactions and transaction
// groups over a document's elements (a rollback restores the elements the document held), and
// the failure types that a preprocessor is written against.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's TransactionStatus also has states such as Pending and Error, which this stub never
    /// returns.
    /// </summary>
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    /// <summary>
    /// Revit's FailureSeverity also has DocumentCorruption, which this stub lacks.
    /// </summary>
    public enum FailureSeverity { None, Warning, Error }

    /// <summary>
    /// Revit's FailureProcessingResult also offers ProceedWithCommit, ProceedWithRollBack and
    /// WaitForUserInput, while this stub offers only Continue.
    /// </summary>
    public enum FailureProcessingResult { Continue }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    /// <summary>
    /// One failure of a committing transaction. Revit builds these; nothing in the stand-in posts
    /// a failure, so a commit never hands any to a preprocessor.
    /// </summary>
    public class FailureMessageAccessor
    {
        private readonly FailureSeverity _severity;
        internal FailureMessageAccessor(FailureSeverity severity) { _severity = severity; }
        public FailureSeverity GetSeverity() => _severity;
    }

    /// <summary>The failures Revit hands to a preprocessor.</summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _failures;
        internal FailuresAccessor(List<FailureMessageAccessor> failures) { _failures = failures; }

        public IList<FailureMessageAccessor> GetFailureMessages() => _failures.ToList();

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning)
                throw new ArgumentException("Only a warning can be deleted.", nameof(failure));
            _failures.Remove(failure);
        }
    }

    public class FailureHandlingOptions
    {
        private IFailuresPreprocessor _preprocessor;

        internal FailureHandlingOptions Copy() => new FailureHandlingOptions { _preprocessor = _preprocessor };

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            _preprocessor = preprocessor;
            return this;
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document _document;
        private FailureHandlingOptions _failureOptions = new FailureHandlingOptions();
        private Dictionary<long, Element> _snapshot;
        private bool _wasModified;

        public Transaction(Document document) { _document = document; }
        public Transaction(Document document, string name) : this(document) { Name = name; }

        public string Name { get; private set; }
        private TransactionStatus Status { get; set; } = TransactionStatus.Uninitialized;

        public TransactionStatus Start(string name)
        {
            Name = name;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (string.IsNullOrEmpty(Name)) throw new InvalidOperationException("A transaction needs a name.");
            if (_document.OpenTransaction != null) throw new InvalidOperationException("Another transaction is already open in the document.");
            _snapshot = _document.Snapshot();
            _wasModified = _document.IsModified;
            _document.OpenTransaction = this;
            return Status = TransactionStatus.Started;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => _failureOptions.Copy();

        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _failureOptions = options.Copy();

        /// <summary>
        /// Keeps the changes. Revit would first hand the failures the changes raised to the
        /// preprocessor; the stand-in raises none.
        /// </summary>
        public TransactionStatus Commit()
        {
            EnsureStarted();
            _document.OpenTransaction = null;
            _document.IsModified = true;
            return Status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            EnsureStarted();
            _document.Restore(_snapshot);
            _document.IsModified = _wasModified;
            _document.OpenTransaction = null;
            return Status = TransactionStatus.RolledBack;
        }

        private void EnsureStarted()
        {
            if (Status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
        }

        public void Dispose()
        {
            if (Status == TransactionStatus.Started) RollBack();
        }
    }

    /// <summary>Groups transactions; Assimilate merges them into one, disposing it unclosed undoes them all.</summary>
    public class TransactionGroup : IDisposable
    {
        private readonly Document _document;
        private Dictionary<long, Element> _snapshot;
        private bool _wasModified;

        public TransactionGroup(Document document) { _document = document; }

        private TransactionStatus Status { get; set; } = TransactionStatus.Uninitialized;

        public TransactionStatus Start(string name)
        {
            if (_document.OpenTransaction != null) throw new InvalidOperationException("A transaction is open in the document.");
            _snapshot = _document.Snapshot();
            _wasModified = _document.IsModified;
            return Status = TransactionStatus.Started;
        }

        public TransactionStatus Assimilate() => Close(TransactionStatus.Committed);

        /// <summary>
        /// Private in this stub, so a group is undone only by disposing it while still started;
        /// Revit's TransactionGroup exposes RollBack publicly and also has Commit, which this stub
        /// lacks.
        /// </summary>
        private void RollBack()
        {
            Close(TransactionStatus.RolledBack);
            _document.Restore(_snapshot);
            _document.IsModified = _wasModified;
        }

        private TransactionStatus Close(TransactionStatus status)
        {
            if (Status != TransactionStatus.Started) throw new InvalidOperationException("The group has not been started.");
            if (_document.OpenTransaction != null) throw new InvalidOperationException("A transaction in the group is still open.");
            return Status = status;
        }

        public void Dispose()
        {
            if (Status == TransactionStatus.Started) RollBack();
        }
    }
}
