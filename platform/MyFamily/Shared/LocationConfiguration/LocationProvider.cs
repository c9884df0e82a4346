using System;
using FTM.Services;

namespace MyFamily.Shared.LocationConfiguration
{
    /// <summary>The online service's help pages the program links to.</summary>
    public interface ILocationSet
    {
        Uri TreeSyncGetAssistanceSyncURL { get; }
        Uri TreeSyncBestPracticesDownloadURL { get; }
        Uri TreeVaultDownloadFamousTreesURL { get; }
    }

    /// <summary>The addresses of the online service's pages, under the service's base address (LocatorService.BaseAddress: this machine unless a setting names another).</summary>
    public class LocationProvider : ILocationSet
    {
        public static LocationProvider Current { get; } = new LocationProvider();

        /// <summary>An image of the program's web pages (the sync change log's header).</summary>
        public Uri GetFamilyTreeMakerImageURL(string image) => new Uri(LocatorService.BaseAddress + "images/" + image);

        public Uri TreeSyncGetAssistanceSyncURL => new Uri(LocatorService.BaseAddress + "help/sync-assistance");

        public Uri TreeSyncBestPracticesDownloadURL => new Uri(LocatorService.BaseAddress + "help/sync-best-practices");

        // The account pages the dashboard links to.
        public Uri AncestryURL => new Uri(LocatorService.BaseAddress);
        public Uri AncestryAccountURL => new Uri(LocatorService.BaseAddress + "account");
        public Uri AncestryTreesURL => new Uri(LocatorService.BaseAddress + "trees");
        public Uri AncestryCommunityURL => new Uri(LocatorService.BaseAddress + "community");
        public Uri AncestryMessagesURL => new Uri(LocatorService.BaseAddress + "messages");
        public Uri AncestryMessageBoardsURL => new Uri(LocatorService.BaseAddress + "boards");
        public Uri AncestryConnectActivityURL => new Uri(LocatorService.BaseAddress + "connect");
        public Uri AncestryRecentActivityURL => new Uri(LocatorService.BaseAddress + "activity");

        /// <summary>The page of the online tree whose global ID group (its tree ID) is given.</summary>
        public Uri GetAncestryURLForTree(string treeGroup) => new Uri(LocatorService.BaseAddress + "tree/" + treeGroup);

        /// <summary>The page of famous people's trees that can be downloaded into the cloud backup.</summary>
        public Uri TreeVaultDownloadFamousTreesURL => new Uri(LocatorService.BaseAddress + "treevault/famous-trees");

        /// <summary>The page that tells what the cloud backup is, shown to a user who is not signed in to it.</summary>
        public Uri TreeVaultAssistanceWelcomeScreenURL => new Uri(LocatorService.BaseAddress + "help/treevault-welcome");

        public Uri TreeVaultAssistanceURL => new Uri(LocatorService.BaseAddress + "help/treevault");
        public Uri TreeVaultAssistanceLearnMoreURL => new Uri(LocatorService.BaseAddress + "help/treevault-restore");
        public Uri TreeVaultAssistanceMyHardDriveCrashedURL => new Uri(LocatorService.BaseAddress + "help/treevault-hard-drive-crashed");
        public Uri TreeVaultAssistanceDeleteMyTreeByAccidentURL => new Uri(LocatorService.BaseAddress + "help/treevault-deleted-by-accident");
        public Uri TreeVaultAssistanceOtherReasonURL => new Uri(LocatorService.BaseAddress + "help/treevault-other-reason");
        public Uri TreeVaultAssistanceLostMediaFolderURL => new Uri(LocatorService.BaseAddress + "help/treevault-lost-media");
        public Uri TreeVaultAssistanceLiveChatTreeRecoveryURL => new Uri(LocatorService.BaseAddress + "chat/treevault-recovery");
        public Uri TreeVaultAssistanceLiveChatFindSourceURL => new Uri(LocatorService.BaseAddress + "chat/treevault-find-source");
        public Uri TreeVaultAssistanceLiveChatSourceNotFoundURL => new Uri(LocatorService.BaseAddress + "chat/treevault-source-not-found");
        public Uri TreeVaultLearnMoreAboutUploadTreeURL => new Uri(LocatorService.BaseAddress + "help/treevault-upload");
        public Uri TreeVaultLearnMoreAboutSubscription => new Uri(LocatorService.BaseAddress + "help/treevault-subscriptions");
        public Uri TVClientOutOfDateURL => new Uri(LocatorService.BaseAddress + "help/treevault-update-program");
    }
}
