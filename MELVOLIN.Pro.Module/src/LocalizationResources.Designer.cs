namespace MELVOLIN.Pro.Module {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class LocalizationResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Diese Eigenschaft wird von Support-Tools für ASP.NET verwendet.")]
        internal LocalizationResources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MELVOLIN.Pro.Module.LocalizationResources", typeof(LocalizationResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DatasourceNotSupportedMessage {
            get {
                return ResourceManager.GetString("DatasourceNotSupportedMessage", resourceCulture);
            }
        }
        
        internal static string GettingRowCountFailed {
            get {
                return ResourceManager.GetString("GettingRowCountFailed", resourceCulture);
            }
        }
        
        internal static string LoadFileMessage {
            get {
                return ResourceManager.GetString("LoadFileMessage", resourceCulture);
            }
        }

        internal static string ManualFileName {
            get {
                return ResourceManager.GetString("ManualFileName", resourceCulture);
            }
        }

        internal static string ManualNotFoundMessage {
            get {
                return ResourceManager.GetString("ManualNotFoundMessage", resourceCulture);
            }
        }

        internal static string MessageBoxCaption {
            get {
                return ResourceManager.GetString("MessageBoxCaption", resourceCulture);
            }
        }

        internal static string NoMapExists {
            get {
                return ResourceManager.GetString("NoMapExists", resourceCulture);
            }
        }
        
        internal static string ProgressCancelLoadingDataCaption {
            get {
                return ResourceManager.GetString("ProgressCancelLoadingDataCaption", resourceCulture);
            }
        }
        
        internal static string ProgressComitMessage {
            get {
                return ResourceManager.GetString("ProgressComitMessage", resourceCulture);
            }
        }
        
        internal static string ProgressCreatingTableMessage {
            get {
                return ResourceManager.GetString("ProgressCreatingTableMessage", resourceCulture);
            }
        }
        
        internal static string ProgressDataMessage {
            get {
                return ResourceManager.GetString("ProgressDataMessage", resourceCulture);
            }
        }
        
        internal static string ProgressLoadingDataMessage {
            get {
                return ResourceManager.GetString("ProgressLoadingDataMessage", resourceCulture);
            }
        }

        internal static string TableViewHeading {
            get {
                return ResourceManager.GetString("TableViewHeading", resourceCulture);
            }
        }
    }
}
