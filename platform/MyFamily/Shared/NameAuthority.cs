namespace MyFamily.Shared
{
    /// <summary>Reads person names as the user types them ("John /Smith/ Jr.").</summary>
    public class NameAuthority
    {
        /// <summary>The name read from the text; its ToString() is the display name.</summary>
        public PersonName ParseName(string text)
        {
            return PersonName.Parse(text, out _, out _);
        }
    }
}
