using System;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared.Controls
{
    /// <summary>A date box: the typed text is read as a Date; a text that is no date, or a doubtful one, shows the icon and raises ErrorStatusUpdated.</summary>
    public class DateWithIconControl : TextWithIconControl
    {
        private IDate _date;

        public DateWithIconControl()
            : base(new System.Windows.Forms.TextBox())
        {
        }

        public event EventHandler<EventArgs<DateParseError>> ErrorStatusUpdated;

        /// <summary>The date typed; null when the box is empty or holds no date.</summary>
        public IDate Date
        {
            get => _date;
            set
            {
                _date = value;
                TextBox.Text = value?.ToString() ?? string.Empty;
                NonCriticalParseError = null;
                SetProblem(null);
            }
        }

        public string DateString
        {
            get => TextBox.Text;
            set
            {
                TextBox.Text = value ?? string.Empty;
                OnTextCommitted();
            }
        }

        /// <summary>The doubt about the date typed (a date to come), which leaves it usable.</summary>
        public DateParseError NonCriticalParseError { get; set; }

        /// <summary>The person whose fact the date is (null for a person not yet in the tree).</summary>
        public IPerson Person { get; set; }

        protected override void OnTextCommitted()
        {
            MyFamily.Shared.Date date = MyFamily.Shared.Date.Parse(TextBox.Text, out DateParseError error);
            _date = error != null && error.Critical ? null : date;
            NonCriticalParseError = error != null && !error.Critical ? error : null;
            SetProblem(error?.Message);
            if (error != null)
                ErrorStatusUpdated?.Invoke(this, new EventArgs<DateParseError>(error));
        }
    }
}
