/*
 * An items control with an integer Progress dependency property; a coerce callback clamps each
 * assigned value into 0 to 100 before it is stored, so readers never see an out-of-range number.
 */
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.Controls
{
  public class WizardProgressBar : ItemsControl
  {
    public WizardProgressBar()
    {

    }

    /// <summary>
    /// The default is 0, inside the range, and no change callback is registered.
    /// </summary>
    public static DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(int), typeof(WizardProgressBar), new FrameworkPropertyMetadata(0, null, new CoerceValueCallback(CoerceProgress)));

    /// <summary>
    /// Progress is kept within 0 to 100; for example, 150 is stored as 100 and -5 as 0.
    /// </summary>
    private static object CoerceProgress(DependencyObject target, object value)
    {
      WizardProgressBar val = (WizardProgressBar)target;
      int x = (int)value;
      if (x < 0)
      {
        x = 0;
      }
      else if (x > 100)
      {
        x = 100;
      }
      return x;
    }

    public int Progress
    {
      get
      {
        // Returns the coerced value, so setting 150 reads back 100.
        return (int)GetValue(ProgressProperty);
      }
      set
      {
        SetValue(ProgressProperty, value);
      }
    }

  }
}
