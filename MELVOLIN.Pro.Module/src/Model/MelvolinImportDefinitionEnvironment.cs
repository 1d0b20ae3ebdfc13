using System.Collections.ObjectModel;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// The import definitions offered for delimited text files.
    /// </summary>
    internal static class MelvolinImportDefinitionEnvironment
    {
        /// <summary>
        /// New definitions on every call, so the fields found in one import are not carried into
        /// the next.
        /// </summary>
        internal static ObservableCollection<MelvolinImportDefinition> GetAllImportDefinitions()
        {
            return new ObservableCollection<MelvolinImportDefinition>
            {
                new MelvolinImportDefinition("Comma separated", ",", true),
                new MelvolinImportDefinition("Semicolon separated", ";", true),
                new MelvolinImportDefinition("Tab separated", "\t", true)
            };
        }
    }
}
