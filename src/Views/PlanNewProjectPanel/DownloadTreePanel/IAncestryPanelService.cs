/*
 * Declares the panel's service contract: a sync manager and endpoint, tree operations keyed by
 * MemberTreeAttributes, and events for connectivity, login and file opening.
 */
using System;
using FTM.Connectivity;
using FTM.Services;
using FTM.Shared;
using FTM.Sync.Manager;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
	public interface IAncestryPanelService
	{
		SyncManager SyncManager { get; }
		Endpoint EndPoint { get; }

        void DownloadTree(MemberTreeAttributes tree);
		void ShowOnlineTree(MemberTreeAttributes tree);
        bool RemoveTree(MemberTreeAttributes tree);
        void OpenTree(MemberTreeAttributes tree);
        string GetTreeClientFilename(MemberTreeAttributes tree);
        bool IsTreeNowOpen(MemberTreeAttributes tree);
        /// <summary>
        /// The result is nullable, so callers must handle null as well as each ConnectionState
        /// value.
        /// </summary>
        ConnectionState? GetConnectionState();

		event EventHandler<ConnectionStateChangedEventArgs> ConnectivityChanged;
		event EventHandler<EventArgs<bool>> LoginStateChanged;
        event EventHandler<EventArgs<string>> OpeningFtmFile;
    }
}
