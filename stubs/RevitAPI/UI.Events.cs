// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.UI.Events): only the event arguments
// the project's handlers read. Each carries plain values given when it is raised.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : RevitAPIEventArgs
    {
    }

    public class ViewActivatedEventArgs : RevitAPIPostEventArgs
    {
        public ViewActivatedEventArgs(Document document, DB.View previousActiveView, DB.View currentActiveView)
        {
            Document = document;
            PreviousActiveView = previousActiveView;
            CurrentActiveView = currentActiveView;
        }

        public Document Document { get; }
        public DB.View PreviousActiveView { get; }
        public DB.View CurrentActiveView { get; }
    }

    public class ViewActivatingEventArgs : RevitAPIPreEventArgs
    {
        public ViewActivatingEventArgs(DB.View currentActiveView, DB.View newActiveView)
        {
            CurrentActiveView = currentActiveView;
            NewActiveView = newActiveView;
        }

        public DB.View CurrentActiveView { get; }
        public DB.View NewActiveView { get; }
    }

    public class ApplicationClosingEventArgs : RevitAPIPreEventArgs { }

    public class DockableFrameFocusChangedEventArgs : RevitAPIEventArgs
    {
        public DockablePaneId PaneId { get; }
        public bool FocusGained { get; }
    }

    public class DockableFrameVisibilityChangedEventArgs : RevitAPIEventArgs
    {
        public DockablePaneId PaneId { get; }
        public bool DockableFrameShown { get; }
    }

    public class BeforeExecutedEventArgs : RevitAPIPreEventArgs { }

}
