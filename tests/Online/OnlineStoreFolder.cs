using System;
using System.IO;
using System.Linq;
using FTM.Sync.Shared;
using WebServiceProxies;

namespace FTM.Tests.Online
{
    /// <summary>A temporary folder that holds the online store, with the tester signed in; afterwards the trees of the folder leave SyncProjects.</summary>
    public abstract class OnlineStoreFolder : IDisposable
    {
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly string _store;

        protected OnlineStoreFolder()
        {
            Directory.CreateDirectory(_folder);
            _store = Path.Combine(_folder, "store");
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", _store);
            Environment.SetEnvironmentVariable("FTM_ONLINE_USER", "tester");
            FTMSecurity.Login(true);
        }

        public void Dispose()
        {
            var projects = new SyncProjects();
            foreach (var tree in projects.GetAllProjects().Select(p => p.Value).Where(p => p.FtmFilePath != null && p.FtmFilePath.StartsWith(_folder)))
                projects.RemoveProject(tree);
            projects.SaveChanges();
            FTMSecurity.Logout();
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", null);
            Directory.Delete(_folder, true);
        }
    }
}
