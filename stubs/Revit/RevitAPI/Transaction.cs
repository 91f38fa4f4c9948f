// Stand-in for Revit's API (Revit, a CAD host, can't be had): transactions and transaction
// groups over a document's elements (a rollback restores the elements the document held), and
// the failures that a committing transaction hands to its preprocessor.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public enum FailureSeverity { None, Warning, Error }

    public enum FailureProcessingResult { Continue, ProceedWithRollBack }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    /// <summary>A failure that Revit (or a host) posts to the open transaction.</summary>
    public class FailureMessage
    {
        public FailureMessage(FailureSeverity severity, string description)
        {
            Severity = severity;
            Description = description;
        }

        internal FailureSeverity Severity { get; }
        internal string Description { get; }
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureMessage message) { Message = message; }
        internal FailureMessage Message { get; }
        public FailureSeverity GetSeverity() => Message.Severity;
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessage> _failures;
        internal FailuresAccessor(List<FailureMessage> failures) { _failures = failures; }

        public IList<FailureMessageAccessor> GetFailureMessages()
            => _failures.Select(f => new FailureMessageAccessor(f)).ToList();

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning)
                throw new ArgumentException("Only a warning can be deleted.", nameof(failure));
            _failures.Remove(failure.Message);
        }
    }

    public class FailureHandlingOptions
    {
        private IFailuresPreprocessor _preprocessor;

        internal FailureHandlingOptions Copy() => new FailureHandlingOptions { _preprocessor = _preprocessor };

        public IFailuresPreprocessor GetFailuresPreprocessor() => _preprocessor;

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
            _document.PostedFailures.Clear();
            _document.OpenTransaction = this;
            return Status = TransactionStatus.Started;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => _failureOptions.Copy();

        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _failureOptions = options.Copy();

        /// <summary>
        /// Hands the posted failures to the preprocessor; warnings left over are written out, an
        /// error left over (or a preprocessor asking for it) rolls the transaction back.
        /// </summary>
        public TransactionStatus Commit()
        {
            EnsureStarted();
            var failures = _document.PostedFailures;
            var result = failures.Count > 0
                ? _failureOptions.GetFailuresPreprocessor()?.PreprocessFailures(new FailuresAccessor(failures)) ?? FailureProcessingResult.Continue
                : FailureProcessingResult.Continue;

            if (result == FailureProcessingResult.ProceedWithRollBack || failures.Any(f => f.Severity >= FailureSeverity.Error))
            {
                foreach (var error in failures.Where(f => f.Severity >= FailureSeverity.Error))
                    Console.WriteLine($"Revit error: {error.Description}");
                return RollBack();
            }

            foreach (var warning in failures)
                Console.WriteLine($"Revit warning: {warning.Description}");
            failures.Clear();
            _document.OpenTransaction = null;
            _document.IsModified = true;
            return Status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            EnsureStarted();
            _document.Restore(_snapshot);
            _document.IsModified = _wasModified;
            _document.PostedFailures.Clear();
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

    /// <summary>Groups transactions; Assimilate merges them into one, RollBack undoes them all.</summary>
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

        public TransactionStatus Commit() => Close(TransactionStatus.Committed);
        public TransactionStatus Assimilate() => Close(TransactionStatus.Committed);

        public TransactionStatus RollBack()
        {
            var status = Close(TransactionStatus.RolledBack);
            _document.Restore(_snapshot);
            _document.IsModified = _wasModified;
            return status;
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
