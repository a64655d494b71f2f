// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.DB.Events): only the event arguments
// the project's handlers read. Each carries plain values given when it is raised.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus { Succeeded }

    public abstract class RevitAPIEventArgs : EventArgs
    {
        public bool IsValidObject => true;
        public bool Cancellable { get; protected set; }
        public bool IsCancelled() => Cancelled;
        internal bool Cancelled { get; set; }
    }

    public abstract class RevitAPIPreEventArgs : RevitAPIEventArgs { }

    public abstract class RevitAPIPostEventArgs : RevitAPIEventArgs
    {
        public RevitAPIEventStatus Status { get; protected set; } = RevitAPIEventStatus.Succeeded;
    }

    public class DocumentOpeningEventArgs : RevitAPIPreEventArgs { }

    public class DocumentOpenedEventArgs : RevitAPIPostEventArgs
    {
        public DocumentOpenedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentClosingEventArgs : RevitAPIPreEventArgs
    {
        public DocumentClosingEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentClosedEventArgs : RevitAPIPostEventArgs { }

    public class DocumentCreatingEventArgs : RevitAPIPreEventArgs
    {
        public DocumentCreatingEventArgs(DocumentType documentType) { DocumentType = documentType; }
        public DocumentType DocumentType { get; }
    }

    public class DocumentCreatedEventArgs : RevitAPIPostEventArgs
    {
        public DocumentCreatedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentSavedEventArgs : RevitAPIPostEventArgs
    {
        public DocumentSavedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentSavingAsEventArgs : RevitAPIPreEventArgs { }

    public class DocumentSavedAsEventArgs : RevitAPIPostEventArgs
    {
        public DocumentSavedAsEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class DocumentSynchronizingWithCentralEventArgs : RevitAPIPreEventArgs
    {
        public Document Document { get; }
    }

    public class DocumentSynchronizedWithCentralEventArgs : RevitAPIPostEventArgs
    {
        public Document Document { get; }
    }

    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly ICollection<ElementId> _added;
        private readonly ICollection<ElementId> _modified;
        private readonly ICollection<ElementId> _deleted;

        public DocumentChangedEventArgs(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted, UndoOperation operation)
        {
            Operation = operation;
            Document = document;
            _added = added ?? new List<ElementId>();
            _modified = modified ?? new List<ElementId>();
            _deleted = deleted ?? new List<ElementId>();
        }

        public UndoOperation Operation { get; }
        public Document GetDocument() => Document;
        internal Document Document { get; }
        public ICollection<ElementId> GetAddedElementIds() => _added;
        public ICollection<ElementId> GetModifiedElementIds() => _modified;
        public ICollection<ElementId> GetDeletedElementIds() => _deleted;
    }

    public class FailuresProcessingEventArgs : RevitAPIEventArgs
    {
        private FailureProcessingResult _result = FailureProcessingResult.Continue;
        private readonly FailuresAccessor _accessor;

        public FailuresProcessingEventArgs(FailuresAccessor accessor) { _accessor = accessor; }

        public FailuresAccessor GetFailuresAccessor() => _accessor;
        public FailureProcessingResult GetProcessingResult() => _result;
        public void SetProcessingResult(FailureProcessingResult result) => _result = result;
    }

    public class ProgressChangedEventArgs : RevitAPIEventArgs
    {
        public string Caption { get; }
        public void Cancel() => Cancelled = true;
    }

    public class ApplicationInitializedEventArgs : RevitAPIEventArgs { }
}
