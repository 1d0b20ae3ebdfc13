namespace MELVOLIN.Pro.Module.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ImportFileView {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ImportFileView() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("MELVOLIN.Pro.Module.Resources.ImportFileView", typeof(ImportFileView).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import.
        /// </summary>
        internal static string ApproveButtonLabel {
            get {
                return ResourceManager.GetString("ApproveButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string CancelButtonLabel {
            get {
                return ResourceManager.GetString("CancelButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Format.
        /// </summary>
        internal static string DefinitionLabel {
            get {
                return ResourceManager.GetString("DefinitionLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delimiter.
        /// </summary>
        internal static string DelimiterLabel {
            get {
                return ResourceManager.GetString("DelimiterLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File.
        /// </summary>
        internal static string FileLabel {
            get {
                return ResourceManager.GetString("FileLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to First line holds the field names.
        /// </summary>
        internal static string ReadHeaderLabel {
            get {
                return ResourceManager.GetString("ReadHeaderLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number of records.
        /// </summary>
        internal static string RecordCountLabel {
            get {
                return ResourceManager.GetString("RecordCountLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to First record.
        /// </summary>
        internal static string StartRecordLabel {
            get {
                return ResourceManager.GetString("StartRecordLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Table name.
        /// </summary>
        internal static string TableNameLabel {
            get {
                return ResourceManager.GetString("TableNameLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import Delimited File.
        /// </summary>
        internal static string TitleLabel {
            get {
                return ResourceManager.GetString("TitleLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Longitude (X).
        /// </summary>
        internal static string XCoordinateLabel {
            get {
                return ResourceManager.GetString("XCoordinateLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Latitude (Y).
        /// </summary>
        internal static string YCoordinateLabel {
            get {
                return ResourceManager.GetString("YCoordinateLabel", resourceCulture);
            }
        }
    }
}
