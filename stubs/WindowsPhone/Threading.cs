// Stand-in for Silverlight's UI thread (System.Windows.Threading): the dispatcher's queue, its
// timers and the synchronization context that brings awaited work back to the UI thread.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherOperation
    {
    }

    public class Dispatcher
    {
        readonly Thread thread;
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        readonly AutoResetEvent posted = new AutoResetEvent(false);
        readonly Stopwatch clock = Stopwatch.StartNew();

        internal Dispatcher(Thread thread) { this.thread = thread; }

        /// <summary>Milliseconds since the dispatcher started.</summary>
        internal long Now { get { return clock.ElapsedMilliseconds; } }

        public bool CheckAccess() { return Thread.CurrentThread == thread; }

        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (queue) queue.Enqueue(a);
            posted.Set();
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return BeginInvoke(() => d.DynamicInvoke(args));
        }

        internal void AddTimer(DispatcherTimer timer) { lock (queue) if (!timers.Contains(timer)) timers.Add(timer); posted.Set(); }
        internal void RemoveTimer(DispatcherTimer timer) { lock (queue) timers.Remove(timer); }

        /// <summary>Runs an action on the UI thread; an exception that the app doesn't handle ends it.</summary>
        internal static void Run(Action a)
        {
            try
            {
                a();
            }
            catch (Exception ex) when (!(ex is AppCrashException))
            {
                Exception inner = ex;
                while (inner is Reflection.TargetInvocationException && inner.InnerException != null) inner = inner.InnerException;
                if (Application.Current == null || !Application.Current.HandleException(inner)) throw new AppCrashException(inner);
            }
        }

        /// <summary>Runs what is queued, new posts included, until the queue is empty.</summary>
        internal void RunPending()
        {
            for (int i = 0; i < 100000; i++)
            {
                Action a;
                lock (queue)
                {
                    if (queue.Count == 0) return;
                    a = queue.Dequeue();
                }
                Run(a);
            }
        }

        /// <summary>Runs the queue and the timers as they fall due for the given time.</summary>
        internal void Pump(int milliseconds)
        {
            long end = Now + milliseconds;
            // In this stub, timers fire only while this loop runs, and the loop picks the earliest
            // due timer by scanning all timers after each drain of the queue. Silverlight's UI
            // thread runs timers and posted work on its own, in real time. Here nothing posted or
            // timed runs until RunPending is called, as Pump does.
            while (true)
            {
                RunPending();
                long next = end;
                DispatcherTimer due = null;
                lock (queue)
                    foreach (DispatcherTimer timer in timers)
                        if (timer.Due < next) { next = timer.Due; due = timer; }
                if (due != null && next <= Now)
                {
                    Run(due.Fire);
                    continue;
                }
                if (Now >= end) break;
                posted.WaitOne((int)Math.Max(1, next - Now));
            }
            RunPending();
        }
    }

    /// <summary>An exception that reached the UI thread's loop and that the app left unhandled.</summary>
    internal class AppCrashException : Exception
    {
        internal AppCrashException(Exception inner) : base(inner.GetType().Name + ": " + inner.Message, inner) { }
    }

    public class DispatcherTimer
    {
        readonly Dispatcher dispatcher = Deployment.Current.Dispatcher;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        internal long Due;

        public event EventHandler Tick;

        public void Start()
        {
            Due = dispatcher.Now + (long)Interval.TotalMilliseconds;
            IsEnabled = true;
            dispatcher.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            dispatcher.RemoveTimer(this);
        }

        internal void Fire()
        {
            Due = dispatcher.Now + Math.Max(1, (long)Interval.TotalMilliseconds);
            if (Tick != null) Tick(this, EventArgs.Empty);
        }
    }

    /// <summary>Posts continuations of awaited work to the UI thread's queue.</summary>
    internal class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;
        internal DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }

        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (dispatcher.CheckAccess()) { d(state); return; }
            ManualResetEvent done = new ManualResetEvent(false);
            dispatcher.BeginInvoke(() => { try { d(state); } finally { done.Set(); } });
            done.WaitOne();
        }

        public override SynchronizationContext CreateCopy() { return this; }
    }
}
