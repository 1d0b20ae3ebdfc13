using System.Reflection;
using System.Threading;
using MELVOLIN.Pro.Module;
using Xunit;

namespace MELVOLIN.Tests.Module;

public class OpenStandaloneTableTests
{
    /// <summary>
    /// Counts the asynchronous operations started on it and drops their continuations.
    /// </summary>
    private sealed class CountingContext : SynchronizationContext
    {
        public int Started;

        public override void OperationStarted() => Started++;

        public override void Post(SendOrPostCallback d, object? state)
        {
        }
    }

    [Fact]
    public void ClickWithNoStandaloneTableSelectedAddsNothing()
    {
        // No map view is active here, so no standalone table is selected.
        var previous = SynchronizationContext.Current;
        var context = new CountingContext();
        SynchronizationContext.SetSynchronizationContext(context);
        try
        {
            typeof(CreateMelvolinTableFromStandaloneTable)
                .GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(new CreateMelvolinTableFromStandaloneTable(), null);
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        // The model's Add is async void and would have started on the context.
        Assert.Equal(0, context.Started);
    }
}
