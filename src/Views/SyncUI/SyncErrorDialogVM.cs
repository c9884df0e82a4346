namespace FTM.UI.PlanModule.Views.SyncUI
{
    /// <summary>What the sync error message tells: the message and its details.</summary>
    public class SyncErrorDialogVM
    {
        public string Message { get; set; }

        public string DetailedMessage { get; set; }
    }
}
