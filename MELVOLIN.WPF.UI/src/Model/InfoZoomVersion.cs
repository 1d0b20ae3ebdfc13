namespace MELVOLIN.WPF.UI.Model;

/// <summary>
/// The versions of the table engine that have their own licence string.
/// </summary>
internal enum InfoZoomVersion
{
    InfoZoom2015,
    InfoZoom2017,
    InfoZoom2021
}
