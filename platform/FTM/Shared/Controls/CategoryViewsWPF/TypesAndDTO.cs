namespace FTM.Shared.Controls.CategoryViewsWPF
{
    /// <summary>The types the category editors pass to their callers.</summary>
    public static class TypesAndDTO
    {
        /// <summary>What a held-back category edit does.</summary>
        public enum ActionTypes
        {
            /// <summary>Adds a category to the tree.</summary>
            AddCategory,

            /// <summary>Takes a category out of the tree, and off every record that has it.</summary>
            DeleteCategory,

            /// <summary>Sets the categories of the record being edited; dropped when the edit is cancelled.</summary>
            UpdateEntryID
        }
    }
}
