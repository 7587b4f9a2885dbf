// Stand-in for Xamarin.Essentials (its netstandard build throws): the phone's main (UI) thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Xamarin.Essentials
{
    // One dedicated thread, started on first use, runs queued actions in order. It carries a
    // SynchronizationContext that posts back to it, so TaskScheduler.FromCurrentSynchronizationContext
    // and awaits made on it come back to it.
    public static class MainThread
    {
        private static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private static readonly Lazy<Thread> _thread = new Lazy<Thread>(StartThread);

        /// <summary>
        /// This is false on every thread until the first action is queued, because the thread is
        /// started only then.
        /// </summary>
        public static bool IsMainThread => _thread.IsValueCreated && Thread.CurrentThread == _thread.Value;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Enqueue(action);
        }

        private static void Enqueue(Action action)
        {
            _ = _thread.Value;
            _queue.Add(action);
        }

        private static Thread StartThread()
        {
            var thread = new Thread(Run) { IsBackground = true, Name = "MainThread" };
            thread.Start();
            return thread;
        }

        private static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                // The exception is written to standard error and the loop goes on to the next
                // action. On the phone, an unhandled exception on the main thread ends the app.
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"MainThread: unhandled exception in a queued action: {e}");
                }
            }
        }

        private sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    Enqueue(() =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
