// Stand-in for Revit's API (Revit, a CAD host, can't be had): the application with its open
// documents and user, the start-up event, the command attribute and Revit's cancel exception.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

[assembly: InternalsVisibleTo("RevitAPIUI")]

namespace Autodesk.Revit.DB
{
    public class DocumentSet : IEnumerable<Document>
    {
        private readonly List<Document> _documents = new List<Document>();

        public bool IsEmpty { get { lock (_documents) return _documents.Count == 0; } }

        internal void Insert(Document document)
        {
            lock (_documents)
            {
                if (!_documents.Contains(document)) _documents.Add(document);
            }
        }

        public IEnumerator<Document> GetEnumerator() { lock (_documents) return _documents.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs { }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        private Document _activeDocument;

        public DocumentSet Documents { get; } = new DocumentSet();
        public string Username { get; set; } = Environment.UserName;
        public string LoginUserId { get; set; } = string.Empty;
        public string VersionNumber { get; set; } = "2025";

        /// <summary>The document in the active window; setting it opens the document.</summary>
        public Document ActiveDocument
        {
            get => _activeDocument;
            set { _activeDocument = value; if (value != null) Documents.Insert(value); }
        }
    }

    public class ControlledApplication
    {
        public ControlledApplication(Application application) { Application = application; }

        internal Application Application { get; }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        /// <summary>Revit's part: raised once start-up is over, with the Application as sender.</summary>
        public void RaiseApplicationInitialized()
            => ApplicationInitialized?.Invoke(Application, new ApplicationInitializedEventArgs());
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>Thrown when the user cancels an operation, such as placing an instance.</summary>
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}
