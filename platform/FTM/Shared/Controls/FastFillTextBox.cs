using System;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>The word being typed in a fast-fill box, and how a suggestion for it becomes the box's whole text.</summary>
    public class FastFillInfo
    {
        private readonly string _before;

        public FastFillInfo(string text)
        {
            int start = text.LastIndexOf(' ') + 1;
            _before = text.Substring(0, start);
            FillPart = text.Substring(start);
        }

        public string FillPart { get; }

        public string CreateFillSuggestion(string word) => _before + word;
    }

    /// <summary>
    /// A text box that completes the word being typed: ReadyForFastFill asks the owner for suggestions (it sets
    /// AutoCompleteCustomSource) each time the text grows at its end.
    /// </summary>
    public class FastFillTextBox : TextBox
    {
        private int _length;

        public FastFillTextBox()
        {
            AutoCompleteMode = AutoCompleteMode.Suggest;
            AutoCompleteSource = AutoCompleteSource.CustomSource;
        }

        public event EventHandler<EventArgs<FastFillInfo>> ReadyForFastFill;

        protected override void OnTextChanged(EventArgs e)
        {
            bool grew = Text.Length > _length && SelectionStart == Text.Length && !Text.EndsWith(" ");
            _length = Text.Length;
            if (grew)
                ReadyForFastFill?.Invoke(this, new EventArgs<FastFillInfo>(new FastFillInfo(Text)));
            base.OnTextChanged(e);
        }
    }
}
