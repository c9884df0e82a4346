namespace FTM.UI.PlanModule.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FTM.UI.PlanModule.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string AnalyzeFixed {
            get {
                return ResourceManager.GetString("AnalyzeFixed", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap AncestrySync_mini {
            get {
                object obj = ResourceManager.GetObject("AncestrySync_mini", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Automatically {
            get {
                return ResourceManager.GetString("Automatically", resourceCulture);
            }
        }
        
        public static string AutomaticallyHint {
            get {
                return ResourceManager.GetString("AutomaticallyHint", resourceCulture);
            }
        }
        
        public static string BackupFileFilter {
            get {
                return ResourceManager.GetString("BackupFileFilter", resourceCulture);
            }
        }
        
        public static string Backups {
            get {
                return ResourceManager.GetString("Backups", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap btn_notSelected_left {
            get {
                object obj = ResourceManager.GetObject("btn_notSelected_left", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap btn_notSelected_right {
            get {
                object obj = ResourceManager.GetObject("btn_notSelected_right", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap btn_selected_left {
            get {
                object obj = ResourceManager.GetObject("btn_selected_left", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap btn_selected_right {
            get {
                object obj = ResourceManager.GetObject("btn_selected_right", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ButtonLogInToAncestry {
            get {
                return ResourceManager.GetString("ButtonLogInToAncestry", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CancelBtn {
            get {
                return ResourceManager.GetString("CancelBtn", resourceCulture);
            }
        }
        
        public static string ChooseFileTitle {
            get {
                return ResourceManager.GetString("ChooseFileTitle", resourceCulture);
            }
        }
        
        public static string ChooseFileToImportDialogTitle {
            get {
                return ResourceManager.GetString("ChooseFileToImportDialogTitle", resourceCulture);
            }
        }
        
        public static string CloseSyncChangeLogAutomatically {
            get {
                return ResourceManager.GetString("CloseSyncChangeLogAutomatically", resourceCulture);
            }
        }
        
        public static string CloseSyncChangeLogHint {
            get {
                return ResourceManager.GetString("CloseSyncChangeLogHint", resourceCulture);
            }
        }
        
        public static string CollectionTabLabel {
            get {
                return ResourceManager.GetString("CollectionTabLabel", resourceCulture);
            }
        }
        
        public static string CompactFileError {
            get {
                return ResourceManager.GetString("CompactFileError", resourceCulture);
            }
        }
        
        public static string CompactFilefilter {
            get {
                return ResourceManager.GetString("CompactFilefilter", resourceCulture);
            }
        }
        
        public static string CompactFileInvalidFile {
            get {
                return ResourceManager.GetString("CompactFileInvalidFile", resourceCulture);
            }
        }
        
        public static string CompactFileTitle {
            get {
                return ResourceManager.GetString("CompactFileTitle", resourceCulture);
            }
        }
        
        public static string CompactOperationDescription {
            get {
                return ResourceManager.GetString("CompactOperationDescription", resourceCulture);
            }
        }
        
        public static string CompactOperationTitle {
            get {
                return ResourceManager.GetString("CompactOperationTitle", resourceCulture);
            }
        }
        
        public static string Confirmation1 {
            get {
                return ResourceManager.GetString("Confirmation1", resourceCulture);
            }
        }
        
        public static string Confirmation2 {
            get {
                return ResourceManager.GetString("Confirmation2", resourceCulture);
            }
        }
        
        public static string ConfirmationHint {
            get {
                return ResourceManager.GetString("ConfirmationHint", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string CreatedFormat {
            get {
                return ResourceManager.GetString("CreatedFormat", resourceCulture);
            }
        }
        
        public static string CurrentFtmVersionTrees {
            get {
                return ResourceManager.GetString("CurrentFtmVersionTrees", resourceCulture);
            }
        }
        
        public static string DateCreatedSortByOption {
            get {
                return ResourceManager.GetString("DateCreatedSortByOption", resourceCulture);
            }
        }
        
        public static string DateModifiedSortByOption {
            get {
                return ResourceManager.GetString("DateModifiedSortByOption", resourceCulture);
            }
        }
        
        public static string DeleteBtn {
            get {
                return ResourceManager.GetString("DeleteBtn", resourceCulture);
            }
        }
        
        public static string DeleteTreeDlgTitle {
            get {
                return ResourceManager.GetString("DeleteTreeDlgTitle", resourceCulture);
            }
        }
        
        public static string DeleteTreeDlgTitleForTree {
            get {
                return ResourceManager.GetString("DeleteTreeDlgTitleForTree", resourceCulture);
            }
        }
        
        public static string DownloadCitationMedia {
            get {
                return ResourceManager.GetString("DownloadCitationMedia", resourceCulture);
            }
        }
        
        public static string DownloadCitationMediaHint {
            get {
                return ResourceManager.GetString("DownloadCitationMediaHint", resourceCulture);
            }
        }
        
        public static string DownloadingFileCaption {
            get {
                return ResourceManager.GetString("DownloadingFileCaption", resourceCulture);
            }
        }
        
        public static string DownloadTreeErrorMessage {
            get {
                return ResourceManager.GetString("DownloadTreeErrorMessage", resourceCulture);
            }
        }
        
        public static string EnterYourTreeName {
            get {
                return ResourceManager.GetString("EnterYourTreeName", resourceCulture);
            }
        }
        
        public static string ExportDialogNoFiltersSelected {
            get {
                return ResourceManager.GetString("ExportDialogNoFiltersSelected", resourceCulture);
            }
        }
        
        public static string ExportDialogNoSavedFilters {
            get {
                return ResourceManager.GetString("ExportDialogNoSavedFilters", resourceCulture);
            }
        }
        
        public static string FileLocationString {
            get {
                return ResourceManager.GetString("FileLocationString", resourceCulture);
            }
        }
        
        public static string GenerationsOfDescendantsToInclude {
            get {
                return ResourceManager.GetString("GenerationsOfDescendantsToInclude", resourceCulture);
            }
        }
        
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Home Person.
        /// </summary>
        public static string HomePerson {
            get {
                return ResourceManager.GetString("HomePerson", resourceCulture);
            }
        }
        
        public static string ImportFilesFilter {
            get {
                return ResourceManager.GetString("ImportFilesFilter", resourceCulture);
            }
        }
        
        public static string ImportFileViewCurrentFile {
            get {
                return ResourceManager.GetString("ImportFileViewCurrentFile", resourceCulture);
            }
        }
        
        public static string ImportFileViewImportStatus {
            get {
                return ResourceManager.GetString("ImportFileViewImportStatus", resourceCulture);
            }
        }
        
        public static string ImportFileViewTitle {
            get {
                return ResourceManager.GetString("ImportFileViewTitle", resourceCulture);
            }
        }
        
        public static string IncludeAncestorsDescendants {
            get {
                return ResourceManager.GetString("IncludeAncestorsDescendants", resourceCulture);
            }
        }
        
        public static string InvalidPassword {
            get {
                return ResourceManager.GetString("InvalidPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Person ID: {0}. Format must be ###-###..
        /// </summary>
        public static string InvalidPersonID {
            get {
                return ResourceManager.GetString("InvalidPersonID", resourceCulture);
            }
        }
        
        public static string LastBackUpFormat {
            get {
                return ResourceManager.GetString("LastBackUpFormat", resourceCulture);
            }
        }
        
        public static string LogInToFamilySearch {
            get {
                return ResourceManager.GetString("LogInToFamilySearch", resourceCulture);
            }
        }
        
        public static string Manually {
            get {
                return ResourceManager.GetString("Manually", resourceCulture);
            }
        }
        
        public static string ManuallyExplanation {
            get {
                return ResourceManager.GetString("ManuallyExplanation", resourceCulture);
            }
        }
        
        public static string ManuallyHint {
            get {
                return ResourceManager.GetString("ManuallyHint", resourceCulture);
            }
        }
        
        public static string Me {
            get {
                return ResourceManager.GetString("Me", resourceCulture);
            }
        }
        
        public static string MigrateFileViewTitle {
            get {
                return ResourceManager.GetString("MigrateFileViewTitle", resourceCulture);
            }
        }
        
        public static string ModifiedFormat {
            get {
                return ResourceManager.GetString("ModifiedFormat", resourceCulture);
            }
        }
        
        public static string MustBeConnected {
            get {
                return ResourceManager.GetString("MustBeConnected", resourceCulture);
            }
        }
        
        public static string MustBeLoggedIn {
            get {
                return ResourceManager.GetString("MustBeLoggedIn", resourceCulture);
            }
        }
        
        public static string MustBeLoggedInAndOnline {
            get {
                return ResourceManager.GetString("MustBeLoggedInAndOnline", resourceCulture);
            }
        }
        
        public static string NewTreeLocation {
            get {
                return ResourceManager.GetString("NewTreeLocation", resourceCulture);
            }
        }
        
        public static string NewTreeName {
            get {
                return ResourceManager.GetString("NewTreeName", resourceCulture);
            }
        }
        
        public static string NoConnectionCaption {
            get {
                return ResourceManager.GetString("NoConnectionCaption", resourceCulture);
            }
        }
        
        public static string NoConnectionToInternetMessage {
            get {
                return ResourceManager.GetString("NoConnectionToInternetMessage", resourceCulture);
            }
        }
        
        public static string NoConverterAvailableMessage {
            get {
                return ResourceManager.GetString("NoConverterAvailableMessage", resourceCulture);
            }
        }
        
        public static string NoDataFilesFound {
            get {
                return ResourceManager.GetString("NoDataFilesFound", resourceCulture);
            }
        }
        
        public static string NoDataFilesFoundTryAgain {
            get {
                return ResourceManager.GetString("NoDataFilesFoundTryAgain", resourceCulture);
            }
        }
        
        public static string NoInternetConn {
            get {
                return ResourceManager.GetString("NoInternetConn", resourceCulture);
            }
        }
        
        public static string NoInternetConnHint {
            get {
                return ResourceManager.GetString("NoInternetConnHint", resourceCulture);
            }
        }
        
        public static string NotConnectedCaption {
            get {
                return ResourceManager.GetString("NotConnectedCaption", resourceCulture);
            }
        }
        
        public static string NotLoggedInCaption {
            get {
                return ResourceManager.GetString("NotLoggedInCaption", resourceCulture);
            }
        }
        
        public static string NumberOfAncestorGenerations {
            get {
                return ResourceManager.GetString("NumberOfAncestorGenerations", resourceCulture);
            }
        }
        
        public static string NumberOfDescendantGenerations {
            get {
                return ResourceManager.GetString("NumberOfDescendantGenerations", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OlderFtmVersionTrees {
            get {
                return ResourceManager.GetString("OlderFtmVersionTrees", resourceCulture);
            }
        }
        
        public static string PasswordError {
            get {
                return ResourceManager.GetString("PasswordError", resourceCulture);
            }
        }
        
        public static string PasswordHint {
            get {
                return ResourceManager.GetString("PasswordHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Person ID.
        /// </summary>
        public static string PersonID {
            get {
                return ResourceManager.GetString("PersonID", resourceCulture);
            }
        }
        
        public static string Plan_ViewCommandString {
            get {
                return ResourceManager.GetString("Plan_ViewCommandString", resourceCulture);
            }
        }
        
        public static string Plan_ViewMenuItemText {
            get {
                return ResourceManager.GetString("Plan_ViewMenuItemText", resourceCulture);
            }
        }
        
        public static string Plan_ViewToolStripText {
            get {
                return ResourceManager.GetString("Plan_ViewToolStripText", resourceCulture);
            }
        }
        
        public static string Plan_ViewTooltip {
            get {
                return ResourceManager.GetString("Plan_ViewTooltip", resourceCulture);
            }
        }
        
        public static string ProcessErrorCaption {
            get {
                return ResourceManager.GetString("ProcessErrorCaption", resourceCulture);
            }
        }
        
        public static string ProcessErrorMessage {
            get {
                return ResourceManager.GetString("ProcessErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ?.
        /// </summary>
        public static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }
        
        public static string Recommended {
            get {
                return ResourceManager.GetString("Recommended", resourceCulture);
            }
        }
        
        public static string ShowChageLog {
            get {
                return ResourceManager.GetString("ShowChageLog", resourceCulture);
            }
        }
        
        public static string StatusSortByOption {
            get {
                return ResourceManager.GetString("StatusSortByOption", resourceCulture);
            }
        }
        
        public static string SyncChanges {
            get {
                return ResourceManager.GetString("SyncChanges", resourceCulture);
            }
        }
        
        public static string SyncOptionsTitle {
            get {
                return ResourceManager.GetString("SyncOptionsTitle", resourceCulture);
            }
        }
        
        public static string ToDownloadATreeFromTheFamilySearchFamilyTree {
            get {
                return ResourceManager.GetString("ToDownloadATreeFromTheFamilySearchFamilyTree", resourceCulture);
            }
        }
        
        public static string TreeNameSortByOption {
            get {
                return ResourceManager.GetString("TreeNameSortByOption", resourceCulture);
            }
        }
        
        public static byte[] TreeVaultLogoPdf {
            get {
                object obj = ResourceManager.GetObject("TreeVaultLogoPdf", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string TreeVaultWelcomeCaption {
            get {
                return ResourceManager.GetString("TreeVaultWelcomeCaption", resourceCulture);
            }
        }
        
        public static string TreeVaultWelcomeGetStarted {
            get {
                return ResourceManager.GetString("TreeVaultWelcomeGetStarted", resourceCulture);
            }
        }
        
        public static string TreeVaultWelcomeLearnMore {
            get {
                return ResourceManager.GetString("TreeVaultWelcomeLearnMore", resourceCulture);
            }
        }
        
        public static string TreeVaultWelcomeText1 {
            get {
                return ResourceManager.GetString("TreeVaultWelcomeText1", resourceCulture);
            }
        }
        
        public static string TreeVaultWelcomeText2 {
            get {
                return ResourceManager.GetString("TreeVaultWelcomeText2", resourceCulture);
            }
        }
        
        public static string TreeVaultWelcomeText3 {
            get {
                return ResourceManager.GetString("TreeVaultWelcomeText3", resourceCulture);
            }
        }
        
        public static string TreeVaultWelcomeTitle {
            get {
                return ResourceManager.GetString("TreeVaultWelcomeTitle", resourceCulture);
            }
        }
        
        public static string UnableToDeleteCaption {
            get {
                return ResourceManager.GetString("UnableToDeleteCaption", resourceCulture);
            }
        }
        
        public static string UnableToDeleteMessage {
            get {
                return ResourceManager.GetString("UnableToDeleteMessage", resourceCulture);
            }
        }
        
        public static string UnzippingTree {
            get {
                return ResourceManager.GetString("UnzippingTree", resourceCulture);
            }
        }
        
        public static string UpdatedFormat {
            get {
                return ResourceManager.GetString("UpdatedFormat", resourceCulture);
            }
        }
        
        public static string UpdatedTVFormat {
            get {
                return ResourceManager.GetString("UpdatedTVFormat", resourceCulture);
            }
        }
        
        public static string WebSiteNotAccessible {
            get {
                return ResourceManager.GetString("WebSiteNotAccessible", resourceCulture);
            }
        }
        
        public static string XMediaNotCompleteMissingFiles {
            get {
                return ResourceManager.GetString("XMediaNotCompleteMissingFiles", resourceCulture);
            }
        }
        
        public static string XMediaNotCompleteNoConnection {
            get {
                return ResourceManager.GetString("XMediaNotCompleteNoConnection", resourceCulture);
            }
        }
        
        public static string XMediaNotCompleteProcessError {
            get {
                return ResourceManager.GetString("XMediaNotCompleteProcessError", resourceCulture);
            }
        }
        
        public static string YouAreNotLoggedIn {
            get {
                return ResourceManager.GetString("YouAreNotLoggedIn", resourceCulture);
            }
        }
    }
}
