/*
 * Runs an action repeatedly on a System.Timers.Timer, either without end or until a budget of
 * whole seconds is used up, and then reports the stop through a second action. The constructor
 * builds the timer. Start refills the budget and can fire once at once. Each tick either fires or,
 * when the budget is used up, stops with notification, and Dispose closes the timer. Both actions
 * run on thread-pool threads and may overlap.
 */
using System;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace dalnetix.UI.Util
{
    public sealed class CyclicActivator : IDisposable
    {
        private Action fireAction;
        private Action stopAction;
        private Timer timer;
        private TimeSpan interval;
        private TimeSpan period;
        /// <summary>
        /// Budget left in timed mode; Start sets it to period and each tick that fires takes one
        /// interval off it.
        /// </summary>
        private TimeSpan timeSpan;
        private bool disposed;
        private bool perpetual;

        public CyclicActivator(Action fireAction, Action stopAction, int interval)
            : this(fireAction, stopAction, 0, interval, true)
        {
        }

        public CyclicActivator(Action fireAction, Action stopAction, int period, int interval)
            : this(fireAction, stopAction, period, interval, false)
        {
        }

        public CyclicActivator(Action fireAction, Action stopAction, int period, int interval, bool perpetual)
        {
            this.fireAction = fireAction;
            this.stopAction = stopAction;
            // period counts seconds and interval counts milliseconds, so period 10 with interval
            // 2000 means ten seconds in steps of two seconds.
            this.period = new TimeSpan(0, 0, period);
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
        /// Calling Start again refills the budget; runAhead queues one extra fireAction call on the
        /// thread pool, and that call does not count against the budget.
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

            // timer is null only after Dispose, so Start after Dispose builds a new timer.
            if (timer == null)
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
        /// stopAction runs only when notify is true, on the thread that calls Stop; the public
        /// Stop() passes false, so only the end of the budget sends a notice.
        /// </summary>
        public void Stop(bool notify)
        {
            timer.Stop();

            if (notify && stopAction != null)
            {
                stopAction();
            }
        }
        
        #region Class internals

        private void Initialize()
        {
            CreateTimer();
        }

        private void CreateTimer()
        {
            // System.Timers.Timer rejects an interval of zero or less, so interval must be
            // positive; AutoReset keeps its default, so the timer repeats.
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
        /// With period 5 and interval 2000 the budget goes 5s, 3s, 1s, then -1s: three ticks fire
        /// and the fourth stops with notification, and a period of 0 stops on the first tick.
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

        private void Trigger()
        {
            if (fireAction != null)
            {
                fireAction();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The disposed flag turns repeated Dispose calls into no-ops.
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
