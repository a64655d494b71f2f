/*
 * Shows a progress dialog that a caller drives from its own loop on the UI thread. Each Update
 * call shows the current file name, advances Progress and pumps pending window messages. The
 * caller polls IsCancelled, which the Cancel button sets, to decide whether to stop. Refresh and
 * the deactivation handler keep the dialog in front of other windows.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using AVAIL.UI.Core.Controls;


namespace Avail.RevitPlugin.UI.Views;

/// <summary>
/// Interaction logic for ProgressDialogView.xaml
/// </summary>
public partial class ProgressDialogView : DialogBase
{
    private int _progress;
    private string? _fileName;
    private bool _isCancelled;
    private int _maxProgress = 100;
    public ProgressDialogView(int maxProgress)
    {
        InitializeComponent();
        this.MaxProgress = maxProgress;
        // Binding to itself lets the view read Progress, MaxProgress and FileName straight from
        // this object.
        this.DataContext = this;
        this.IsCancelled = false;
        this.WindowStartupLocation=System.Windows.WindowStartupLocation.CenterOwner;
    }
    public ProgressDialogView(int maxProgress, UserControl hostVisual) : this(maxProgress)
    {
        this.Left = SystemParameters.WorkArea.Right - this.Width - 16;  // 16 pixels from right edge
        this.Top = SystemParameters.WorkArea.Bottom - this.Height - 40; // 40 pixels from bottom edge
    }

    public bool IsCancelled
    {
        get => _isCancelled;
        set=> this.Set(ref this._isCancelled, value);
    }
    public int Progress
    {
        get => this._progress;
        set => this.Set(ref this._progress, value);
    }
    public int MaxProgress
    {
        get => this._maxProgress;
        set => this.Set(ref this._maxProgress, value);
    }
    public string? FileName
    {
        get => this._fileName;
        set => this.Set(ref this._fileName, value);
    }
    /// <summary>
    /// With maxProgress 10, ten calls at the default increment of 1 bring Progress to 10. If the
    /// name cannot be parsed as a path, the raw string is shown instead.
    /// </summary>
    public void Update(string fileName, int progressIncrement = 1)
    {
        try
        {
            this.FileName = Path.GetFileNameWithoutExtension(fileName);
        }
        catch
        {
            this.FileName = fileName;
        }

        this.Progress += progressIncrement;
        this.Refresh();
    }
    public void Refresh()
    {
        // DoEvents runs queued messages, so the bar repaints and a Cancel click is handled before
        // the caller's loop goes on.
        System.Windows.Forms.Application.DoEvents();
        this.Activate();
        this.Topmost = true;
    }

    /// <summary>
    /// Sets Topmost again whenever focus leaves the dialog, so it stays above other windows.
    /// </summary>
    private void Window_Deactivated(object sender, EventArgs e)
    {
        ((Window)sender).Topmost = true;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        this.IsCancelled = true;
    }
}
