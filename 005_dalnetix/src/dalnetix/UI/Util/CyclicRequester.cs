/*
 * Polls for a value on a timer away from the UI thread and hands each result to a UI update
 * through the Dispatcher of a WPF Panel. It can run without end or for a budget of whole seconds.
 * The timing works as in CyclicActivator: the constructor builds the timer, Start refills the
 * budget and can poll once at once, and each tick either polls or, when the budget is used up,
 * stops. Results and the stop notice are posted to the UI thread and never waited on.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace dalnetix.UI.Util
{
    using System.Windows.Controls;
    public sealed class CyclicRequester<T> : IDisposable
    {
        /// <summary>
        /// Its Dispatcher receives every updateAction and stopAction call, so owner must be set
        /// whenever either action is given.
        /// </summary>
        private Panel owner;
        private Func<T> requestAction;
        private Action<T> updateAction;
        private Action stopAction;
        private Timer timer;
        private TimeSpan interval;
        private TimeSpan period;
        private TimeSpan timeSpan;
        private bool disposed;
        private bool perpetual;

        public CyclicRequester(Panel owner, Func<T> requestAction, Action<T> updateAction, Action stopAction, int interval)
            : this(owner, requestAction, updateAction, stopAction, 0, interval, true)
        {
        }

        public CyclicRequester(Panel owner, Func<T> requestAction, Action<T> updateAction, Action stopAction, int period, int interval)
            : this(owner, requestAction, updateAction, stopAction, period, interval, false)
        {
        }

        public CyclicRequester(Panel owner, Func<T> requestAction, Action<T> updateAction, Action stopAction, int period, int interval, bool perpetual)
        {
            this.owner = owner;
            this.requestAction = requestAction;
            this.updateAction = updateAction;
            this.stopAction = stopAction;
            this.period = new TimeSpan(0, 0, period);
            // period is in seconds and interval in milliseconds.
            this.interval = new TimeSpan(0, 0, 0, 0, interval);
            this.perpetual = perpetual;
            
            Initialize();
        }

        public bool IsRunning
        {
            get { return timer != null && timer.Enabled; }
        }
        
        public void Start()
        {
            Start(true);
        }

        /// <summary>
        /// Refills the budget on each call; runAhead queues one request on the thread pool at once,
        /// and that request does not count against the budget.
        /// </summary>
        public void Start(bool runAhead)
        {
            if (!perpetual)
            {
                timeSpan = period;
            }

            if (runAhead)
            {
                ThreadPool.QueueUserWorkItem(o => Trigger());
            }
            
            if(timer == null)
            {
                CreateTimer();
            }

            timer.Start();
        }

        public void Stop()
        {
            Stop(false);
        }
        
        /// <summary>
        /// stopAction is posted at Background priority without waiting, so it runs after any
        /// updates already queued at the higher Render priority.
        /// </summary>
        public void Stop(bool notify)
        {
            timer.Stop();

            if (notify && stopAction != null)
            {
                owner.Dispatcher.BeginInvoke(stopAction, DispatcherPriority.Background);
            }
        }

        #region Class internals

        private void Initialize()
        {
            CreateTimer();
        }

        private void CreateTimer()
        {
            // interval must be positive, because System.Timers.Timer rejects zero or less.
            timer = new Timer(interval.TotalMilliseconds);

            if (perpetual)
            {
                timer.Elapsed += OnPerpetualTimerElapsed;
            }
            else
            {
                timer.Elapsed += OnTemporaryTimerElapsed;
            }
        }

        private void OnPerpetualTimerElapsed(object sender, ElapsedEventArgs args)
        {
            Trigger();
        }

        /// <summary>
        /// With period 3 and interval 1000, ticks fire at budgets of 3s, 2s and 1s, and the fourth
        /// tick finds 0 and stops with notification.
        /// </summary>
        private void OnTemporaryTimerElapsed(object sender, ElapsedEventArgs args)
        {
            if (timeSpan > TimeSpan.Zero)
            {
                Trigger();
                timeSpan = timeSpan - interval;
            }
            else
            {
                Stop(true);
            }
        }

        /// <summary>
        /// requestAction runs on the timer or pool thread. Its result, or default(T) when
        /// requestAction is null, is posted to the owner's Dispatcher at Render priority;
        /// BeginInvoke does not wait, so slow UI work lets several updates queue up.
        /// </summary>
        private void Trigger()
        {
            T value = default(T);

            if (requestAction != null)
            {
                value = requestAction();
            }

            if (updateAction != null)
            {
                owner.Dispatcher.BeginInvoke(updateAction, DispatcherPriority.Render, value);
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposed flag turns repeated Dispose calls into no-ops.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && timer != null)
                {
                    timer.Close();
                }

                timer = null;
                disposed = true;
            }
        }

        #endregion
    }
}
