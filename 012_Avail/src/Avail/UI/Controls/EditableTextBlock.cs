using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Avail.UI.Controls
{
    /// <summary>
    /// Shows a text; in edit mode it shows a text box for it instead. Enter or leaving the box
    /// ends edit mode and keeps the text, Escape ends it and restores the text from before.
    /// </summary>
    public class EditableTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsInEditModeProperty =
            DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(EditableTextBlock),
                new PropertyMetadata(false, OnIsInEditModeChanged));

        private readonly TextBlock _textBlock = new TextBlock();
        private readonly TextBox _textBox = new TextBox();
        private string _textBeforeEdit;

        public EditableTextBlock()
        {
            _textBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(Text)) { Source = this });
            _textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            _textBox.KeyDown += TextBox_KeyDown;
            _textBox.LostFocus += (s, e) => IsInEditMode = false;
            Content = _textBlock;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (EditableTextBlock)d;
            if ((bool)e.NewValue)
            {
                control._textBeforeEdit = control.Text;
                control.Content = control._textBox;
                control._textBox.Focus();
                control._textBox.SelectAll();
            }
            else
            {
                control.Content = control._textBlock;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                IsInEditMode = false;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Text = _textBeforeEdit;
                IsInEditMode = false;
                e.Handled = true;
            }
        }
    }
}
