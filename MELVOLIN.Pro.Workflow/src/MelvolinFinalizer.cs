/*
 * Forces a full garbage collection, waits for pending finalizers to run, and then records that
 * this has happened.
 */
using System;

namespace MELVOLIN.Pro.Workflow
{
    internal class MelvolinFinalizer
    {
        internal bool HasFinalized { get; private set; }

        internal void CollectAndFinalize()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            this.HasFinalized = true;
        }
    }
}
