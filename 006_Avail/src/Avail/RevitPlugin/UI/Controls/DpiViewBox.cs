using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Avail.RevitPlugin.UI.Helpers;
using Common.Logging;

namespace Avail.RevitPlugin.UI.Controls;

/// <summary>
/// View Control for Dpi Ratio.
/// </summary>
public class DpiViewBox: Viewbox
{
    private static readonly ILog _log = LogManager.GetLogger("Avail.RevitPlugin.UI");

    /// <summary>
    /// DPI Visual Dependency Register
    /// </summary>
    public static readonly DependencyProperty ParentVisualProperty =
        DependencyProperty.RegisterAttached(
            "ParentVisual",
            typeof(Visual),
            typeof(DpiViewBox));

    /// <summary>
    /// Parent Visual
    /// </summary>
    public Visual ParentVisual
    {
        get => (Visual)GetValue(ParentVisualProperty);
        set => SetValue(ParentVisualProperty, value);
    }

    /// <summary>
    /// Default Ctor to attach events.
    /// </summary>
    public DpiViewBox()
    {
        Loaded += Page_Loaded;
    }

    // Subscription to the Loaded event, which makes sure that the Page is indeed
    // created, accessible and actually loaded at the time Resize method is called.
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // The cast throws when ParentVisual is null or not a Page; the catch logs it and the
            // box keeps its initial size.
            var page = (Page)ParentVisual;
            // Subscribed once per Loaded; a second Loaded adds another handler, so Resize then
            // runs twice per size change.
            page.SizeChanged += Page_SizeChanged;
            Resize();
        }
        catch (Exception ex)
        {
            _log.Error(ex);
        }
    }

    // Subscription to the SizeChanged event raised whenever the end user resizes
    // the window so that the function can fit the zoomed content to the new size
    // of the Content canvas.
    private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        Resize();
    }

    // The actual resizing of the Content canvas.
    private void Resize()
    {
        try
        {
            if (ParentVisual == null)
                return;

            // Null while the page is not connected to a presentation source, so there is no device
            // transform to read yet.
            var c = PresentationSource.FromVisual(ParentVisual);
            if (c == null)
                return;

            // M11 and M22 are the horizontal and vertical device scale, e.g. 1.5 at 144 DPI.
            var m = c.CompositionTarget!.TransformToDevice;
            // Dividing by the ratio shrinks the box so scaled output fills the page: a 900 wide
            // page at 1.5 becomes 600.
            var ratioX = RevitApp.RevitVersion <= 2017
                ? m.M11
                : 1.0; //Only do the DPI in older versions of Revit. Set to 1 in newer versions which no longer need DPI scaling
            var ratioY = RevitApp.RevitVersion <= 2017 ? m.M22 : 1.0;

            // ParentVisual is read again here and may have changed since the null check; a
            // non-Page throws and is logged.
            Width = ((Page)ParentVisual).ActualWidth / ratioX;
            Height = ((Page)ParentVisual).ActualHeight / ratioY;
        }
        catch (Exception ex)
        {
            _log.Error(ex);
        }
    }
}
