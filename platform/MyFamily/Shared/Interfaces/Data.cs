using System;

namespace MyFamily.Shared.Interfaces
{
    /// <summary>What a new person is made of; also what is left of a deleted one.</summary>
    public class PersonData
    {
        public string Name { get; set; }

        public Sex Sex { get; set; }
    }

    /// <summary>What a new task is made of; also what is left of a deleted one.</summary>
    public class TaskData
    {
        public string Text { get; set; }

        /// <summary>0 high, 1 medium, 2 low.</summary>
        public int Priority { get; set; } = 1;

        public DateTime? DueDate { get; set; }

        public bool Complete { get; set; }
    }

    /// <summary>What a new media record is made of; also what is left of a deleted one.</summary>
    public class MediaData
    {
        public string Filename { get; set; }

        public string Caption { get; set; }
    }
}
