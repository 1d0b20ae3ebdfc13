/*
 * Spatial reference identified only by its settable Wkid number.
 */
using MELVOLIN.Contracts;

namespace MELVOLIN.WPF.UI.Model;

internal class SimpleSpatialReference : ISpatialReference
{
    public int Wkid { get; set; }
}
