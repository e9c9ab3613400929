// Part of the device stand-in: the phone's main thread, one thread running queued work, with the
// dispatcher and SynchronizationContext that MAUI and awaits use to come back to it.
using System.Collections.Concurrent;

namespace DeviceHost
{
    public class MainThreadLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
    {
        private readonly BlockingCollection<Action> queue = new();
        private readonly Thread thread;
        private int running;

        public MainThreadLoop()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>True while no work is queued or running.</summary>
        public bool IsIdle => queue.Count == 0 && running == 0;

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref running);
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("EXCEPTION " + ex.GetType().Name + ": " + ex.Message);
                }
                Interlocked.Decrement(ref running);
            }
        }

        /// <summary>Runs func on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (!IsDispatchRequired)
            {
                return func();
            }
            var done = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public override void Post(SendOrPostCallback d, object? state) => queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object? state) => Invoke(() => { d(state); return true; });

        public bool IsDispatchRequired => Thread.CurrentThread != thread;

        public bool Dispatch(Action action)
        {
            queue.Add(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => queue.Add(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException("the app uses no dispatcher timer");

        public IDispatcher? GetForCurrentThread() => this;
    }
}
