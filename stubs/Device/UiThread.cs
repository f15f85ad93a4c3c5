// Stand-in for the phone's UI (main) thread and its looper: one thread that runs posted work in
// order under its own SynchronizationContext, so awaits on it come back to it. It also counts what
// is still to do (queued work and unfinished async void handlers) so that the text screen can tell
// when a tap has settled. Timer ticks run under a second context that is not counted, so a timer
// that fires forever does not keep the screen from settling.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace DeviceStandIn
{
    internal sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State, SynchronizationContext Context, bool Counted)> queue =
            new BlockingCollection<(SendOrPostCallback, object, SynchronizationContext, bool)>();
        readonly Thread thread;
        int pending;     // counted items queued or running
        int operations;  // async void methods started on this thread and not finished yet

        public UiThread()
        {
            Timers = new TimerContext(this);
            thread = new Thread(Loop) { IsBackground = true, Name = "UI thread (device stand-in)" };
            thread.Start();
        }

        /// <summary>The uncounted context that timer ticks run under.</summary>
        public SynchronizationContext Timers { get; }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>True while counted work is queued or running, or an async void handler is unfinished.</summary>
        public bool Busy => Volatile.Read(ref pending) > 0 || Volatile.Read(ref operations) > 0;

        /// <summary>True while counted work is queued or running.</summary>
        public bool HasWork => Volatile.Read(ref pending) > 0;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(d, state, this, true);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(s => { try { d(s); } catch (Exception e) { error = e; } finally { done.Set(); } }, state, this, true);
                done.Wait();
            }
            if (error != null)
                throw error;
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>Runs the function on this thread and returns its result; uncounted (for the screen's own reads).</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(_ => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } }, null, this, false);
                done.Wait();
            }
            if (error != null)
                throw error;
            return result;
        }

        /// <summary>Runs the action on this thread, counted, and waits for it.</summary>
        public void Run(Action action) => Send(_ => action(), null);

        internal void Enqueue(SendOrPostCallback d, object state, SynchronizationContext context, bool counted)
        {
            if (counted)
                Interlocked.Increment(ref pending);
            queue.Add((d, state, context, counted));
        }

        void Loop()
        {
            foreach (var item in queue.GetConsumingEnumerable())
            {
                SetSynchronizationContext(item.Context);
                try
                {
                    item.Callback(item.State);
                }
                catch (Exception e)
                {
                    // On the phone an unhandled exception on the UI thread ends the app; here it is shown.
                    DeviceConsole.Print("(unhandled exception) " + e);
                }
                finally
                {
                    if (item.Counted)
                        Interlocked.Decrement(ref pending);
                }
            }
        }

        sealed class TimerContext : SynchronizationContext
        {
            readonly UiThread ui;
            public TimerContext(UiThread ui) { this.ui = ui; }
            public override void Post(SendOrPostCallback d, object state) => ui.Enqueue(d, state, this, false);
            public override void Send(SendOrPostCallback d, object state) => ui.Send(d, state);
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
