namespace MyFamily.Shared
{
    /// <summary>The value of a fact that holds only a text (an ID, a description).</summary>
    public class Text
    {
        public Text(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
