// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.ApplicationServices): only what the
// project's code calls. The Application keeps the open in-memory documents; opening or creating a
// document makes an empty one with the given path and raises the document events. No file is read.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Application()
        {
            Documents = new DocumentSet();
        }

        public string VersionNumber { get; set; } = "2024";
        public string VersionName { get; set; } = "2024";
        public string VersionBuild { get; set; } = string.Empty;
        public string Username { get; set; } = Environment.UserName;
        public string RecordingJournalFilename { get; set; } = string.Empty;
        public DocumentSet Documents { get; }
        internal UI.UISession UISession { get; set; }

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentCreatingEventArgs> DocumentCreating;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        public Document OpenDocumentFile(string fileName)
        {
            var open = Documents.Cast<Document>().FirstOrDefault(d => string.Equals(d.PathName, fileName, StringComparison.OrdinalIgnoreCase));
            if (open != null) return open;

            DocumentOpening?.Invoke(this, new DocumentOpeningEventArgs());
            var document = new Document(this)
            {
                PathName = fileName,
                Title = ModelPathUtils.FileTitle(fileName),
                IsFamilyDocument = DocumentTypeOf(fileName) == DocumentType.Family
            };
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
            return document;
        }

        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions)
        {
            var document = OpenDocumentFile(ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath));
            if (openOptions.DetachFromCentralOption != DetachFromCentralOption.DoNotDetach) document.IsDetached = true;
            return document;
        }

        public Document NewProjectDocument(string templateFileName)
        {
            DocumentCreating?.Invoke(this, new DocumentCreatingEventArgs(DocumentType.Project));
            var document = new Document(this) { Title = "Project" + (Documents.Size) };
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(document));
            return document;
        }

        public Document NewFamilyDocument(string templateFileName)
        {
            DocumentCreating?.Invoke(this, new DocumentCreatingEventArgs(DocumentType.Family));
            var document = new Document(this) { Title = "Family" + (Documents.Size), IsFamilyDocument = true };
            document.OwnerFamily = new Family { Name = document.Title };
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(document));
            return document;
        }

        /// <summary>Raises ApplicationInitialized as the host does once start-up is over.</summary>
        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(this, new ApplicationInitializedEventArgs());

        internal void OnDocumentSaved(Document document) => DocumentSaved?.Invoke(this, new DocumentSavedEventArgs(document));
        internal void OnDocumentSavingAs() => DocumentSavingAs?.Invoke(this, new DocumentSavingAsEventArgs());
        internal void OnDocumentSavedAs(Document document) => DocumentSavedAs?.Invoke(this, new DocumentSavedAsEventArgs(document));
        internal void OnDocumentChanged(DocumentChangedEventArgs args) => DocumentChanged?.Invoke(this, args);
        internal FailureProcessingResult OnFailuresProcessing(FailuresAccessor accessor)
        {
            var args = new FailuresProcessingEventArgs(accessor);
            FailuresProcessing?.Invoke(this, args);
            return args.GetProcessingResult();
        }

        internal void OnDocumentClosing(Document document) => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
        internal void OnDocumentClosed() => DocumentClosed?.Invoke(this, new DocumentClosedEventArgs());

        private static DocumentType DocumentTypeOf(string fileName)
        {
            switch (System.IO.Path.GetExtension(fileName)?.ToLowerInvariant())
            {
                case ".rfa": return DocumentType.Family;
                case ".rte": return DocumentType.Template;
                case ".rvt": return DocumentType.Project;
                default: return DocumentType.Other;
            }
        }
    }

    /// <summary>The application as seen by an add-in during start-up.</summary>
    public class ControlledApplication
    {
        private readonly Application _application;

        public ControlledApplication(Application application) { _application = application; }

        public string VersionNumber => _application.VersionNumber;
        public string VersionName => _application.VersionName;
        public string VersionBuild => _application.VersionBuild;
        public string RecordingJournalFilename => _application.RecordingJournalFilename;

        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening { add => _application.DocumentOpening += value; remove => _application.DocumentOpening -= value; }
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => _application.DocumentOpened += value; remove => _application.DocumentOpened -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => _application.DocumentClosing += value; remove => _application.DocumentClosing -= value; }
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed { add => _application.DocumentClosed += value; remove => _application.DocumentClosed -= value; }
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => _application.DocumentChanged += value; remove => _application.DocumentChanged -= value; }
        public event EventHandler<DocumentCreatingEventArgs> DocumentCreating { add => _application.DocumentCreating += value; remove => _application.DocumentCreating -= value; }
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated { add => _application.DocumentCreated += value; remove => _application.DocumentCreated -= value; }
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved { add => _application.DocumentSaved += value; remove => _application.DocumentSaved -= value; }
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs { add => _application.DocumentSavingAs += value; remove => _application.DocumentSavingAs -= value; }
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs { add => _application.DocumentSavedAs += value; remove => _application.DocumentSavedAs -= value; }
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral { add => _application.DocumentSynchronizingWithCentral += value; remove => _application.DocumentSynchronizingWithCentral -= value; }
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral { add => _application.DocumentSynchronizedWithCentral += value; remove => _application.DocumentSynchronizedWithCentral -= value; }
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized { add => _application.ApplicationInitialized += value; remove => _application.ApplicationInitialized -= value; }
    }
}
