using System;
using System.Windows.Input;
using FTM.Shared.ViewModels;
using FTM.UI.Extra.Sync;

namespace FTM.UI.Extra.BulkDownloadProgressDialog.ViewModels
{
    /// <summary>The download progress view's model: the overall and current step bars that the progress dialog feeds.</summary>
    public class BulkDialogProgressVM : ViewModelBase, IProgressSyncViewModel
    {
        public BulkDialogProgressVM()
        {
            CancelCommand = new RelayCommand(() => CancelAction?.Invoke());
        }

        public string TopText { get => Get<string>(); set => Set(value); }

        public string AncestryMemberTree { get => Get<string>(); set => Set(value); }

        public string FamilyTreeMaker { get => Get<string>(); set => Set(value); }

        public int CurrentTotalStep { get => Get<int>(); set => Set(value); }

        public int TotalStepCount { get => Get<int>(); set => Set(value); }

        public string TotalProgressStepDescription { get => Get<string>(); set => Set(value); }

        public string StepDescription { get => Get<string>(); set => Set(value); }

        public int CurrentStep { get => Get<int>(); set => Set(value); }

        public int StepCount { get => Get<int>(); set => Set(value); }

        public bool IsStepCountUnknow { get => Get<bool>(); set => Set(value); }

        public bool IsCancelEnabled { get => Get<bool>(); set => Set(value); }

        public Action CancelAction { get; set; }

        public ICommand CancelCommand { get; }
    }
}
