// Stand-in for the phone's UI (main) thread and its message loop (Android's Looper): one thread that runs
// posted work, BeginInvokeOnMainThread, Device.StartTimer timers and await continuations (it is that
// thread's SynchronizationContext), and tells when the app has nothing left to do.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PhoneHost
{
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly object _lock = new object();
        private readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        private readonly List<(DateTime Due, TimeSpan Interval, Func<bool> Callback)> _timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        private readonly Thread _thread;
        private bool _busy;
        private DateTime _lastActivity = DateTime.UtcNow;
        private long _timersAtStart;
        private int _busyWorkersAtStart;
        private DateTime _workStart = DateTime.MinValue;

        public MainLoop()
        {
            HttpActivity.Start();
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        /// <summary>Runs on the main thread after each piece of work (the platform catching up with what the app changed).</summary>
        public Action AfterEachItem { get; set; }

        /// <summary>Where exceptions that escape work on the main thread are printed (a real app would crash).</summary>
        public System.IO.TextWriter ErrorOutput { get; set; } = Console.Out;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_lock)
            {
                _queue.Enqueue((d, state));
                _lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(_lock);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        public void BeginInvoke(Action action) => Post(_ => action(), null);

        /// <summary>Runs func on the main thread and returns its result (exceptions are rethrown here).</summary>
        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Send(_ => result = func(), null);
            return result;
        }

        public void Invoke(Action action) => Send(_ => action(), null);

        /// <summary>Device.StartTimer: callback runs on the main thread every interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_lock)
            {
                _timers.Add((DateTime.UtcNow + interval, interval, callback));
                _lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// How long after the last sign of work (main-thread work, an HTTP request) background work that
        /// shows no other sign (busy thread-pool threads, new timers such as Task.Delay) is waited for.
        /// </summary>
        private static readonly TimeSpan BackgroundWorkLimit = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Call before a step (a command): from then on thread-pool threads at work and timers beyond those
        /// there now (Task.Delay) also keep the app from counting as idle, for BackgroundWorkLimit after the
        /// last other sign of work (a timer that stays, such as HttpClient's pool cleaner, costs that once).
        /// </summary>
        public void MarkWorkStart()
        {
            Interlocked.Exchange(ref _timersAtStart, Timer.ActiveCount);
            Interlocked.Exchange(ref _busyWorkersAtStart, BusyWorkers());
            lock (_lock)
                _workStart = DateTime.UtcNow;
        }

        /// <summary>
        /// Waits until the app is idle: no work queued or running on the main thread, no timer due within
        /// the quiet period, no HTTP request in flight, no thread-pool work waiting, and all that for the
        /// quiet period; see also MarkWorkStart. Returns false when timeout passed first. Returns true at
        /// once when the main thread waits for a line of input (a dialog reading the console).
        /// </summary>
        public bool WaitForIdle(TimeSpan timeout, TimeSpan quiet)
        {
            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed < timeout)
            {
                if (IsWaitingForInput)
                    return true;
                if (IsIdleFor(quiet))
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>True while the main thread is blocked reading a line from an InputReader.</summary>
        public bool IsWaitingForInput => InputReader.ReadingThread == _thread;

        private bool IsIdleFor(TimeSpan quiet)
        {
            var now = DateTime.UtcNow;
            lock (_lock)
            {
                if (_busy || _queue.Count > 0)
                    return false;
                foreach (var timer in _timers)
                    if (timer.Due <= now + quiet)
                        return false;
                if (now - _lastActivity < quiet)
                    return false;
            }
            if (HttpActivity.InFlight > 0 || now - HttpActivity.LastChange < quiet)
                return false;
            if (ThreadPool.PendingWorkItemCount > 0)
                return false;
            DateTime lastActivity;
            lock (_lock)
                lastActivity = _lastActivity > _workStart ? _lastActivity : _workStart;
            if (HttpActivity.LastChange > lastActivity)
                lastActivity = HttpActivity.LastChange;
            if (now - lastActivity < BackgroundWorkLimit)
            {
                if (BusyWorkers() > Volatile.Read(ref _busyWorkersAtStart) || Timer.ActiveCount > Interlocked.Read(ref _timersAtStart))
                    return false;
            }
            return true;
        }

        // Thread-pool threads running work now (a test runner keeps some of its own busy).
        private static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out var maxWorkers, out _);
            ThreadPool.GetAvailableThreads(out var availableWorkers, out _);
            return maxWorkers - availableWorkers;
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                SendOrPostCallback callback = null;
                object state = null;
                Func<bool> timerCallback = null;
                TimeSpan timerInterval = TimeSpan.Zero;
                lock (_lock)
                {
                    while (true)
                    {
                        if (_queue.Count > 0)
                        {
                            (callback, state) = _queue.Dequeue();
                            break;
                        }

                        var now = DateTime.UtcNow;
                        int dueIndex = -1;
                        for (int i = 0; i < _timers.Count; i++)
                            if (_timers[i].Due <= now && (dueIndex < 0 || _timers[i].Due < _timers[dueIndex].Due))
                                dueIndex = i;
                        if (dueIndex >= 0)
                        {
                            timerCallback = _timers[dueIndex].Callback;
                            timerInterval = _timers[dueIndex].Interval;
                            _timers.RemoveAt(dueIndex);
                            break;
                        }

                        var wait = TimeSpan.FromMilliseconds(-1);
                        foreach (var timer in _timers)
                        {
                            var untilDue = timer.Due - now;
                            if (wait < TimeSpan.Zero || untilDue < wait)
                                wait = untilDue;
                        }
                        Monitor.Wait(_lock, wait < TimeSpan.Zero ? Timeout.InfiniteTimeSpan : wait + TimeSpan.FromMilliseconds(1));
                    }
                    _busy = true;
                }

                try
                {
                    try
                    {
                        if (callback != null)
                            callback(state);
                        else if (timerCallback())
                            StartTimer(timerInterval, timerCallback);
                    }
                    finally
                    {
                        AfterEachItem?.Invoke();
                    }
                }
                catch (Exception e)
                {
                    ErrorOutput.WriteLine("[unhandled exception on the main thread] " + e);
                }
                finally
                {
                    lock (_lock)
                    {
                        _busy = false;
                        _lastActivity = DateTime.UtcNow;
                    }
                }
            }
        }
    }

    /// <summary>Counts HTTP requests in flight (through HttpClient's diagnostic events), so idle waits for them.</summary>
    internal static class HttpActivity
    {
        private static int _inFlight;
        private static long _lastChangeTicks = DateTime.UtcNow.Ticks;
        private static int _started;

        public static int InFlight => Volatile.Read(ref _inFlight);
        public static DateTime LastChange => new DateTime(Interlocked.Read(ref _lastChangeTicks), DateTimeKind.Utc);

        public static void Start()
        {
            if (Interlocked.Exchange(ref _started, 1) == 0)
                DiagnosticListener.AllListeners.Subscribe(new ListenerObserver());
        }

        private static void Changed(int delta)
        {
            Interlocked.Add(ref _inFlight, delta);
            Interlocked.Exchange(ref _lastChangeTicks, DateTime.UtcNow.Ticks);
        }

        private sealed class ListenerObserver : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new EventObserver(), name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        private sealed class EventObserver : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.Request")
                    Changed(1);
                else if (value.Key == "System.Net.Http.Response")
                    Changed(-1);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
