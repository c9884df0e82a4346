using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using MyFamily.Shared;
using MyFamily.Shared.DataChecker;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// A name box: the typed name is read as a PersonName with its fixes (title and nickname facts) when the box is left,
    /// and NameChanged tells of a new name. A name that looks wrong shows the icon.
    /// </summary>
    public class PersonNameWithIconControl : TextWithIconControl
    {
        private PersonName _name;
        private string _taken = string.Empty;

        public PersonNameWithIconControl()
            : base(new FastFillTextBox())
        {
        }

        public event EventHandler NameChanged;

        public FastFillTextBox FastFillBox => (FastFillTextBox)TextBox;

        /// <summary>An empty box is a valid (null) name; otherwise the icon asks for a name.</summary>
        public bool AllowEmptyName { get; set; }

        /// <summary>A name whose surname marks are wrong is also told in a message box.</summary>
        public bool AutoShowErrorDialog { get; set; }

        /// <summary>The fixes are taken as they are found, without asking (the box never asks).</summary>
        public bool IgnorePromptMeSettings { get; set; }

        /// <summary>NameChanged is raised for a name with wrong surname marks too.</summary>
        public bool PublishNameChangedOnError { get; set; }

        /// <summary>The name typed; null for an empty box.</summary>
        public PersonName PersonName
        {
            get => _name;
            set
            {
                _name = value;
                _taken = TextBox.Text = value?.ToString() ?? string.Empty;
                FixesToMake = new Dictionary<FactTypeID, string>();
                ParseError = NameParseError.None;
                SetProblem(null);
            }
        }

        public string PersonNameString
        {
            get => TextBox.Text;
            set
            {
                TextBox.Text = value ?? string.Empty;
                OnTextCommitted();
            }
        }

        /// <summary>The facts to add with the name: what its fixes took out of it.</summary>
        public Dictionary<FactTypeID, string> FixesToMake { get; private set; } = new Dictionary<FactTypeID, string>();

        public NameParseError ParseError { get; private set; }

        public void SetImprobableNameError(ImprobableName reason, string message)
        {
            SetProblem(message);
        }

        protected override void OnTextCommitted()
        {
            if (TextBox.Text == _taken)
                return;
            _taken = TextBox.Text;
            _name = PersonName.Parse(_taken, out Dictionary<FactTypeID, string> fixes, out NameParseError error);
            FixesToMake = fixes;
            ParseError = error;
            string problem = error != NameParseError.None ? string.Format(GlobalStrings.NameSurnameMarks, _name)
                : _name == null && !AllowEmptyName ? GlobalStrings.NameEmpty : null;
            SetProblem(problem);
            if (AutoShowErrorDialog && error != NameParseError.None)
                MessageBox.Show(this, problem, GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            if (error == NameParseError.None || PublishNameChangedOnError)
                NameChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
