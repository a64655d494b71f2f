/*
 * Describes a window to be opened at run time: its title, state, hosted content, icon and size,
 * all bindable.
 */
using System;
using System.Windows;

namespace Avail.UI.ViewModels
{
    public class NewWindowViewModel : ViewModelBase
    {
        public string Title
        {
            get => _title;
            set => Set(ref _title, value);
        }

        public WindowState State
        {
            get => _windowState;
            set => Set(ref _windowState, value);
        }

        public object ContentControl
        {
            get => _contentControl;
            set => Set(ref _contentControl, value);
        }

        public Object Icon
        {
            get => _icon;
            set => Set(ref _icon, value);
        }

        public double Height
        {
            get => _height;
            set => Set(ref _height, value);
        }

        public double Width
        {
            get => _width;
            set => Set(ref _width, value);
        }
        private string _title = string.Empty;
        private WindowState _windowState;
        private object _contentControl;
        private object _icon;
        private double _height;
        private double _width;

        /// <summary>
        /// The parameterless form leaves Height and Width at 0, Title empty and State at
        /// WindowState.Normal.
        /// </summary>
        public NewWindowViewModel() { }

        /// <summary>
        /// Writes the fields directly, so no change notifications are raised during construction;
        /// unless given, the size is 800 high by 1200 wide and the icon stays null.
        /// </summary>
        public NewWindowViewModel(object control, string title, double height = 800.0, double width = 1200.0, object icon = null) : this()
        {
            _contentControl = control;
            _title = title;
            _icon = icon;
            _height = height;
            _width = width;
        }
    }
}
