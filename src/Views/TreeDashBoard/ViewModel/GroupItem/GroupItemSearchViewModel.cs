/*
 * Group entry for the search box. It keeps the query text and a canceled flag, and mirrors the
 * busy state of a content model supplied by a factory. The factory runs on the first read of
 * ContentModel.Value. Its result is subscribed so that later IsBusy changes on it are copied to
 * this object, and the Cancel command clears the query.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using FTM.Shared.Interfaces;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.GroupItem
{
    public class GroupItemSearchViewModel : GroupItemBaseViewModel, IHasBusyState
    {
        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;

                // Every assignment clears the canceled flag, including the empty text set in the
                // constructor.
                Canceled = false;

                RaisePropertyChanged("SearchText");
            }
        }

        public bool IsBusy
        {
            get { return Get<bool>("IsBusy"); }
            private set { Set(value, "IsBusy"); }
        }

        public bool Canceled
        {
            get { return Get<bool>("Canceled"); }
            private set { Set(value, "Canceled"); }
        }

        public ICommand Cancel
        {
            get
            {
                // Uses the command returned by Get when there is one; otherwise CreateCommand
                // builds one under the name Cancel.
                return Get<ICommand>()
                       ?? CreateCommand(
                           () =>
                           {
                               Canceled = true;
                               SearchText = string.Empty;
                           },
                           "Cancel");
            }
        }

        public GroupItemSearchViewModel(Func<UpdatableViewModel> contentModelFactory)
        {
            SearchText = string.Empty;
            ContentModel = new Lazy<UpdatableViewModel>(() =>
            {
                var contentModel = contentModelFactory();
                contentModel.PropertyChanged += ContentModel_PropertyChanged;
                return contentModel;
            });
        }

        private void ContentModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores senders that do not implement IHasBusyState and properties other than
            // IsBusy.
            if (!(sender is IHasBusyState contentModel))
                return;

            if (e.PropertyName == "IsBusy")
            {
                IsBusy = contentModel.IsBusy;
            }
        }
    }
}
