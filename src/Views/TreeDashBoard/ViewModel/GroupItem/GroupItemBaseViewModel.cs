/*
 * Base class for dashboard group entries. It holds a selectable flag that starts as true, an alert
 * flag, and a lazily built content model that group-specific subclasses assign.
 */
using System;
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.GroupItem
{
    public class GroupItemBaseViewModel: ViewModelBase
    {
        private bool _isSelectable;

        protected GroupItemBaseViewModel()
        {
            _isSelectable = true;
        }
        public bool IsSelectable
        {
            get { return _isSelectable; }
            set
            {
                _isSelectable = value;
                RaisePropertyChanged(nameof(IsSelectable));
            }
        }
        
        public bool HasAlert
        {
            get { return Get<bool>("HasAlert"); }
            set { Set(value, "HasAlert"); }
        }

        public Lazy<UpdatableViewModel> ContentModel { get; set; }

        /// <summary>
        /// Forwards the refresh only to a content model that already exists, so a refresh never
        /// forces the lazy factory to run. A null ContentModel is skipped.
        /// </summary>
        public void Update()
        {
            if(ContentModel?.IsValueCreated ?? false)
                ContentModel.Value.Update();
        }
    }
}
