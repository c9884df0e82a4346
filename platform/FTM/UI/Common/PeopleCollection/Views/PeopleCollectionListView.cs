using System.Collections.Generic;

namespace FTM.UI.Common.PeopleCollection.Views
{
    /// <summary>The people list view's types that the filter dialogs share (the view itself is not part of this program).</summary>
    public static class PeopleCollectionListView
    {
        /// <summary>A list of people being made or changed in the people filter dialog, not saved yet.</summary>
        public class ChangedFilterItem : FilterItem
        {
            public ChangedFilterItem(string title, List<int> personIds, int count)
            {
                FilterTitle = title;
                PersonIds = personIds;
                Count = count;
            }

            public List<int> PersonIds { get; }

            public int Count { get; }
        }
    }
}
