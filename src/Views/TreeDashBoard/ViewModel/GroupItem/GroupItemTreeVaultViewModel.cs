/*
 * Group entry for the tree vault. Its alert flag comes first from a supplied check and later from
 * the content model, which it keeps in sync through PropertyChanged.
 */
using System;
using FTM.Shared;
using FTM.Shared.Interfaces;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.GroupItem
{
    public class GroupItemTreeVaultViewModel: GroupItemViewModel
    {
        protected GroupItemTreeVaultViewModel()
        {
        }
           
        public GroupItemTreeVaultViewModel(Func<bool> hasAlertFunc, Func<UpdatableViewModel> contentModelFactory)
        {
            Name = GlobalStrings.TreeVault;
            ImageResource = TreeVaultKey;
            ContentModel = new Lazy<UpdatableViewModel>(() =>
            {
                var contentModel = contentModelFactory();
                contentModel.PropertyChanged += ContentModel_PropertyChanged;
                // When the content model is first built, its own alert state replaces the initial
                // value. Models without IHasAlertState give false.
                HasAlert = (contentModel as IHasAlertState)?.HasAlert ?? false;
                return contentModel;
            });

            // Runs before the lazy factory can, so this value shows until ContentModel.Value is
            // read. A null check gives false.
            HasAlert = hasAlertFunc?.Invoke() ?? false;
        }

        private void ContentModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is IHasAlertState contentModel))
                return;

            if (e.PropertyName == "HasAlert")
            {
                HasAlert = contentModel.HasAlert;
            }
        }
    }
}
