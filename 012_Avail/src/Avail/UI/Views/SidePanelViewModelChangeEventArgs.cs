/*
 * Carries the side panel's previous and new view mode for a mode-change event; the constructor
 * sets both, and both stay settable afterwards.
 */
using Avail.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Views
{
    public class SidePanelViewModelChangeEventArgs : EventArgs
    {
        public SidePanelViewMode OldMode { get; set; }
        public SidePanelViewMode NewMode { get; set; }

        public SidePanelViewModelChangeEventArgs(SidePanelViewMode oldMode, SidePanelViewMode newMode)
        {
            this.OldMode = oldMode;
            this.NewMode = newMode;
        }
    }
}
