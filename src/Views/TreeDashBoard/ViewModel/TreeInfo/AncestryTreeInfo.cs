/*
 * Info panel for an Ancestry tree. It reads sharing, privacy and link status from the model and
 * offers an OpenTree command. Running the command only sets RequestOpenLinked;
 * AncestryTreeDetailViewModel listens for that change and relays it.
 */
using System.Windows;
using FTM.Shared;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using PedigreeTree.Command;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo
{
    public class AncestryTreeInfo : TreeInfoBase
    { 		
		private readonly IAncestryTreeInfoModel _modelBase;
        private bool _requestOpenLinked;

        public AncestryTreeInfo(IAncestryTreeInfoModel modelBase) : base(modelBase)
        {
            _modelBase = modelBase;
            OpenTree = new RelayCommand(OnOpenTree, OnCanOpenTree);
        }

        public int SharedCount
        {
            get { return _modelBase.SharedCount; }
        }

        public bool Private
        {
            get { return _modelBase.Private; }
        }

        public bool Linked
        {
            get { return _modelBase.Linked; }
        }

        public string IsLinkedMessage
        {
            get { return !_modelBase.Linked ? GlobalStrings.FTMTreesNotLinkedToAncestryTree : GlobalStrings.FTMTreesLinkedToThisAncestryTree; }
        }

        public string LinkedTree
        {
            get { return _modelBase.LinkedTree; }
        }

        public bool RequestOpenLinked
        {
            get { return _requestOpenLinked; }
            // The change is raised on every assignment, even when the value stays the same.
            set
            {
                _requestOpenLinked = value;
                RaisePropertyChanged("RequestOpenLinked");
            }
        }

        public System.Windows.Input.ICommand OpenTree { get; set; }

        /// <summary>
        /// The command is enabled only while the model reports the tree as linked.
        /// </summary>
        private bool OnCanOpenTree()
        {
            return Linked;
        }

        private void OnOpenTree()
        {
            RequestOpenLinked = true;
        }
    }
}
