using System.Collections.Generic;
using FTM.UI.Common.PeopleCollection.Views;

namespace FTM.UI.Common.PeopleCollection
{
    /// <summary>A list of people: a saved list of the tree (FilterGroupId above 0) or one made for the moment.</summary>
    public class FilterItem
    {
        public string FilterTitle { get; set; }

        /// <summary>The saved list's ID in the tree; 0 for a list that is not saved.</summary>
        public long FilterGroupId { get; set; }

        public override string ToString() => FilterTitle;
    }

    /// <summary>What lets a people view filter its people and show the people filter dialog.</summary>
    public interface IPeopleFilterSupport
    {
        /// <summary>Filters the view's people by filterItem (a new one when createNewFilter); true when the list changed.</summary>
        bool FilterPersonList(bool createNewFilter, ref FilterItem filterItem, bool setFilterInIndex, out bool cancelled, bool forceSetSaveButton = false);

        /// <summary>Shows the people filter dialog on sourceFilter (person IDs); the IDs chosen, or null when cancelled.</summary>
        List<int> ShowPeopleFilterDialog(List<int> sourceFilter, PeopleCollectionListView.ChangedFilterItem filter, out bool cancelled, bool forceSetSaveButton = false);

        FilterItem Filter { get; set; }
    }
}
