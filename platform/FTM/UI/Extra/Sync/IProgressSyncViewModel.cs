using System;

namespace FTM.UI.Extra.Sync
{
    /// <summary>The model of a WPF view that shows a sync's progress: an overall bar and a bar for the current step.</summary>
    public interface IProgressSyncViewModel
    {
        string TopText { get; set; }

        string AncestryMemberTree { get; set; }

        string FamilyTreeMaker { get; set; }

        int CurrentTotalStep { get; set; }

        int TotalStepCount { get; set; }

        string TotalProgressStepDescription { get; set; }

        string StepDescription { get; set; }

        int CurrentStep { get; set; }

        int StepCount { get; set; }

        /// <summary>The current step's length is not known (a marquee).</summary>
        bool IsStepCountUnknow { get; set; }

        bool IsCancelEnabled { get; set; }

        Action CancelAction { get; set; }
    }
}
