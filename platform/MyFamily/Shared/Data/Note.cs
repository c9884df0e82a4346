using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared.Data
{
    /// <summary>A note made from its values (NoteData), of the owner given (none for a note of a merge).</summary>
    public class Note : INote
    {
        private readonly NoteData _data;

        public Note(object owner, NoteData data)
        {
            Owner = owner;
            _data = data;
        }

        public object Owner { get; }

        public NoteID ID => 0;

        public string Text
        {
            get => _data.Text;
            set => _data.Text = value;
        }

        public override string ToString() => Text;
    }
}
