using FTM.Shared;

namespace FTM.Research.Views
{
    /// <summary>A note of a merge: the tree's note and the one merged in (their texts, or the given ones), one to keep or both.</summary>
    public class MergeNoteControl : MergeTextControl
    {
        private readonly MergeNote _note;

        public MergeNoteControl(MergeNote note)
            : this(note, note.HostNote?.Text, note.ImportNote?.Text)
        {
        }

        public MergeNoteControl(MergeNote note, string hostText, string importText)
            : base(hostText, importText, note.Flag)
        {
            _note = note;
            Title = GlobalStrings.Notes;
            MergeTextModified += (sender, e) => MergeNoteModified?.Invoke(this, new EventArgs<MergeNote>(ResultNote));
        }

        public event System.EventHandler<EventArgs<MergeNote>> MergeNoteModified;

        /// <summary>The note with the user's choice.</summary>
        public MergeNote ResultNote => new MergeNote { Flag = ResultFlag, HostNote = _note.HostNote, ImportNote = _note.ImportNote };
    }
}
