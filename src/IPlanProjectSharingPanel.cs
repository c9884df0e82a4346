using FTM.Services;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Every state the sync panel can show, covering offline, logged out, error, syncing and which
    /// side holds pending changes; AMTChanges, FTMChanges and BothChanges say whether the cloud
    /// side, the local side or both changed.
    /// </summary>
    public enum SyncUIStates
    {
        NetworkOffline,
        FtmOffline,
        LoggedOut,
        Error,
        ErrorRestartNeeded,
        InSync,
        Syncing,
        AMTChanges,
        FTMChanges,
        BothChanges,
        IsValidating,
        ValidateError
    }

    /// <summary>
    /// Contract for the sync and sharing panel, covering state, media progress, invitees and
    /// collapse behavior.
    /// </summary>
    public interface IPlanProjectSharingPanel
   {
      /// <summary>
      ///  This method will be called to update the UI components status.
      /// </summary>
      void UpdateUIComponentsState();

      /// <summary>
      ///  Called when the Ancestry SyncEngine State Changes.
      ///  This will update the SyncStatus text, performs Auto-Expand
      ///  based on the Sync State and Ftm SyncState 
      ///  ( Error-> AutoExpandIfNotExpanded-> ShowErrorPanel )
      ///  ( Synced-> AutoCollapseIfExpanded )
      ///  ( Syncing -> AutoExpandIfNotExpanded-> ShowSpliTimeControl )
      /// </summary>
      /// <param name="uiStates"></param>
      void OnlineStateChanged(SyncUIStates uiStates);

      /// <summary>
      /// Called when program settings change so the panel can refresh.
      /// </summary>
      void PreferencesChanged(SettingsChanged info);

      /// <summary>
      /// Lets callers show a wait cursor while a long operation runs.
      /// </summary>
      void ChangeCursor(Cursor cursor);

      /// <summary>
      ///  Updates the list BeingUploaded | Downloaded | TotalMedia
      ///                     |30        |50      |150
      /// </summary>
      void UpdateMediaStatus(int remainingItems, int totalMediaItems);

      /// <summary>
      ///  Updates the detailslinkText looks something like "1 Medi"
      /// </summary>
      void UpdateMediaDetailsLink(string linkText, bool errorEncountered);

      /// <summary>
      /// Refreshes the invite panel from the given invitee list.
      /// </summary>
      void UpdateInvitePanel(List<TreeInvitee> invitees);
      void DisableSyncButton(bool bDisable);
      /// <summary>
      /// The second flag picks between an animated and an instant expand or collapse.
      /// </summary>
      void Expand(bool state, bool animationEnable);
      /// <summary>
      /// Height of the caption strip, needed to size the panel when it is collapsed.
      /// </summary>
      int CaptionPanelHeight { get; }
      Size Size { get; }
      bool Collapsed { get; }

   }
}
