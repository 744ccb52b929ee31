// The phone's stand-in (a console platform for Xamarin.Forms, not a real device):
// the phone's main thread. One dedicated thread runs a work queue and is its own
// SynchronizationContext, so `await` continuations and async-void handlers come back to it,
// and exceptions escaping them are caught here and reported instead of ending the program.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Host
{
    internal sealed class UiLoop : SynchronizationContext
    {
        static readonly Lazy<UiLoop> s_instance = new Lazy<UiLoop>(() => new UiLoop(), LazyThreadSafetyMode.ExecutionAndPublication);

        public static UiLoop Instance => s_instance.Value;

        readonly object _gate = new object();
        readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Thread _thread;
        bool _busy;
        bool _idlePending;
        long _lastActivityMs;

        /// <summary>Called on the loop with every exception that escapes a posted item.</summary>
        public Action<Exception> Error { get; set; }

        /// <summary>Called on the loop each time its queue has drained after some work.</summary>
        public Action Idle { get; set; }

        UiLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "phone main thread" };
            _thread.Start();
        }

        public bool IsLoopThread => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (d == null)
                throw new ArgumentNullException(nameof(d));
            lock (_gate)
            {
                _queue.Enqueue((d, state));
                _lastActivityMs = _clock.ElapsedMilliseconds;
                Monitor.PulseAll(_gate);
            }
        }

        public void Post(Action action) => Post(_ => action(), null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsLoopThread)
                d(state);
            else
                Invoke(() => { d(state); return 0; }, Timeout.InfiniteTimeSpan);
        }

        public override SynchronizationContext CreateCopy() => this;

        int _operations;

        /// <summary>Async void methods (event handlers, async commands) started on the loop and not finished yet.</summary>
        public int PendingOperations => Volatile.Read(ref _operations);

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref _operations) < 0)
                Interlocked.Exchange(ref _operations, 0);
        }

        /// <summary>Runs func on the loop and returns its result (or rethrows its exception) to the caller.</summary>
        public T Invoke<T>(Func<T> func, TimeSpan timeout)
        {
            if (IsLoopThread)
                return func();

            T result = default;
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim(false))
            {
                Post(_ =>
                {
                    try { result = func(); }
                    catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
                    finally { done.Set(); }
                }, null);
                if (!done.Wait(timeout))
                    throw new TimeoutException("The phone's main thread did not answer within " + timeout.TotalSeconds + " s (is the app blocking it?).");
            }
            failure?.Throw();
            return result;
        }

        /// <summary>True when nothing ran or was queued for at least quietMs.</summary>
        public bool IsQuiet(int quietMs)
        {
            lock (_gate)
            {
                return !_busy && _queue.Count == 0 && !_idlePending
                    && _clock.ElapsedMilliseconds - _lastActivityMs >= quietMs;
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback Callback, object State) item = default;
                bool runIdle = false;
                lock (_gate)
                {
                    while (_queue.Count == 0)
                    {
                        if (_idlePending)
                        {
                            _idlePending = false;
                            runIdle = true;
                            break;
                        }
                        _busy = false;
                        Monitor.Wait(_gate);
                    }
                    if (!runIdle)
                        item = _queue.Dequeue();
                    _busy = true;
                }

                try
                {
                    if (runIdle)
                        Idle?.Invoke();
                    else
                        item.Callback(item.State);
                }
                catch (Exception ex)
                {
                    try { Error?.Invoke(ex); }
                    catch { /* reporting must never end the loop */ }
                }
                finally
                {
                    lock (_gate)
                    {
                        _lastActivityMs = _clock.ElapsedMilliseconds;
                        if (!runIdle)
                            _idlePending = true;
                    }
                }
            }
        }
    }
}
