using System.Linq;
using System.Text.RegularExpressions;
using FTM.Shared.Controls;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// A place box: the typed place is standardized as "Town, County, State, Country" (each part trimmed, empty parts
    /// dropped) when the box is left; the icon tells when the standard form differs from what was typed.
    /// </summary>
    public class PlaceAuthorityTextBox : TextWithIconControl
    {
        private IPlaceName _placeName;

        public PlaceAuthorityTextBox()
            : base(new System.Windows.Forms.TextBox())
        {
        }

        /// <summary>The user may keep the place as typed: PlaceNameString stays as typed, only PlaceName is standardized.</summary>
        public bool AllowIgnore { get; set; }

        /// <summary>While set, texts given through code are taken as they are.</summary>
        public bool Initializing { get; set; }

        /// <summary>The standardized place; null for an empty box.</summary>
        public IPlaceName PlaceName
        {
            get => _placeName;
            set
            {
                _placeName = value;
                TextBox.Text = value?.Text ?? string.Empty;
                SetProblem(null);
            }
        }

        public string PlaceNameString
        {
            get => TextBox.Text;
            set
            {
                TextBox.Text = value ?? string.Empty;
                if (!Initializing)
                    OnTextCommitted();
            }
        }

        protected override void OnTextCommitted()
        {
            string standard = string.Join(", ", TextBox.Text.Split(',').Select(p => Regex.Replace(p.Trim(), @"\s+", " ")).Where(p => p.Length > 0));
            _placeName = standard.Length == 0 ? null : new StandardPlaceName(standard);
            if (!AllowIgnore)
                TextBox.Text = standard;
            SetProblem(standard == TextBox.Text ? null : string.Format(FTM.Shared.GlobalStrings.PlaceStandardized, standard));
        }

        private sealed class StandardPlaceName : IPlaceName
        {
            public StandardPlaceName(string text)
            {
                Text = text;
            }

            public string Text { get; }

            public override string ToString() => Text;
        }
    }
}
