namespace AVAIL.UI.Core.Windows32
{
    /// <summary>
    /// Win32 window message numbers.
    /// </summary>
    public enum WindowsMessages
    {
        WM_MOUSEHOVER = 0x02A1,
    }
}
