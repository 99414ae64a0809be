// Stand-in for Android's main (UI) thread and its Looper: one dedicated thread runs the posted UI
// work in order; timers and the animation ticker post their ticks to it; it is the
// SynchronizationContext of that thread, so an `await` there resumes there, as on a phone.
// Hooks for the phone program and tests: InvokeAsync (run work there and wait for it) and
// WaitIdle (wait until the app has settled; HTTP requests in flight count as work).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class MainThread
    {
        readonly object _gate = new object();
        readonly Queue<(Action, bool)> _queue = new Queue<(Action, bool)>();
        readonly Thread _thread;
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly List<Exception> _errors = new List<Exception>();
        bool _running;
        int _work, _loud;
        long _lastActivity;

        public MainThread()
        {
            Context = new LoopContext(this);
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
            HttpWatch.Start(this);
        }

        /// <summary>The context of the main thread: Post runs work there.</summary>
        public SynchronizationContext Context { get; }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>Exceptions that escaped UI work (a phone would crash; this one records them, prints them and goes on).</summary>
        public IReadOnlyList<Exception> Errors { get { lock (_gate) return _errors.ToArray(); } }

        public event Action<Exception> UnhandledException;

        /// <summary>Set by the phone: true while its network is off; HTTP requests then fail as on a phone without a connection.</summary>
        public Func<bool> NetworkDown { get; set; }

        /// <summary>Queues work for the main thread (Android's Handler.Post).</summary>
        public void Post(Action action) => Post(action, false);

        /// <summary>Queues a tick of a clock that runs faster than the quiet time: it does not count as work, else a ticking clock on screen would never let the app settle.</summary>
        public void PostTick(Action action) => Post(action, true);

        void Post(Action action, bool quiet)
        {
            lock (_gate)
            {
                _queue.Enqueue((action, quiet));
                if (!quiet) _loud++;
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>Runs the work on the main thread and completes when it (and the Task it returns) has.</summary>
        public Task InvokeAsync(Func<Task> work) => InvokeAsync<object>(async () => { await work(); return null; });

        public Task InvokeAsync(Action work) => InvokeAsync<object>(() => { work(); return Task.FromResult<object>(null); });

        public Task<T> InvokeAsync<T>(Func<T> work) => InvokeAsync(() => Task.FromResult(work()));

        public Task<T> InvokeAsync<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }

        /// <summary>
        /// Marks outside work in progress (the main thread does not count as idle until it is disposed).
        /// HTTP requests made through HttpClient are marked so by themselves.
        /// </summary>
        public IDisposable BeginWork()
        {
            lock (_gate) _work++;
            return new WorkMark(this);
        }

        /// <summary>
        /// Waits until nothing is queued or running, no marked work (such as an HTTP request) is in
        /// progress, and that has lasted for <paramref name="quiet"/> (default 300 ms), so that
        /// short delays and timers that chain more work are waited for. Returns false if
        /// <paramref name="max"/> passed first. Not to be called on the main thread itself.
        /// </summary>
        public bool WaitIdle(TimeSpan max, TimeSpan? quiet = null)
        {
            if (IsCurrent) throw new InvalidOperationException("WaitIdle cannot run on the main thread.");
            long settle = (long)(quiet ?? TimeSpan.FromMilliseconds(300)).TotalMilliseconds;
            long deadline = _clock.ElapsedMilliseconds + (long)max.TotalMilliseconds;
            lock (_gate)
            {
                while (true)
                {
                    long now = _clock.ElapsedMilliseconds;
                    if (_loud > 0 || _running || _work > 0) _lastActivity = now;
                    else if (now - _lastActivity >= settle) return true;
                    if (now >= deadline) return false;
                    Monitor.Wait(_gate, (int)Math.Max(1, Math.Min(20, deadline - now)));
                }
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action next;
                bool quiet;
                lock (_gate)
                {
                    while (_queue.Count == 0) Monitor.Wait(_gate);
                    (next, quiet) = _queue.Dequeue();
                    if (!quiet) _loud--;
                    _running = !quiet;
                }
                try { next(); }
                catch (Exception ex)
                {
                    lock (_gate) _errors.Add(ex);
                    Console.Error.WriteLine("Unhandled exception on the main thread: " + ex);
                    UnhandledException?.Invoke(ex);
                }
                finally
                {
                    lock (_gate)
                    {
                        _running = false;
                        if (!quiet) _lastActivity = _clock.ElapsedMilliseconds;
                        Monitor.PulseAll(_gate);
                    }
                }
            }
        }

        void EndWork()
        {
            lock (_gate)
            {
                _work--;
                _lastActivity = _clock.ElapsedMilliseconds;
                Monitor.PulseAll(_gate);
            }
        }

        sealed class WorkMark : IDisposable
        {
            MainThread _owner;
            public WorkMark(MainThread owner) { _owner = owner; }
            public void Dispose() => Interlocked.Exchange(ref _owner, null)?.EndWork();
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly MainThread _owner;
            public LoopContext(MainThread owner) { _owner = owner; }
            public override void Post(SendOrPostCallback d, object state) => _owner.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (_owner.IsCurrent) d(state);
                else _owner.InvokeAsync(() => d(state)).GetAwaiter().GetResult();
            }
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Counts HttpClient requests in flight as work, from the runtime's own diagnostic events.</summary>
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            readonly MainThread _owner;
            readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, IDisposable> _open = new();
            HttpWatch(MainThread owner) { _owner = owner; }
            public static void Start(MainThread owner) => DiagnosticListener.AllListeners.Subscribe(new HttpWatch(owner));

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                var activity = Activity.Current;
                if (activity == null) return;
                if (e.Key.EndsWith(".Start", StringComparison.Ordinal) && _owner.NetworkDown?.Invoke() == true)
                    throw new System.Net.Http.HttpRequestException("Network is unreachable");
                if (e.Key.EndsWith(".Start", StringComparison.Ordinal)) _open.AddOrUpdate(activity, _owner.BeginWork());
                else if (e.Key.EndsWith(".Stop", StringComparison.Ordinal) && _open.TryGetValue(activity, out var mark))
                {
                    _open.Remove(activity);
                    mark.Dispose();
                }
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
