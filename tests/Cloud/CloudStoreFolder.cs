/*
 * Gives each test a fresh temporary folder and sets three environment variables for it: the cloud
 * store and the online store point at two subfolders, and the cloud user is fixed to a test name.
 * Dispose clears those variables and deletes the folder with everything in it.
 */
using System;
using System.IO;

namespace FTM.Tests.Cloud
{
    /// <summary>A temporary folder that holds the cloud store (user "tester") and the online store.</summary>
    public abstract class CloudStoreFolder : IDisposable
    {
        /// <summary>
        /// A new GUID in "N" form (32 hex digits, no dashes) keeps the folders of separate test
        /// instances apart.
        /// </summary>
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        protected CloudStoreFolder()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("FTM_CLOUD_STORE", Path.Combine(_folder, "store"));
            Environment.SetEnvironmentVariable("FTM_CLOUD_USER", "tester");
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", Path.Combine(_folder, "online"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FTM_CLOUD_STORE", null);
            Environment.SetEnvironmentVariable("FTM_CLOUD_USER", null);
            Environment.SetEnvironmentVariable("FTM_ONLINE_STORE", null);
            Directory.Delete(_folder, true);
        }
    }
}
