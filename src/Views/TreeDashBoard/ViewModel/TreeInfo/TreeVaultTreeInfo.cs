/*
 * Info panel for a tree vault tree. It builds its CloudPathViewModel from the model's last machine
 * and last file location the first time CloudPath is read, then keeps reusing it.
 */
using System;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo
{
    public class TreeVaultTreeInfo : TreeInfoBase
    { 	
		private readonly Lazy<CloudPathViewModel> _cloudPathViewModel;

        public TreeVaultTreeInfo(ITreeVaultTreeInfoModel modelBase) : base(modelBase)
        {
            _cloudPathViewModel = new Lazy<CloudPathViewModel>(() => new CloudPathViewModel(modelBase.LastMachine, modelBase.LastFileLocationUri));
        }

        public CloudPathViewModel CloudPath
        {
            get { return _cloudPathViewModel.Value; }
        }
    }
}
