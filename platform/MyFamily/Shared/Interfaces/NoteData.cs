namespace MyFamily.Shared.Interfaces
{
    public enum NoteType
    {
        Note,
        ResearchNote
    }

    /// <summary>The values of a note not in the tree (a note of a merge).</summary>
    public class NoteData
    {
        public NoteData(NoteType type, string text, bool isPrivate)
        {
            Type = type;
            Text = text;
            IsPrivate = isPrivate;
        }

        public NoteType Type { get; }

        public string Text { get; set; }

        public bool IsPrivate { get; }
    }
}
