/*
 * Event data carrying an IProgressable and an IArcGisMapMemberWrapper dataset as settable
 * properties.
 */
using System;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.Pro.Workflow;

namespace MELVOLIN.Pro.Module
{
    class ProgressEventArgs : EventArgs
    {
        internal IProgressable Progressable { get; set; }
        internal IArcGisMapMemberWrapper Dataset { get; set; }
    }
}
