// Stand-in for the ArcGIS Pro host: its worker thread (QueuedTask) and progressors.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace ArcGIS.Desktop.Framework.Threading.Tasks
{
    /// <summary>
    /// Runs work on one worker thread, in the order it was queued; work queued from the worker
    /// itself runs inline.
    /// </summary>
    public static class QueuedTask
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly Thread Worker;

        static QueuedTask()
        {
            Worker = new Thread(() =>
            {
                foreach (var action in Queue.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true, Name = "QueuedTask" };
            Worker.Start();
        }

        public static bool OnWorker => Thread.CurrentThread == Worker;

        public static Task Run(Action action) => Run<object>(() => { action(); return null; });

        public static Task Run(Action action, Progressor progressor) => Run(action);

        public static Task<T> Run<T>(Func<T> function, Progressor progressor) => Run(function);

        public static Task<T> Run<T>(Func<T> function)
        {
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            void Execute()
            {
                try
                {
                    completion.SetResult(function());
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            }

            if (OnWorker)
            {
                Execute();
            }
            else
            {
                Queue.Add(Execute);
            }

            return completion.Task;
        }
    }

    /// <summary>
    /// Reports the progress of queued work.
    /// </summary>
    public class Progressor
    {
        public static Progressor None { get; } = new Progressor(CancellationToken.None);

        internal Progressor(CancellationToken token) => CancellationToken = token;

        public string Status { get; set; }

        public CancellationToken CancellationToken { get; }
    }

    /// <summary>
    /// A progress dialog; here it holds its texts and shows nothing.
    /// </summary>
    public class ProgressDialog
    {
        public ProgressDialog(string message, string cancelMessage, bool hideDialog)
        {
            Message = message;
            CancelMessage = cancelMessage;
        }

        public string Message { get; }

        public string CancelMessage { get; }
    }

    /// <summary>
    /// A progressor that can be cancelled through its source.
    /// </summary>
    public class CancelableProgressorSource
    {
        public CancelableProgressorSource(ProgressDialog dialog)
        {
            CancellationTokenSource = new CancellationTokenSource();
            Progressor = new Progressor(CancellationTokenSource.Token);
        }

        public CancellationTokenSource CancellationTokenSource { get; }

        public Progressor Progressor { get; }

        public uint Max { get; set; }

        public uint Value { get; set; }
    }
}
