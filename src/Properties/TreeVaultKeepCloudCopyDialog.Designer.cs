namespace FTM.UI.PlanModule.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TreeVaultKeepCloudCopyDialog {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TreeVaultKeepCloudCopyDialog() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FTM.UI.PlanModule.Properties.TreeVaultKeepCloudCopyDialog", typeof(TreeVaultKeepCloudCopyDialog).Assembly);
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
        
        public static string CancelCaption {
            get {
                return ResourceManager.GetString("CancelCaption", resourceCulture);
            }
        }
        
        public static string Caption {
            get {
                return ResourceManager.GetString("Caption", resourceCulture);
            }
        }
        
        public static string CompactFTMBefore {
            get {
                return ResourceManager.GetString("CompactFTMBefore", resourceCulture);
            }
        }
        
        public static string CompactFTMBeforeDescr {
            get {
                return ResourceManager.GetString("CompactFTMBeforeDescr", resourceCulture);
            }
        }
        
        public static string ConnectCaption {
            get {
                return ResourceManager.GetString("ConnectCaption", resourceCulture);
            }
        }
        
        public static string ConnectNote {
            get {
                return ResourceManager.GetString("ConnectNote", resourceCulture);
            }
        }
        
        public static string ConnectNoteDescription {
            get {
                return ResourceManager.GetString("ConnectNoteDescription", resourceCulture);
            }
        }
        
        public static string ConnectNoteDescriptionTVAlreadyExist {
            get {
                return ResourceManager.GetString("ConnectNoteDescriptionTVAlreadyExist", resourceCulture);
            }
        }
        
        public static string ContinueCaption {
            get {
                return ResourceManager.GetString("ContinueCaption", resourceCulture);
            }
        }
        
        public static string ContinueCaptionTVAlreadyExist {
            get {
                return ResourceManager.GetString("ContinueCaptionTVAlreadyExist", resourceCulture);
            }
        }
        
        public static string DescriptionConnect {
            get {
                return ResourceManager.GetString("DescriptionConnect", resourceCulture);
            }
        }
        
        public static string DescriptionConnectTVAlreadyExist {
            get {
                return ResourceManager.GetString("DescriptionConnectTVAlreadyExist", resourceCulture);
            }
        }
        
        public static string HeaderConnect {
            get {
                return ResourceManager.GetString("HeaderConnect", resourceCulture);
            }
        }
        
        public static string HeaderConnectTVAlreadyExist {
            get {
                return ResourceManager.GetString("HeaderConnectTVAlreadyExist", resourceCulture);
            }
        }
        
        public static string HelpCaption {
            get {
                return ResourceManager.GetString("HelpCaption", resourceCulture);
            }
        }
        
        public static string PathToolTip {
            get {
                return ResourceManager.GetString("PathToolTip", resourceCulture);
            }
        }
        
        public static string TreeHasLinkUnderAnotherAccount {
            get {
                return ResourceManager.GetString("TreeHasLinkUnderAnotherAccount", resourceCulture);
            }
        }
        
        public static string UploadFTMTreeMedia {
            get {
                return ResourceManager.GetString("UploadFTMTreeMedia", resourceCulture);
            }
        }
        
        public static string UploadFTMTreeMediaHint {
            get {
                return ResourceManager.GetString("UploadFTMTreeMediaHint", resourceCulture);
            }
        }
        
        public static string UploadFTMTreeMediaTip {
            get {
                return ResourceManager.GetString("UploadFTMTreeMediaTip", resourceCulture);
            }
        }
        
        public static string UploadingToTreeVaultCaption {
            get {
                return ResourceManager.GetString("UploadingToTreeVaultCaption", resourceCulture);
            }
        }
    }
}
