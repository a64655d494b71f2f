/*
 * Exposes one step of the indexing flow, its label and step number, as bindable properties set
 * once from the constructor.
 */
namespace Avail.UI.ViewModels
{
	public class IndexStepsViewModel : ViewModelBase
	{
		#region FIELDS
		private string _stepName = string.Empty;
		private int _stepNum;
		#endregion
		#region Properties
		public string StepName
		{
			get { return _stepName; }
			set { Set(ref _stepName, value, "StepName"); }
		}

		public int StepNum
		{
			get { return _stepNum; }
			set { Set(ref _stepNum, value, "StepNum"); }
		}
		#endregion

		public IndexStepsViewModel(string name, int num)
		{
			StepName = name;
			StepNum = num;
		}
	}
}
