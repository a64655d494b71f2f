/*
 * Declares a resource dictionary type whose constructor adds no behavior.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Avail.UI.Controls
{
  public class DialogBox : ResourceDictionary
  {
    public DialogBox()
    {
    }
  }
}
