/*
 * A base view model for a side panel entry, holding its content, display text, region and panel
 * modes, and type. Only Visibility, IsSelected and IsStatic raise change notices; the other
 * settable properties are plain auto-properties. ExpandVisibility, HelpVisibility and
 * DevToolsVisibility are computed on each read. VerifyCanClose lets LensBrowser or
 * MassTagEditorView content decide whether the panel may close, and allows closing for anything
 * else.
 */
using System.Windows;
using Avail.UI.Controls;
using Hydrogen.Net.Services;
using AVAIL.Infrastructure;
using Avail.UI.Lenses;
using Avail.UI.Views;

namespace Avail.UI.ViewModels
{
    public class SidePanelItemViewModel : ViewModelBase
    {
        private Visibility _visibility = Visibility.Collapsed;
        private bool _isSelected;
        private bool _isStatic;

        public object Content { get; set; }

        public string Icon { get; set; }

        public string Tooltip { get; set; }

        public string Text { get; set; }

        public MainRegionMode MainRegionModes { get; set; }

        public string HelpUrl { get; set; }

        public SidePanelMode SidePanelMode { get; set; }

        public SidePanelViewMode DefaultViewMode { get; set; }

        public SidePanelViewMode AvailableViewModes { get; set; }

        public SidePanelType Type { get; set; }

        public Visibility Visibility
        {
            get => _visibility;
            set
            {
                Set(ref _visibility, value);
            }
        }

        public Visibility ExpandVisibility
        {
            get
            {
                // A flags test, so expand shows for any mask that includes Half and hides for one
                // without it.
                var viewModeSupported = (AvailableViewModes & SidePanelViewMode.Half) == SidePanelViewMode.Half;
                
                return viewModeSupported ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility HelpVisibility
        {
            // Help shows only for lens panels.
            get => Type != SidePanelType.Lens ? Visibility.Collapsed : Visibility.Visible;
        }

        public Visibility DevToolsVisibility
        {
            get
            {
                // Always collapsed, whatever the panel type.
                return Visibility.Collapsed;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public bool IsStatic
        {
            get { return _isStatic; }
            set { Set(ref _isStatic, value); }
        }

        /// <summary>
        /// Virtual, and LensSidePanelItemViewModel overrides it to check only LensBrowser content.
        /// </summary>
        public virtual bool VerifyCanClose()
        {
            var allowClose = true;

            switch (Content)
            {
                case LensBrowser view:
                {
                    allowClose = view.CanClose;
                    break;
                }
                case MassTagEditorView view:
                {
                    allowClose = view.CanClose;
                    break;
                }
            }

            return allowClose;
        }
    }
    
}
