/*
 * Lists online trees from a store in a temporary folder, paging through them the way the download
 * panel does. The test checks that a signed-in user sees the trees they own or are invited to, and
 * none once signed out. ListTrees starts a listing on the sync manager and gathers pages until it
 * reports the last one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FTM.Services;
using FTM.Shared;
using Sync.ATM3.JSON;
using WebServiceProxies;
using Xunit;

namespace FTM.Tests.Online
{
    /// <summary>The online tree list as the download panel pages through it, from a store in a temporary folder.</summary>
    public class OnlineStoreTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a folder of its own for the store.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-online-" + Guid.NewGuid().ToString("N"));

        public OnlineStoreTests()
        {
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", _folder);
            Environment.SetEnvironmentVariable("FTM_ONLINE_USER", "tester");
            // Signs out, so each test starts signed out and has to sign in itself.
            FTMSecurity.Logout();
        }

        public void Dispose()
        {
            FTMSecurity.Logout();
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", null);
            Environment.SetEnvironmentVariable("FTM_ONLINE_USER", null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TreeInStoreIsListedForSignedInUserOnly()
        {
            var tree = new OnlineTree { Name = "Smith Family", Owner = "tester", RootPersonGid = "p1" };
            tree.Persons.Add(new OnlinePerson { Gid = "p1", GivenName = "John", Surname = "Smith", Sex = "M" });
            tree.Persons.Add(new OnlinePerson { Gid = "p2", GivenName = "Mary", Surname = "Jones", Sex = "F" });
            long id = OnlineTreeStore.CreateTree(tree);
            // Owned by "other" with no invitees, so this tree must not appear in tester's list.
            OnlineTreeStore.CreateTree(new OnlineTree { Name = "Someone else's", Owner = "other" });
            // Owned by "other" but inviting "tester" as Guest, so this tree is listed.
            OnlineTreeStore.CreateTree(new OnlineTree { Name = "Shared with me", Owner = "other", Invitees = { new OnlineInvitee { UserName = "tester", Role = "Guest" } } });
            var syncManager = new FTM.Sync.Composite.SyncManager();

            Assert.True(FTMSecurity.Login(false));
            List<MemberTreeAttributes> trees = ListTrees(syncManager);
            Assert.Equal(new[] { "Smith Family", "Shared with me" }, trees.ConvertAll(t => t.Name));
            var smith = trees[0];
            // The listing gives the names; this call fills in the id, people count and home person
            // for one entry.
            syncManager.UpdateTreeInfoForTreeListByTreeInfo(ref smith, null);
            Assert.Equal(id, smith.TreeId);
            Assert.Equal(2, smith.PeopleCount);
            // HomePerson comes from RootPersonGid "p1", which is John.
            Assert.Equal("John Smith", smith.HomePerson);

            FTMSecurity.Logout();
            // Once signed out, the same paging returns no trees.
            Assert.Empty(ListTrees(syncManager));
        }

        /// <summary>Pages through the list as DownloadTreeVM does: start, then a page at a time until the last.</summary>
        private static List<MemberTreeAttributes> ListTrees(FTM.Sync.Manager.SyncManager syncManager)
        {
            var trees = new List<MemberTreeAttributes>();
            syncManager.StartGetCommonTreeInfoForTreeList(1);
            // Asks for the list with 1 before the first page is read.
            do
            {
                trees.AddRange(syncManager.GetCommonTreeInfoForTreeList());
            }
            while (!syncManager.IsLastCommonTreeInfoForTreeList());
            return trees;
        }
    }
}
