namespace MyFamily.Shared
{
    /// <summary>The text of a fact (plain or RTF) as a value.</summary>
    public class Text
    {
        public Text(string value)
        {
            Value = value ?? string.Empty;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
