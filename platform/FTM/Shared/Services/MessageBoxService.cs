using System;

namespace FTM.Shared.Services
{
    /// <summary>The parts of the program's message boxes.</summary>
    public class MessageBoxService
    {
        /// <summary>The picture a message box shows beside its message.</summary>
        public enum Image
        {
            Information,
            Warning,
            Tree
        }

        /// <summary>A button of a message box: its text, where it sits and what it does when clicked (the box then closes).</summary>
        public class ButtonInfo
        {
            public enum HorizontalAlignment
            {
                Left,
                Center,
                Right
            }

            public ButtonInfo(string text, Action click, HorizontalAlignment alignment)
            {
                Text = text;
                Click = click;
                Alignment = alignment;
            }

            public string Text { get; }

            public Action Click { get; }

            public HorizontalAlignment Alignment { get; }
        }
    }
}
