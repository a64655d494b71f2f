using AVAIL.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace Avail.UI.ViewModels
{
  /// <summary>
  /// Index steps view model for creation wizard.
  /// </summary>
  public class CreationWizardStepViewModel : IndexStepsViewModel
  {
    #region Properties
    /// <summary>
    /// The back button visibility.
    /// </summary>
    public Visibility BackButtonVisibility { get; private set; }

    /// <summary>
    /// The control.
    /// </summary>
    public UserControl Control { get; private set; }
    /// <summary>
    /// The control must implement IValidator, otherwise the cast throws.
    /// </summary>
    public bool HasError()
    {
      return ((IValidator)Control).HasError();
    }

    /// <summary>
    /// The next text.
    /// </summary>
    public string NextText { get; private set; }

    /// <summary>
    /// The next button visibility.
    /// </summary>
    public Visibility NextButtonVisibility { get; private set; }
    public Visibility DoneButtonVisibility { get; private set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CreationWizardStepViewModel"/> class.
    /// </summary>
    /// <param name="stepNum">
    /// The step number.
    /// </param>
    /// <param name="stepName">
    /// The step name.
    /// </param>
    /// <param name="control">
    /// The control.
    /// </param>
    /// <param name="backbuttonVisibility">
    /// The back button visibility.
    /// </param>
    /// <param name="nextButtonVisibility">
    /// The next button visibility.
    /// </param>
    /// <param name="doneButtonVisibility">
    /// The done button visibility.
    /// </param>
    public CreationWizardStepViewModel(
      CreationStepsEnum stepNum,
      string stepName,
      UserControl control,
      bool backbuttonVisibility = true,
      bool nextButtonVisibility = true,
      bool doneButtonVisibility = false) : base(stepName, (int)stepNum + 1)
    {
      // Hidden rather than Collapsed keeps the space, so the other buttons do not move between
      // steps.
      BackButtonVisibility = backbuttonVisibility ? Visibility.Visible : Visibility.Hidden;
      NextButtonVisibility = nextButtonVisibility ? Visibility.Visible : Visibility.Hidden;
      DoneButtonVisibility = doneButtonVisibility ? Visibility.Visible : Visibility.Hidden;
      Control = control;
    }

    #endregion
  }


}
