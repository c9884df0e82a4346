/*
 * Lists the signed-in user's Ancestry trees for the search manager and turns each into a display
 * model. GetTrees is a lazy iterator: nothing is requested until it is enumerated, and it yields
 * nothing when no web credentials are set. It starts a paged listing on the SyncManager and yields
 * each page until the manager reports the last one. MakeDtoModel enriches each tree in place
 * before copying its fields. SyncManager must be assigned before either method runs.
 */
using System.Collections.Generic;
using FTM.UI.PlanModule.ServiceContracts.Models;
using System.Threading;
using System.Collections;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.SearchManager.Models;
using FTM.Services;
using WebServiceProxies.Utils;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel;
using FTM.Services.Contracts;
using FTM.Sync.Manager;
using Microsoft.Practices.CompositeUI;
using FTM.Shared.Services;

namespace FTM.UI.PlanModule.SearchManager
{
    class AncestrySearchEngine: SearchEngineBaseGeneric<MemberTreeAttributes>
    {
        const int KTreesCount = 100;

        /// <summary>
        /// Write-only from outside; the base class's template methods read it.
        /// </summary>
        internal SyncManager SyncManager { private get; set; }

        protected override string GetTreeName(MemberTreeAttributes treeInfo)
        {
            return treeInfo.Name;
        }

        protected override IEnumerable<MemberTreeAttributes> GetTrees(CancellationToken cancellationToken)
        {
            var webServiceCredentionaldSet = WebServiceProxies.FTMSecurity.IsLoggedIn;
            if (!webServiceCredentionaldSet)
                yield break;

            // Starts a paged retrieval; later pages come from GetCommonTreeInfoForTreeList until
            // IsLastCommonTreeInfoForTreeList returns true.
            SyncManager.StartGetCommonTreeInfoForTreeList(KTreesCount);
            // A do-while fetches at least one page even when the first page is also the last;
            // cancellation is checked before each page, not inside one.
            do
            {
                if (cancellationToken.IsCancellationRequested)
                    yield break;
                var portion = SyncManager.GetCommonTreeInfoForTreeList();
                foreach (var tree in portion)
                {
                    yield return tree;
                }
            } while (!SyncManager.IsLastCommonTreeInfoForTreeList());
        }

        protected override ITreeInfoModelBase MakeDtoModel(MemberTreeAttributes treeInfo, CancellationToken cancellationToken)
        {
            try
            {
                // Both calls update treeInfo by reference; any exception is swallowed, so the
                // model is built from whatever data the tree already had.
                SyncManager.UpdateTreeInfoWithInviteesAndRootGid(ref treeInfo, null);
                SyncManager.UpdateTreeInfoForTreeListByTreeInfo(ref treeInfo, null);
            }
            catch
            { }

            // A non-empty client filename means a local file is linked to this tree, which sets
            // both Linked and LinkedTree.
            var treeClientFilename = AncestryPanelService.GetTreeClientFilename(treeInfo, SyncManager);
            return new AncestryTreeInfoModel
            {
                TreeName = treeInfo.Name,
                DateModification = treeInfo.DateModified,
                DateCreation = treeInfo.DateCreated,
                PeopleCount = (uint)treeInfo.PeopleCount,
                MediaCount = (uint)treeInfo.MediaCount,
                PersonHome = treeInfo.HomePerson,
                HomePersonSex = treeInfo.HomePersonSex,
                IconUri = treeInfo.HomePersonThumbnailUri,
                TreeId = treeInfo.TreeId,
                SharedCount = treeInfo.ShareCount,
                Private = !treeInfo.IsPublic,
                Linked = !string.IsNullOrEmpty(treeClientFilename),
                LinkedTree = treeClientFilename
            };
        }
    }
}
