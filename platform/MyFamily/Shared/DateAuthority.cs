using System;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    /// <summary>A text that is no date, as DateAuthority tells it.</summary>
    public class DateParseEventArgs : EventArgs
    {
        public DateParseEventArgs(string text, DateParseError error)
        {
            Text = text;
            Error = error;
        }

        public string Text { get; }

        public DateParseError Error { get; }
    }

    public class DateParseException : Exception
    {
        public DateParseException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Reads dates as the user types them; ParseFailure tells of a text that is no date (ParseDate then throws).</summary>
    public class DateAuthority
    {
        public event EventHandler<DateParseEventArgs> ParseFailure;

        /// <summary>The date of the text (null for an empty text).</summary>
        public IDate ParseDate(string text)
        {
            var date = Date.Parse(text, out DateParseError error);
            if (error != null && error.Critical)
            {
                ParseFailure?.Invoke(this, new DateParseEventArgs(text, error));
                throw new DateParseException(error.Message);
            }
            return date;
        }
    }
}
