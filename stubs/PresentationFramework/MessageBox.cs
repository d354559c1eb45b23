// Stand-in for WPF's message box (System.Windows.MessageBox in PresentationFramework), which
// Mono does not have. It holds the members WebAuto calls and shows the Windows Forms message box.
using WinForms = System.Windows.Forms;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        YesNo = 4
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Yes = 6,
        No = 7
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var buttons = button == MessageBoxButton.YesNo ? WinForms.MessageBoxButtons.YesNo : WinForms.MessageBoxButtons.OK;
            switch (WinForms.MessageBox.Show(messageBoxText, caption, buttons))
            {
                case WinForms.DialogResult.OK: return MessageBoxResult.OK;
                case WinForms.DialogResult.Yes: return MessageBoxResult.Yes;
                case WinForms.DialogResult.No: return MessageBoxResult.No;
                default: return MessageBoxResult.None;
            }
        }
    }
}
