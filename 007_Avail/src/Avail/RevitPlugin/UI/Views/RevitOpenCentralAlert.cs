using Autodesk.Revit.DB;
using AVAIL.UI.Core.Controls;
using System.Windows;
using System.Windows.Controls;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for RevitOpenCentralAlert.xaml
    /// </summary>
    public partial class RevitOpenCentralAlert : DialogBase
    {
        private string _filename = string.Empty;
        private ModelPath? _modelPath;
        private bool _isCancelled;
        private OpenCentralOption _openCentralOption;
        private bool _isCentralAvailable;

        /// <summary>
        /// The dialog starts on Detach. IsCentralAvailable takes the negation of modelPath.Empty, so a
        /// null modelPath throws here.
        /// </summary>
        public RevitOpenCentralAlert(string filename, ModelPath? modelPath)
        {
            InitializeComponent();
            this.DataContext = this;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Filename = filename;
            _openCentralOption = OpenCentralOption.Detach;
            _modelPath = modelPath;
            _isCentralAvailable = !modelPath.Empty;
            this.DetachButton.IsChecked = true; //Default to the safest option
            this.Topmost = true;
        }

        public bool IsCancelled
        {
            get => _isCancelled;
            set => this.Set(ref this._isCancelled, value);
        }
        public OpenCentralOption OpenCentralOption
        {
            get => _openCentralOption;
            set => this.Set(ref this._openCentralOption, value);
        }
        public string Filename
        {
            get => this._filename;
            set => this.Set(ref this._filename, value);
        }
        public bool IsCentralAvailable
        {
            get => this._isCentralAvailable;
            set => this.Set(ref this._isCentralAvailable, value);
        }

        /// <summary>
        /// The Cancel radio button stores Cancel in OpenCentralOption and sets IsCancelled.
        /// Read IsCancelled or DialogResult rather than this property.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton button)
            {
                if (button.Tag is OpenCentralOption centralOption)
                {
                    IsCancelled = centralOption == OpenCentralOption.Cancel;
                    OpenCentralOption = centralOption;
                }
            }
        }
        /// <summary>
        /// DialogResult is true only when the stored option is not Cancel. Choosing Cancel
        /// therefore leaves DialogResult unset when OK is pressed.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (OpenCentralOption != OpenCentralOption.Cancel)
            {
                this.DialogResult = true;
            }
            this.Close();
        }
    }
}
