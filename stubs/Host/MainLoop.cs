// Stand-in for the phone's main (UI) thread: one thread that runs posted work, await
// continuations and timer callbacks in order. The rest of the host and the tests pump it
// through Invoke and wait on it with WaitIdle.
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

namespace Capture.Host
{
    public sealed class MainLoop : IDisposable
    {
        readonly object _gate = new object();
        readonly Queue<Action> _work = new Queue<Action>();
        readonly List<(DateTime Due, long Seq, TimeSpan Interval, Func<bool> Callback)> _timers = new List<(DateTime, long, TimeSpan, Func<bool>)>();
        readonly Thread _thread;
        long _seq;
        int _operations;
        bool _busy, _stopped;

        /// <summary>Unhandled exceptions of the work run here (on a phone they would end the app).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>Runs on the loop each time its queue has run empty.</summary>
        public event Action Drained;

        /// <summary>Tells WaitIdle that the work left is waiting for the user (an open alert).</summary>
        public Func<bool> WaitsForUser { get; set; } = () => false;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        public void Post(Action action)
        {
            lock (_gate)
            {
                _work.Enqueue(action);
                Monitor.PulseAll(_gate);
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_gate)
            {
                _timers.Add((DateTime.UtcNow + interval, _seq++, interval, callback));
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsMainThread)
            {
                return function();
            }
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        /// <summary>
        /// Waits until no work is queued and no async void method that started on the main thread
        /// is still running (or the rest waits for the user), and it stays so for a short while.
        /// Returns false when the timeout passes first.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            var quietSince = DateTime.MaxValue;
            while (DateTime.UtcNow < end)
            {
                bool idle;
                lock (_gate)
                {
                    idle = !_busy && _work.Count == 0 && (_operations == 0 || WaitsForUser());
                }
                if (!idle)
                {
                    quietSince = DateTime.MaxValue;
                }
                else if (quietSince == DateTime.MaxValue)
                {
                    quietSince = DateTime.UtcNow;
                }
                else if (DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(100))
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        public void Dispose()
        {
            lock (_gate)
            {
                _stopped = true;
                Monitor.PulseAll(_gate);
            }
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new Context(this));
            while (true)
            {
                Action next = null;
                lock (_gate)
                {
                    while (!_stopped && (next = Next()) == null)
                    {
                        _busy = false;
                        var wait = _timers.Count == 0 ? Timeout.InfiniteTimeSpan : Earliest().Due - DateTime.UtcNow;
                        if (wait > TimeSpan.Zero || wait == Timeout.InfiniteTimeSpan)
                        {
                            Monitor.Wait(_gate, wait);
                        }
                    }
                    if (_stopped)
                    {
                        return;
                    }
                    _busy = true;
                }
                Execute(next);
                bool drained;
                lock (_gate)
                {
                    drained = _work.Count == 0;
                }
                if (drained)
                {
                    Execute(() => Drained?.Invoke());
                }
            }
        }

        // The next queued work item, or else a timer that is due (rescheduled while it returns true).
        Action Next()
        {
            if (_work.Count > 0)
            {
                return _work.Dequeue();
            }
            if (_timers.Count == 0 || Earliest().Due > DateTime.UtcNow)
            {
                return null;
            }
            var timer = Earliest();
            _timers.Remove(timer);
            return () =>
            {
                if (timer.Callback())
                {
                    lock (_gate)
                    {
                        _timers.Add((DateTime.UtcNow + timer.Interval, _seq++, timer.Interval, timer.Callback));
                    }
                }
            };
        }

        (DateTime Due, long Seq, TimeSpan Interval, Func<bool> Callback) Earliest()
        {
            var first = _timers[0];
            foreach (var timer in _timers)
            {
                if (timer.Due < first.Due || (timer.Due == first.Due && timer.Seq < first.Seq))
                {
                    first = timer;
                }
            }
            return first;
        }

        void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>Keeps an exception that the app left unhandled on the main thread.</summary>
        public void Report(Exception e)
        {
            Console.Error.WriteLine("[host] unhandled on the main thread: " + e);
            // On a phone this ends the app, and the crash reporter keeps a report for the next start.
            var dataDir = Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR");
            if (dataDir != null)
                File.AppendAllText(Path.Combine(dataDir, "crash-reports.txt"), e + Environment.NewLine);
            lock (_gate)
            {
                Errors.Add(e);
            }
        }

        // Await continuations come back to the main thread, as on a phone; async void methods
        // started here are counted, so that WaitIdle waits for them.
        sealed class Context : SynchronizationContext
        {
            readonly MainLoop _loop;

            public Context(MainLoop loop) => _loop = loop;

            public override void Post(SendOrPostCallback d, object state) => _loop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _loop.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            public override void OperationStarted() => Interlocked.Increment(ref _loop._operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref _loop._operations);
        }
    }
}
