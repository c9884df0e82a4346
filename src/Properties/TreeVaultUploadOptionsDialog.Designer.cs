namespace FTM.UI.PlanModule.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TreeVaultUploadOptionsDialog {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TreeVaultUploadOptionsDialog() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FTM.UI.PlanModule.Properties.TreeVaultUploadOptionsDialog", typeof(TreeVaultUploadOptionsDialog).Assembly);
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
        
        public static string Header {
            get {
                return ResourceManager.GetString("Header", resourceCulture);
            }
        }
        
        public static string HelpCaption {
            get {
                return ResourceManager.GetString("HelpCaption", resourceCulture);
            }
        }
        
        public static string OKCaption {
            get {
                return ResourceManager.GetString("OKCaption", resourceCulture);
            }
        }
        
        public static string UploadFTMCloud {
            get {
                return ResourceManager.GetString("UploadFTMCloud", resourceCulture);
            }
        }
        
        public static string UploadFTMCloudHint {
            get {
                return ResourceManager.GetString("UploadFTMCloudHint", resourceCulture);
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
    }
}
