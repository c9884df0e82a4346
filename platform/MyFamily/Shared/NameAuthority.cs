using System;

namespace MyFamily.Shared
{
    /// <summary>Reads person names as the user types them ("John /Smith/ Jr.").</summary>
    public class NameAuthority
    {
        /// <summary>The name read from the text; its ToString() is the display name.</summary>
        /// <summary>A text that does not read as a name (ParseName then gives what it could read).</summary>
        public event EventHandler ParseFailure;

        public PersonName ParseName(string text)
        {
            var name = PersonName.Parse(text, out _, out NameParseError error);
            if (error != NameParseError.None)
                ParseFailure?.Invoke(this, EventArgs.Empty);
            return name;
        }
    }
}
