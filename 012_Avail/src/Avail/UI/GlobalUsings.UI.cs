// The shared UI framework (controls, view model bases, commands, visual tree extensions) is
// AVAIL.UI.Core's; the views and view models name it without a namespace.
global using AVAIL.UI.Core.Commands;
global using AVAIL.UI.Core.Controls;
global using AVAIL.UI.Core.Extensions;
global using AVAIL.UI.Core.ViewModels;
global using ContentViewModel = Avail.UI.ViewModels.ContentViewModel;
global using ListSort = AVAIL.UI.Core.Enums.ListSort;
global using AVAIL.UI.Core.Helpers;
global using Avail.UI.Extensions;
global using Avail.UI.Helpers;
