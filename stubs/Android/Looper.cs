// Stand-in for Android's main looper: the app's one UI thread, with its own SynchronizationContext
// and the MAUI dispatcher that posts to it.
using Microsoft.Maui.Dispatching;

namespace Android.OS
{
    public class Looper
    {
        [ThreadStatic] private static Looper _myLooper;
        private readonly Queue<Action> _queue = new();
        private DateTime _lastWork = DateTime.UtcNow;
        private bool _running;

        /// <summary>The exception that escaped the app's code and ended the looper, as Android ends the app.</summary>
        public Exception Crash { get; private set; }

        internal IDispatcher Dispatcher { get; }

        private Looper()
        {
            Dispatcher = new LooperDispatcher(this);
            // Unlike Android's prepareMainLooper, which makes the calling thread the main looper,
            // this starts a new background thread named main and runs the loop there.
            var thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>Starts a new UI thread, whose dispatcher MAUI's objects created on it use.</summary>
        public static Looper PrepareMainLooper()
        {
            DispatcherProvider.SetCurrent(new LooperDispatcherProvider());
            return new Looper();
        }

        public bool IsCurrentThread => _myLooper == this;

        public void Post(Action action)
        {
            lock (_queue)
            {
                _queue.Enqueue(action);
                Monitor.Pulse(_queue);
            }
        }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public T Run<T>(Func<T> function)
        {
            if (IsCurrentThread)
                return function();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception e) { done.SetException(e); }
            });
            while (!done.Task.IsCompleted)
            {
                if (Crash != null)
                    throw new InvalidOperationException("The app has crashed.", Crash);
                done.Task.Wait(50);
            }
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until nothing has run on the UI thread for the quiet time, or the looper has crashed.</summary>
        public void WaitIdle(TimeSpan quiet)
        {
            while (true)
            {
                lock (_queue)
                {
                    if (Crash != null || (_queue.Count == 0 && !_running && DateTime.UtcNow - _lastWork >= quiet))
                        return;
                }
                Thread.Sleep(20);
            }
        }

        private void Loop()
        {
            _myLooper = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action action;
                lock (_queue)
                {
                    while (_queue.Count == 0)
                        Monitor.Wait(_queue);
                    action = _queue.Dequeue();
                    _running = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // The exception is kept in Crash and only this loop stops; the process goes
                    // on, while on Android the app would end.
                    lock (_queue)
                        Crash = e;
                    return;
                }
                finally
                {
                    lock (_queue)
                    {
                        _running = false;
                        _lastWork = DateTime.UtcNow;
                    }
                }
            }
        }

        private class LooperSynchronizationContext(Looper looper) : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Run(() => { d(state); return 0; });

            public override SynchronizationContext CreateCopy() => this;
        }

        private class LooperDispatcherProvider : IDispatcherProvider
        {
            public IDispatcher GetForCurrentThread() => _myLooper?.Dispatcher;
        }

        private class LooperDispatcher(Looper looper) : IDispatcher
        {
            public bool IsDispatchRequired => !looper.IsCurrentThread;

            public bool Dispatch(Action action)
            {
                looper.Post(action);
                return true;
            }

            public bool DispatchDelayed(TimeSpan delay, Action action)
            {
                Task.Delay(delay).ContinueWith(_ => looper.Post(action));
                return true;
            }

            /// <summary>
            /// This throws, unlike MAUI's Android dispatcher, which gives a timer that ticks on the
            /// UI thread.
            /// </summary>
            public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        }
    }
}
