// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.UI): only what the project's code
// calls. Nothing is drawn: ribbon panels and buttons, dockable panes, drag-and-drop requests and event
// subscriptions are kept on the application objects; context menus, posted commands and placement
// prompts, which only change the host's screen, do nothing. The host raises Idling when it has
// nothing to do; here UIControlledApplication.RaiseIdling does it. ExternalEvent.Raise queues the
// event, and its handler's Execute runs at the next Idling with the session's UIApplication.
// TaskDialog.Show returns the default button: nobody is there to click.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Application = Autodesk.Revit.ApplicationServices.Application;
using ControlledApplication = Autodesk.Revit.ApplicationServices.ControlledApplication;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed }

    public enum Tab { AddIns }

    #region Add-in interfaces

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public interface IDropHandler
    {
        void Execute(UIDocument document, object data);
    }

    public interface IControllableDropHandler : IDropHandler
    {
        bool CanExecute(UIDocument document, object data, ElementId dropViewId);
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public interface IContextMenuCreator
    {
        void BuildContextMenu(ContextMenu menu);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    #endregion

    #region Applications

    /// <summary>
    /// What the host keeps for one running Application: ribbon, panes, context menus, commands, the
    /// active document and the UI event subscriptions. UIApplication and UIControlledApplication are
    /// views of it, so a new UIApplication made from the same Application sees the same state.
    /// </summary>
    internal sealed class UISession
    {
        internal static UISession Current { get; private set; }

        internal UISession(Application application)
        {
            Application = application;
            Current = this;
        }

        internal static UISession Of(Application application)
        {
            if (application.UISession == null) application.UISession = new UISession(application);
            return application.UISession;
        }

        internal Application Application { get; }
        internal List<RibbonPanel> RibbonPanels { get; } = new List<RibbonPanel>();
        internal IDictionary<DockablePaneId, DockablePaneRegistration> DockablePanes { get; } = new Dictionary<DockablePaneId, DockablePaneRegistration>();
        internal IDictionary<RevitCommandId, AddInCommandBinding> CommandBindings { get; } = new Dictionary<RevitCommandId, AddInCommandBinding>();
        internal UIDocument ActiveUIDocument { get; set; }
        internal IntPtr MainWindowHandle { get; set; } = IntPtr.Zero;
        internal ApplicationSet LoadedApplications { get; } = new ApplicationSet();

        internal EventHandler<IdlingEventArgs> Idling;
        internal EventHandler<ViewActivatedEventArgs> ViewActivated;
        internal EventHandler<ViewActivatingEventArgs> ViewActivating;
        internal EventHandler<ApplicationClosingEventArgs> ApplicationClosing;
        internal EventHandler<DockableFrameFocusChangedEventArgs> DockableFrameFocusChanged;
        internal EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

        internal RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(panelName, tabName);
            RibbonPanels.Add(panel);
            return panel;
        }

        internal void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (DockablePanes.ContainsKey(id)) throw new Exceptions.InvalidOperationException("A dockable pane with this id is already registered.");
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            DockablePanes[id] = new DockablePaneRegistration(title, data);
        }
    }

    /// <summary>The application an add-in sees at start-up; keeps ribbon and pane registrations.</summary>
    public class UIControlledApplication
    {
        private readonly UISession _session;

        public UIControlledApplication(Application application)
        {
            _session = UISession.Of(application);
            ControlledApplication = new ControlledApplication(application);
        }

        public ControlledApplication ControlledApplication { get; }
        public ApplicationSet LoadedApplications => _session.LoadedApplications;

        public event EventHandler<IdlingEventArgs> Idling { add => _session.Idling += value; remove => _session.Idling -= value; }
        public event EventHandler<ViewActivatedEventArgs> ViewActivated { add => _session.ViewActivated += value; remove => _session.ViewActivated -= value; }
        public event EventHandler<ApplicationClosingEventArgs> ApplicationClosing { add => _session.ApplicationClosing += value; remove => _session.ApplicationClosing -= value; }
        public event EventHandler<DockableFrameFocusChangedEventArgs> DockableFrameFocusChanged { add => _session.DockableFrameFocusChanged += value; remove => _session.DockableFrameFocusChanged -= value; }
        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged { add => _session.DockableFrameVisibilityChanged += value; remove => _session.DockableFrameVisibilityChanged -= value; }

        public RibbonPanel CreateRibbonPanel(string panelName) => _session.CreateRibbonPanel(Tab.AddIns.ToString(), panelName);

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider) => _session.RegisterDockablePane(id, title, provider);
        public void RegisterContextMenu(string applicationName, IContextMenuCreator creator) { }

        /// <summary>
        /// Raises Idling as the host does when it has nothing to do, then runs the external events
        /// raised since the last time; the sender is a UIApplication of this session.
        /// </summary>
        public void RaiseIdling()
        {
            var application = new UIApplication(_session.Application);
            _session.Idling?.Invoke(application, new IdlingEventArgs());
            ExternalEvent.RunRaised(application);
        }
    }

    /// <summary>The running session: active document, ribbon, panes, command bindings and drags.</summary>
    public class UIApplication
    {
        private readonly UISession _session;

        public UIApplication(Application application)
        {
            Application = application;
            _session = UISession.Of(application);
        }

        internal static UIApplication Current => new UIApplication(UISession.Current?.Application ?? new Application());

        public Application Application { get; }
        public UIDocument ActiveUIDocument => _session.ActiveUIDocument;
        public IntPtr MainWindowHandle { get => _session.MainWindowHandle; set => _session.MainWindowHandle = value; }

        /// <summary>The data and handler of every DoDragDrop call, in order.</summary>
        public static IList<KeyValuePair<object, IDropHandler>> DragDropRequests { get; } = new List<KeyValuePair<object, IDropHandler>>();

        public event EventHandler<ViewActivatedEventArgs> ViewActivated { add => _session.ViewActivated += value; remove => _session.ViewActivated -= value; }
        public event EventHandler<ViewActivatingEventArgs> ViewActivating { add => _session.ViewActivating += value; remove => _session.ViewActivating -= value; }
        public event EventHandler<ApplicationClosingEventArgs> ApplicationClosing { add => _session.ApplicationClosing += value; remove => _session.ApplicationClosing -= value; }

        public UIDocument OpenAndActivateDocument(string fileName) => Activate(Application.OpenDocumentFile(fileName));

        public UIDocument OpenAndActivateDocument(ModelPath modelPath, OpenOptions openOptions, bool detachAndPrompt)
            => Activate(Application.OpenDocumentFile(modelPath, openOptions));

        /// <summary>Makes the document the active one, as opening or switching to it in the host does; raises ViewActivating and ViewActivated.</summary>
        public UIDocument Activate(Document document)
        {
            var previousView = _session.ActiveUIDocument?.Document.ActiveView;
            if (previousView != null || document.ActiveView != null)
                _session.ViewActivating?.Invoke(this, new ViewActivatingEventArgs(previousView, document.ActiveView));
            _session.ActiveUIDocument = new UIDocument(document);
            if (document.ActiveView != null)
                _session.ViewActivated?.Invoke(this, new ViewActivatedEventArgs(document, previousView, document.ActiveView));
            return _session.ActiveUIDocument;
        }

        public static void DoDragDrop(object data, IDropHandler handler) => DragDropRequests.Add(new KeyValuePair<object, IDropHandler>(data, handler));

        public bool CanPostCommand(RevitCommandId commandId) => commandId != null;

        /// <summary>The host runs the command once the add-in returns; no host command runs here.</summary>
        public void PostCommand(RevitCommandId commandId) { }

        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId)
        {
            if (_session.CommandBindings.ContainsKey(revitCommandId)) throw new Exceptions.InvalidOperationException("The command is already bound.");
            var binding = new AddInCommandBinding();
            _session.CommandBindings[revitCommandId] = binding;
            return binding;
        }

        public List<RibbonPanel> GetRibbonPanels(Tab tab) => _session.RibbonPanels.Where(p => p.TabName == tab.ToString()).ToList();

        public DockablePane GetDockablePane(DockablePaneId id) => DockablePane.For(_session.DockablePanes, id);
    }

    /// <summary>The add-in applications the host has loaded.</summary>
    public class ApplicationSet : System.Collections.IEnumerable
    {
        private readonly List<object> _items = new List<object>();
        public int Size => _items.Count;
        public ApplicationSetIterator ForwardIterator() => new ApplicationSetIterator(_items);
        public System.Collections.IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class ApplicationSetIterator : System.Collections.IEnumerator
    {
        private readonly List<object> _items;
        private int _index = -1;
        internal ApplicationSetIterator(List<object> items) { _items = items; }
        public object Current => _items[_index];
        public bool MoveNext() => ++_index < _items.Count;
        public void Reset() => _index = -1;
    }

    public class UIDocument
    {
        private readonly List<UIView> _views = new List<UIView>();

        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
        public UIApplication Application => Document.Application != null ? new UIApplication(Document.Application) : UIApplication.Current;
        public Selection.Selection Selection { get; } = new Selection.Selection();

        public DB.View ActiveView
        {
            get => Document.ActiveView;
            set => RequestViewChange(value);
        }

        /// <summary>Makes the view the active one and raises ViewActivating and ViewActivated, as the host does.</summary>
        public void RequestViewChange(DB.View view)
        {
            var previous = Document.ActiveView;
            var session = Document.Application != null ? UISession.Of(Document.Application) : null;
            var sender = Application;
            session?.ViewActivating?.Invoke(sender, new ViewActivatingEventArgs(previous, view));
            Document.ActiveView = view;
            if (!_views.Any(v => v.ViewId == view.Id)) _views.Add(new UIView(view.Id));
            session?.ViewActivated?.Invoke(sender, new ViewActivatedEventArgs(Document, previous, view));
        }

        public IList<UIView> GetOpenUIViews()
        {
            if (Document.ActiveView != null && !_views.Any(v => v.ViewId == Document.ActiveView.Id)) _views.Add(new UIView(Document.ActiveView.Id));
            return _views.ToList();
        }

        public void ShowElements(ElementId elementId) { }

        public void ShowElements(ICollection<ElementId> elementIds) { }

        public void RefreshActiveView() { }

        public bool CanPlaceElementType(ElementType type) => type != null && type.Document == Document;

        public void PostRequestForElementTypePlacement(ElementType elementType) { }

        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol) { }

        public void PromptToPlaceViewOnSheet(DB.View view, bool allowReplaceExistingSheetViewport) { }

        public static IFamilyLoadOptions GetRevitUIFamilyLoadOptions() => new OverwritingFamilyLoadOptions();

        private class OverwritingFamilyLoadOptions : IFamilyLoadOptions
        {
            public bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
            {
                overwriteParameterValues = true;
                return true;
            }

            public bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
            {
                source = FamilySource.Family;
                overwriteParameterValues = true;
                return true;
            }
        }
    }

    public class UIView
    {
        private IList<XYZ> _zoomCorners = new List<XYZ> { XYZ.Zero, XYZ.Zero };

        public UIView(ElementId viewId) { ViewId = viewId; }
        public ElementId ViewId { get; }
        public void Close() { }
        public IList<XYZ> GetZoomCorners() => _zoomCorners.ToList();
        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2) => _zoomCorners = new List<XYZ> { viewCorner1, viewCorner2 };
    }

    public enum ContextualHelpType { Url }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { }
    }

    #endregion

    #region External events

    public enum ExternalEventRequest { Accepted }

    /// <summary>
    /// Raise queues the event (once while it is pending); the host runs the handlers of the queued
    /// events when it is idle (UIControlledApplication.RaiseIdling), in the order they were raised.
    /// </summary>
    public class ExternalEvent : IDisposable
    {
        private static readonly ConcurrentQueue<ExternalEvent> Raised = new ConcurrentQueue<ExternalEvent>();
        private readonly IExternalEventHandler _handler;
        private int _isPending;

        private ExternalEvent(IExternalEventHandler handler) { _handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler == null) throw new Exceptions.ArgumentException("handler");
            return new ExternalEvent(handler);
        }

        public bool IsPending => _isPending == 1;

        public ExternalEventRequest Raise()
        {
            if (Interlocked.Exchange(ref _isPending, 1) == 0) Raised.Enqueue(this);
            return ExternalEventRequest.Accepted;
        }

        /// <summary>Runs the events queued so far; one raised again by its handler waits for the next time.</summary>
        internal static void RunRaised(UIApplication application)
        {
            for (var count = Raised.Count; count > 0 && Raised.TryDequeue(out var raised); count--)
            {
                raised._isPending = 0;
                raised._handler.Execute(application);
            }
        }

        public void Dispose() { }
    }

    #endregion

    #region Ribbon

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name, string tabName)
        {
            Name = name;
            TabName = tabName;
        }

        public string Name { get; set; }
        internal string TabName { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var item = itemData.CreateItem();
            _items.Add(item);
            return item;
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) => new List<RibbonItem> { AddItem(item1), AddItem(item2) };

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) => new List<RibbonItem> { AddItem(item1), AddItem(item2), AddItem(item3) };

        public void AddSlideOut() => _items.Add(new RibbonItem("SlideOut"));

        public IList<RibbonItem> GetItems() => _items.ToList();
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        internal abstract RibbonItem CreateItem();
    }

    public class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        internal override RibbonItem CreateItem() => new RibbonItem(Name);
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { }

        public string AvailabilityClassName { get; set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { }

        internal override RibbonItem CreateItem() => new PushButton(this);
    }

    public class RibbonItem
    {
        internal RibbonItem(string name) { Name = name; }
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data.Name)
        {
            ItemText = data.Text;
            ToolTip = data.ToolTip;
            Image = data.Image;
            LargeImage = data.LargeImage;
        }

        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    #endregion

    #region Context menu

    public class ContextMenu
    {
        public void AddItem(MenuItem menuItem) { }
    }

    public abstract class MenuItem { }

    public class SeparatorItem : MenuItem { }

    public class CommandMenuItem : MenuItem
    {
        public CommandMenuItem(string name, string className, string assemblyName) { }

        public void SetAvailabilityClassName(string availabilityClassName) { }
    }

    #endregion

    #region Dockable panes

    public class DockablePaneId : IEquatable<DockablePaneId>
    {
        public DockablePaneId(Guid value) { Guid = value; }
        public Guid Guid { get; }
        public bool Equals(DockablePaneId other) => !(other is null) && other.Guid == Guid;
        public override bool Equals(object obj) => Equals(obj as DockablePaneId);
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(DockablePaneId a, DockablePaneId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(DockablePaneId a, DockablePaneId b) => !(a == b);
    }

    public static class DockablePanes
    {
        public static class BuiltInDockablePanes
        {
            public static DockablePaneId ProjectBrowser { get; } = new DockablePaneId(new Guid("B3C9A1D6-5C30-4B8E-9D3E-0D9E5A7B1C01"));
        }
    }

    public enum DockPosition { Tabbed }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public DockablePaneId TabBehind { get; set; }
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; } = new DockablePaneState();
        public bool VisibleByDefault { get; set; } = true;
    }

    /// <summary>What a RegisterDockablePane call asked for.</summary>
    internal class DockablePaneRegistration
    {
        internal DockablePaneRegistration(string title, DockablePaneProviderData data)
        {
            Title = title;
            IsShown = data.VisibleByDefault;
        }

        internal string Title { get; }
        internal bool IsShown { get; set; }
    }

    public class DockablePane
    {
        private readonly DockablePaneRegistration _registration;
        private bool _builtInShown = true;

        private DockablePane(DockablePaneRegistration registration) { _registration = registration; }

        internal static DockablePane For(IDictionary<DockablePaneId, DockablePaneRegistration> registered, DockablePaneId id)
        {
            if (registered.TryGetValue(id, out var registration)) return new DockablePane(registration);
            if (id == DockablePanes.BuiltInDockablePanes.ProjectBrowser) return new DockablePane(null);
            throw new Exceptions.InvalidOperationException("No dockable pane is registered with this id.");
        }

        public string GetTitle() => _registration?.Title ?? "Project Browser";
        public bool IsShown() => _registration?.IsShown ?? _builtInShown;

        public void Show()
        {
            if (_registration != null) _registration.IsShown = true;
            else _builtInShown = true;
        }

        public void Hide()
        {
            if (_registration != null) _registration.IsShown = false;
            else _builtInShown = false;
        }

    }

    #endregion

    #region Commands

    public enum PostableCommand { CloseInactiveViews, InsertViewsFromFile, LoadAsGroup, LoadFamily }

    public class RevitCommandId : IEquatable<RevitCommandId>
    {
        private RevitCommandId(string name) { Name = name; }

        public string Name { get; }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => new RevitCommandId("ID_" + postableCommand);

        public bool Equals(RevitCommandId other) => !(other is null) && other.Name == Name;
        public override bool Equals(object obj) => Equals(obj as RevitCommandId);
        public override int GetHashCode() => Name.GetHashCode();
    }

    /// <summary>Binds an add-in to a host command; the host raises BeforeExecuted before it runs the command.</summary>
    public class AddInCommandBinding
    {
        public event EventHandler<BeforeExecutedEventArgs> BeforeExecuted;
    }

    #endregion

    #region Dialogs and preview

    public enum TaskDialogResult { None, Cancel, Close, CommandLink1, CommandLink2, CommandLink3 }

    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Cancel = 1, Close = 2 }

    public enum TaskDialogCommandLinkId { CommandLink1, CommandLink2, CommandLink3 }

    /// <summary>A dialog that is never drawn: Show returns the default button.</summary>
    public class TaskDialog
    {
        private readonly Dictionary<TaskDialogCommandLinkId, string> _commandLinks = new Dictionary<TaskDialogCommandLinkId, string>();

        public TaskDialog(string title) { }

        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) => _commandLinks[id] = mainContent;

        public TaskDialogResult Show() => DefaultButton;
    }

    /// <summary>A preview of a view; a plain WPF control that shows nothing.</summary>
    public class PreviewControl : System.Windows.Controls.ContentControl, IDisposable
    {
        public PreviewControl(Document document, ElementId viewId) { }

        public void Dispose() { }
    }

    #endregion
}

namespace Autodesk.Revit.UI.Selection
{

    /// <summary>The current selection: a plain list of element ids.</summary>
    public class Selection
    {
        private List<ElementId> _ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => _ids.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => _ids = elementIds.ToList();

        /// <summary>
        /// Nobody picks here: the point is the origin of the active view's plane, which is the model's
        /// origin for every view of the stand-in (views have no placement).
        /// </summary>
        public XYZ PickPoint() => XYZ.Zero;
    }
}
