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

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;

        public Document OpenDocumentFile(string fileName)
        {
            var open = Documents.Cast<Document>().FirstOrDefault(d => string.Equals(d.PathName, fileName, StringComparison.OrdinalIgnoreCase));
            if (open != null) return open;

            DocumentOpening?.Invoke(this, new DocumentOpeningEventArgs(fileName, DocumentTypeOf(fileName)));
            var document = new Document(this)
            {
                PathName = fileName,
                Title = System.IO.Path.GetFileNameWithoutExtension(fileName),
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
            var document = new Document(this) { Title = "Project" + (Documents.Size) };
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(document));
            return document;
        }

        public Document NewProjectDocument(UnitSystem unitSystem) => NewProjectDocument(string.Empty);

        public Document NewFamilyDocument(string templateFileName)
        {
            var document = new Document(this) { Title = "Family" + (Documents.Size), IsFamilyDocument = true };
            document.OwnerFamily = new Family { Name = document.Title };
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(document));
            return document;
        }

        internal void OnDocumentClosing(Document document) => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
        internal void OnDocumentClosed(Document document) => DocumentClosed?.Invoke(this, new DocumentClosedEventArgs(document.GetHashCode()));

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

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing
        {
            add => _application.FailuresProcessing += value;
            remove => _application.FailuresProcessing -= value;
        }

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened
        {
            add => _application.DocumentOpened += value;
            remove => _application.DocumentOpened -= value;
        }

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing
        {
            add => _application.DocumentClosing += value;
            remove => _application.DocumentClosing -= value;
        }
    }
}
