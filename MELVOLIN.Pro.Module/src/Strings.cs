/*
 * Constant ids passed to the framework for state conditions, a dock pane and other names. Each
 * value equals its name except ClipboardContainsUnicodeTextCondition, whose value is lower-case,
 * so lookups must use the value rather than the constant's name.
 */
namespace MELVOLIN.Pro.Module
{
    public class Strings
    {
        public const string esri_mapping_singleLayerSelectedCondition =
            "esri_mapping_singleLayerSelectedCondition";
        public const string esri_mapping_singleStandaloneTableSelectedCondition =
            "esri_mapping_singleStandaloneTableSelectedCondition";
        public const string MELVOLIN_Pro_Module_ViewModel_TableViewDockpane =
            "MELVOLIN_Pro_Module_ViewModel_TableViewDockpane";
        public const string melvolin_module_licensed = "melvolin_module_licensed";
        public const string ClipboardContainsUnicodeTextCondition =
            "clipboard_contains_unicodetext_condition";
        public const string TableViewDockpane = "TableViewDockpane";
        public const string Name = "Name";

    }
}
