using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using FTM.Shared;
using FTM.UI.Common.PeopleCollection.Views;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection.ViewModels
{
    /// <summary>The saved lists of people of the tree, to pick one (SavedListsCombobox); SelectedItemChanged tells the list picked.</summary>
    public class SavedListsVM : INotifyPropertyChanged
    {
        private readonly IDataService _data;
        private readonly IPeopleFilterSupport _filterSupport;
        private FilterItem _selectedFilter;

        /// <param name="filterSupport">Shows the people of a list.</param>
        /// <param name="withAllPeople">Puts an "All people" item (no saved list) first.</param>
        public SavedListsVM(IDataService data, IPeopleFilterSupport filterSupport, bool withAllPeople)
        {
            _data = data;
            _filterSupport = filterSupport;
            if (withAllPeople)
            {
                Filters.Add(new FilterItem { FilterTitle = "All people" });
            }

            foreach (var group in data.DynamicFilter.GetGroups())
            {
                Filters.Add(new FilterItem { FilterTitle = group.Value, FilterGroupId = group.Key });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action<EventArgs<FilterItem>> SelectedItemChanged;

        public ObservableCollection<FilterItem> Filters { get; } = new ObservableCollection<FilterItem>();

        /// <summary>The saved lists among the items.</summary>
        public IEnumerable<FilterItem> RealDataFilter => Filters.Where(filter => filter.FilterGroupId > 0);

        public bool HasFilters => RealDataFilter.Any();

        /// <summary>The tree is shown privatized (read-only), so the people of a list are not shown.</summary>
        public bool Privatized { get; set; }

        public bool CanShowList => !Privatized && _selectedFilter?.FilterGroupId > 0;

        public FilterItem SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                if (_selectedFilter == value)
                {
                    return;
                }

                _selectedFilter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedFilter)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanShowList)));
                SelectedItemChanged?.Invoke(new EventArgs<FilterItem>(value));
            }
        }

        /// <summary>Shows the people of the list picked in the people filter dialog.</summary>
        public void ShowSelectedList()
        {
            if (CanShowList)
            {
                var ids = _data.DynamicFilter.GetPersonsForGroup(_selectedFilter.FilterGroupId).Select(id => (int)id).ToList();
                _filterSupport.ShowPeopleFilterDialog(ids, new PeopleCollectionListView.ChangedFilterItem(_selectedFilter.FilterTitle, ids, ids.Count), out _);
            }
        }
    }
}
