using System.Windows.Forms;

namespace WebAuto.UserControls
{
    /// <summary>
    /// A RichTextBox that also tells where the caret is: line and column count from 1, positions
    /// are character indexes from 0.
    /// </summary>
    public class RicherTextBox : RichTextBox
    {
        public int CurrentLine
        {
            get { return GetLineFromCharIndex(SelectionStart) + 1; }
        }

        public int CurrentColumn
        {
            get { return SelectionStart - GetFirstCharIndexOfCurrentLine() + 1; }
        }

        public int CurrentPosition
        {
            get { return SelectionStart; }
        }

        public int SelectionEnd
        {
            get { return SelectionStart + SelectionLength; }
        }
    }
}
