namespace Avail.UI.Controls
{
    /// <summary>
    /// A colour shown as its text ("#rrggbb") that is edited in place like an EditableTextBlock.
    /// </summary>
    public class EditableColorPicker : EditableTextBlock
    {
    }
}
