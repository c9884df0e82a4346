namespace MyFamily.Shared
{
    /// <summary>Keeps the open tree's file in step with its copy in the cloud backup store.</summary>
    public interface IFileSyncSmkCloudServiceController
    {
        /// <summary>Holds the syncing of the tree file (while it is backed up, for instance) until ResumeSync.</summary>
        void SuspendSync();

        void ResumeSync();
    }
}
