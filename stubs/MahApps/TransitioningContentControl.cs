// Plain stand-in for MahApps.Metro's TransitioningContentControl (a content control of the
// MahApps.Metro WPF library that animates content changes). The stand-in shows new content at once.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class TransitioningContentControl : ContentControl
    {
    }
}
