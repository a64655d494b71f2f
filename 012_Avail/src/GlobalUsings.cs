// The presenter framework (IView, IViewModel, IPresenter, PresenterBase) is AVAIL.UI.Core's; the
// sources name it through namespaces that no longer exist.
global using AVAIL.UI.Core;
global using AVAIL.UI.Core.Presenters;
