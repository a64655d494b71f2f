/*
 * Topmost dialog that asks how a model file should be opened, bound to its own properties for the
 * file name, the chosen open option and whether a central model path exists. It starts with Detach
 * chosen, and the radio buttons change the option through their Tag. OK closes the dialog with a
 * true result when an option other than None is chosen.
 */
using AVAIL.UI.Core.Controls;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;

namespace Avail.RevitPlugin.UI.Views
{
    /// <summary>
    /// Interaction logic for RevitOpenCentralAlert.xaml
    /// </summary>
    public partial class RevitOpenCentralAlert : DialogBase
    {
        private string _filename = string.Empty;
        private ModelPath _modelPath = null;
        private bool _isCancelled;
        private OpenCentralOption _openCentralOption;
        private bool _isCentralAvailable;
        public bool IsCancelled { get => _isCancelled; set => Set(ref _isCancelled, value); }        
        public OpenCentralOption OpenCentralOption { get => _openCentralOption; set => Set(ref _openCentralOption, value); }
        public string Filename { get => _filename; set => Set(ref _filename, value); }
        public bool IsCentralAvailable { get => _isCentralAvailable; set => Set(ref _isCentralAvailable, value); }
        public RevitOpenCentralAlert(string filename, ModelPath modelPath)
        {
            InitializeComponent();
            DataContext = this;

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Values are set through the properties here, so property-change notifications fire
            // during construction.
            Filename = filename;
            OpenCentralOption = OpenCentralOption.Detach;
            _modelPath = modelPath;            
            // IsCentralAvailable is set from ModelPath.Empty, so it is true when the path is
            // not empty.
            IsCentralAvailable = !modelPath.Empty;
            // Checks the radio button that matches the Detach default set above.
            DetachButton.IsChecked = true;
            Topmost = true;
        }        
        /// <summary>
        /// Only radio buttons whose Tag holds an OpenCentralOption change the choice; a None tag is
        /// ignored and the previous option stays.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton)
            {
                if (radioButton.Tag is OpenCentralOption openCentralOption)
                {
                    if (openCentralOption != OpenCentralOption.None)
                    {
                        OpenCentralOption = openCentralOption;
                    }
                }
            }
        }
        /// <summary>
        /// When the option is None, DialogResult is left unset and ShowDialog returns false.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (OpenCentralOption != OpenCentralOption.None)
            {
                DialogResult = true;
            }
            this.Close();
        }
    }
}
