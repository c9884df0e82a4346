/*
 * Adds Ancestry DNA test markers to people in the synced tree. GetDnaKits needs a data service and
 * a current sync status, then fetches the user's DNA kits and, in parallel, the tree link of each
 * completed test. It keeps links that point to the synced tree and to a local person who does not
 * yet carry that kit's test fact. It then creates the facts inside one command boundary.
 */
using System;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;
using System.Threading.Tasks;
using FTM.Shared.Services;
using FTM.Shared.Commands;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Linq;
using FTM.Services;
using FTM.UI.Extra.DnaMatchProgress;
using WebServiceProxies.SearchAsyncService.AncestryWeb;
using System.Threading;

namespace FTM.UI.PlanModule.Services
{
    /// <summary>Service for matching DNA Ancestry trees with FTM persons.</summary>
    public class DnaMatchService : IDnaMatchService
    {
        private readonly IAsyncServiceProxy _proxy;
        const int RequestTimeout = 18000;
        /// <summary>
        /// Passed to every proxy call in GetDnaKits.
        /// </summary>
        CancellationTokenSource _cts = new CancellationTokenSource();

        /// <summary>
        /// Initializes a new instance of the <see cref="DnaMatchService"/> class.
        /// </summary>
        [InjectionConstructor]
        public DnaMatchService()
        {
            _proxy = new AsyncServiceProxy();
        }

        /// <summary>Gets or sets the work item.</summary>
        /// <value>The work item.</value>
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        /// <inheritdoc/>
        public async Task GetDnaKits()
        {
            var dataManager = WorkItem.Services.Get<IDataService>();
            if (dataManager == null)
                return;

            var syncService = WorkItem.Services.Get<ISyncService>();
            var syncStatus = syncService.GetCurrentState()?.Status;
            if (syncStatus == null)
                return;

            // Each proxy call runs on the thread pool with the RequestTimeout value and the shared
            // token.
            var respKits = await Task.Run(() => _proxy.GetDnaKitsAsync(RequestTimeout, _cts.Token));
            if (respKits == null)
                return;

            var testGuids = respKits.Data.CompleteTests.Select(x => x.Guid).ToList();
            // Task.WhenAll keeps results in input order, so linkedTrees[i] belongs to
            // testGuids[i], which the Zip below relies on.
            var linkedTrees = (await Task.WhenAll(testGuids.Select(x => Task.Run(() => _proxy.GetTreeLinkDetailsAsync(RequestTimeout, x, _cts.Token))))).ToArray();

            // Example: kits A and B link to trees T1 and T2; if the synced tree is T1, only A
            // remains, and it is dropped if its person is not found or already has an ADNATestID
            // fact whose text is A.
            var links = testGuids.Zip(linkedTrees, (x, y) => (kitGuid: x, linkedTree: y))
                                 .Where(x => x.linkedTree.TreeId == syncStatus.TreeId.ToString())
                                 .Select(x => (x.kitGuid, x.linkedTree, person: dataManager.People.Get((int)syncService.GetPersonFtmId(x.linkedTree.PersonId))))
                                 .Where(x => x.person != null)
                                 .Where(x => x.person.Facts.FindAll(FactTypeID.ADNATestID).All(fact => ((IText)fact).Text != x.kitGuid))
                                 .ToList();
            if (!links.Any())
                return;

            // All fact creations are grouped under one command boundary labelled with this text.
            using (new CommandBoundary("Add DNA markers from Ancestry"))
            {
                foreach (var link in links)
                {
                    // Item1 is the kit guid and Item3 the local person from the tuple built above.
                    link.Item3.Facts.Create(FactTypeID.ADNATestID, new Text(link.Item1));
                }
            }
        }

        private static string GetAmtId(WebServiceProxies.AncestryWebSite.Response.GetTreeLinkDetailsResponse treeLinkDetails)
        {
            return treeLinkDetails.TreeId + ":1030:" + treeLinkDetails.PersonId;
        }

        private static void ShowDnaMatchesCompleted()
        {
            var startFinnishWindow = new DnaMatchesCompletedWindow();
            startFinnishWindow.ShowDialog();
        }

        private static void ShowDnaMatchesStarted()
        {
            var startFinnishWindow = new DnaMatchesStartedWindow();
            startFinnishWindow.ShowDialog();
        }

        private static void ShowDnaMatchesFinnished()
        {
            var startFinnishWindow = new DnaMatchesFinnishWindow();
            startFinnishWindow.ShowDialog();
        }
    }
}
