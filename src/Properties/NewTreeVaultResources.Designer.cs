namespace FTM.UI.PlanModule.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class NewTreeVaultResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal NewTreeVaultResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FTM.UI.PlanModule.Properties.NewTreeVaultResources", typeof(NewTreeVaultResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>Sort option: backups ordered by tree name.</summary>
        public static string NameSortOption {
            get {
                return ResourceManager.GetString("NameSortOption", resourceCulture);
            }
        }
        
        /// <summary>Sort option: backups ordered by their last backup date.</summary>
        public static string LastUpdatedSortOption {
            get {
                return ResourceManager.GetString("LastUpdatedSortOption", resourceCulture);
            }
        }
        
        /// <summary>Sort option: backups ordered by the date they were first uploaded.</summary>
        public static string CreatedSortOption {
            get {
                return ResourceManager.GetString("CreatedSortOption", resourceCulture);
            }
        }
        
        /// <summary>Title of the unlink confirmation.</summary>
        public static string UnlinkTitle {
            get {
                return ResourceManager.GetString("UnlinkTitle", resourceCulture);
            }
        }
        
        /// <summary>Text of the unlink confirmation.</summary>
        public static string UnlinkMessage {
            get {
                return ResourceManager.GetString("UnlinkMessage", resourceCulture);
            }
        }
        
        /// <summary>Window title of the unlink confirmation.</summary>
        public static string UnlinkWindowTitle {
            get {
                return ResourceManager.GetString("UnlinkWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>Status: the tree's first upload is running.</summary>
        public static string Copying {
            get {
                return ResourceManager.GetString("Copying", resourceCulture);
            }
        }
        
        /// <summary>Hint for the first upload.</summary>
        public static string CopyingHint {
            get {
                return ResourceManager.GetString("CopyingHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the first upload has not started yet.</summary>
        public static string InitialUploadWaiting {
            get {
                return ResourceManager.GetString("InitialUploadWaiting", resourceCulture);
            }
        }
        
        /// <summary>Hint while the first upload waits.</summary>
        public static string InitialUploadWaitingHint {
            get {
                return ResourceManager.GetString("InitialUploadWaitingHint", resourceCulture);
            }
        }
        
        /// <summary>Status: recent changes are being uploaded.</summary>
        public static string CopyingChanges {
            get {
                return ResourceManager.GetString("CopyingChanges", resourceCulture);
            }
        }
        
        /// <summary>Hint while changes upload.</summary>
        public static string CopyingChangesHint {
            get {
                return ResourceManager.GetString("CopyingChangesHint", resourceCulture);
            }
        }
        
        /// <summary>Status: media files are being uploaded.</summary>
        public static string UploadingMedia {
            get {
                return ResourceManager.GetString("UploadingMedia", resourceCulture);
            }
        }
        
        /// <summary>Hint while media upload.</summary>
        public static string UploadingMediaHint {
            get {
                return ResourceManager.GetString("UploadingMediaHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the backup could not be made.</summary>
        public static string Failure {
            get {
                return ResourceManager.GetString("Failure", resourceCulture);
            }
        }
        
        /// <summary>Hint after a failed backup.</summary>
        public static string FailureHint {
            get {
                return ResourceManager.GetString("FailureHint", resourceCulture);
            }
        }
        
        /// <summary>Status: uploading the latest changes failed.</summary>
        public static string UploadFailed {
            get {
                return ResourceManager.GetString("UploadFailed", resourceCulture);
            }
        }
        
        /// <summary>Hint after a failed change upload.</summary>
        public static string UploadFailedHint {
            get {
                return ResourceManager.GetString("UploadFailedHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the cloud backup cannot be reached.</summary>
        public static string NoConnection {
            get {
                return ResourceManager.GetString("NoConnection", resourceCulture);
            }
        }
        
        /// <summary>Hint while offline.</summary>
        public static string NoConnectionHint {
            get {
                return ResourceManager.GetString("NoConnectionHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the tree has no cloud backup.</summary>
        public static string NotCopied {
            get {
                return ResourceManager.GetString("NotCopied", resourceCulture);
            }
        }
        
        /// <summary>Hint for a tree without a backup.</summary>
        public static string NotCopiedHint {
            get {
                return ResourceManager.GetString("NotCopiedHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the user is signed out of the cloud backup.</summary>
        public static string NotLoggedIn {
            get {
                return ResourceManager.GetString("NotLoggedIn", resourceCulture);
            }
        }
        
        /// <summary>Hint while signed out.</summary>
        public static string NotLoggedInHint {
            get {
                return ResourceManager.GetString("NotLoggedInHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the backup holds the latest changes.</summary>
        public static string Updated {
            get {
                return ResourceManager.GetString("Updated", resourceCulture);
            }
        }
        
        /// <summary>Hint for an up-to-date backup.</summary>
        public static string UpdatedHint {
            get {
                return ResourceManager.GetString("UpdatedHint", resourceCulture);
            }
        }
        
        /// <summary>Status: changes are waiting to be backed up.</summary>
        public static string WaitingUpload {
            get {
                return ResourceManager.GetString("WaitingUpload", resourceCulture);
            }
        }
        
        /// <summary>Hint while changes wait.</summary>
        public static string WaitingUploadHint {
            get {
                return ResourceManager.GetString("WaitingUploadHint", resourceCulture);
            }
        }
        
        /// <summary>Status: some media files are waiting to be backed up.</summary>
        public static string WaitingUploadSomeMedia {
            get {
                return ResourceManager.GetString("WaitingUploadSomeMedia", resourceCulture);
            }
        }
        
        /// <summary>Hint while media wait.</summary>
        public static string WaitingUploadSomeMediaHint {
            get {
                return ResourceManager.GetString("WaitingUploadSomeMediaHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the local tree of this backup is missing.</summary>
        public static string OriginalTreeNotFound {
            get {
                return ResourceManager.GetString("OriginalTreeNotFound", resourceCulture);
            }
        }
        
        /// <summary>Hint when the local tree is missing.</summary>
        public static string OriginalTreeNotFoundHint {
            get {
                return ResourceManager.GetString("OriginalTreeNotFoundHint", resourceCulture);
            }
        }
        
        /// <summary>Status: connecting to the cloud backup.</summary>
        public static string ConnectingToTreeVault {
            get {
                return ResourceManager.GetString("ConnectingToTreeVault", resourceCulture);
            }
        }
        
        /// <summary>Status: the cloud backup subscription has ended.</summary>
        public static string SubscriptionExpired {
            get {
                return ResourceManager.GetString("SubscriptionExpired", resourceCulture);
            }
        }
        
        /// <summary>Hint when the subscription has ended.</summary>
        public static string SubscriptionExpiredHint {
            get {
                return ResourceManager.GetString("SubscriptionExpiredHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the account has no cloud backup plan.</summary>
        public static string NoSubscription {
            get {
                return ResourceManager.GetString("NoSubscription", resourceCulture);
            }
        }
        
        /// <summary>Hint for an account without a plan.</summary>
        public static string NoSubscriptionHint {
            get {
                return ResourceManager.GetString("NoSubscriptionHint", resourceCulture);
            }
        }
        
        /// <summary>Status: the cloud backup service is down for maintenance.</summary>
        public static string ServerMaintenance {
            get {
                return ResourceManager.GetString("ServerMaintenance", resourceCulture);
            }
        }
        
        /// <summary>Hint during maintenance.</summary>
        public static string ServerMaintenanceHint {
            get {
                return ResourceManager.GetString("ServerMaintenanceHint", resourceCulture);
            }
        }
        
        /// <summary>Status: this program version is too old for the cloud backup.</summary>
        public static string ClientOutOfDate {
            get {
                return ResourceManager.GetString("ClientOutOfDate", resourceCulture);
            }
        }
        
        /// <summary>Hint when the program is out of date.</summary>
        public static string ClientOutOfDateHint {
            get {
                return ResourceManager.GetString("ClientOutOfDateHint", resourceCulture);
            }
        }
    }
}
