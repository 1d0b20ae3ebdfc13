// Stand-in for the ArcGIS Pro host's geoprocessing (ArcGIS.Desktop.Core.Geoprocessing). The host's
// tools are not here: every tool run fails.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ArcGIS.Desktop.Core.Geoprocessing
{
    public interface IGPResult
    {
        bool IsCanceled { get; }

        bool IsFailed { get; }
    }

    public static class Geoprocessing
    {
        private class GPResult : IGPResult
        {
            public bool IsCanceled => false;

            public bool IsFailed => true;
        }

        public static IReadOnlyList<string> MakeValueArray(params object[] arguments) =>
            arguments.Select(a => a == null ? string.Empty : System.Convert.ToString(a, CultureInfo.InvariantCulture)).ToList();

        public static Task<IGPResult> ExecuteToolAsync(string toolPath, IEnumerable<string> values) =>
            Task.FromResult<IGPResult>(new GPResult());
    }
}
