/*
 * A lazily created singleton that runs registered activities on a 30-second Device timer. It calls
 * each activity's start task once on start and its scheduled task on every tick. A start while
 * already running is ignored; otherwise it sets HasTimeExpired from the last stored stop time
 * before stamping the current time. Stopping clears the registrations, cancels the current token
 * and stores the stop time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using Xamarin.Forms;

namespace SharedClasses.Utilities
{
    public class TimerManager
    {
        private int timeInterval = 30;

        private CancellationTokenSource cancellation;

        private static readonly Lazy<TimerManager> instance = new Lazy<TimerManager>(() => new TimerManager(), LazyThreadSafetyMode.ExecutionAndPublication);

        private readonly List<ITimerActivity> timerActivities;

        public bool IsTimerRunning { get; set; }

        public bool HasTimeExpired { get; set; }

        private TimerManager()
        {
            timerActivities = new List<ITimerActivity>();
            cancellation = new CancellationTokenSource();
        }

        public static TimerManager Instance
        {
            get
            {
                return instance.Value;
            }
        }

        public void RegisterTimerActivity(ITimerActivity activity)
        {
            // Deduplicated by ActivityName, so a second instance with the same name is ignored.
            if (timerActivities.All(t => t.ActivityName != activity.ActivityName))
            {
                timerActivities.Add(activity);
            }
        }

        public void StartTimerActivities()
        {
            if (IsTimerRunning)
            {
                return;
            }

            IsTimerRunning = true;

            // The stored stop time is read before it is overwritten with now.
            CheckStoppedTimer();
            Xamarin.Essentials.Preferences.Set("StoppedTimerTime", DateTime.Now);

            // The callback keeps this source; after a stop swaps in a new one, the old timer sees
            // its cancelled source and returns false, while a later start's timer is unaffected.
            var cts = cancellation;

            Device.StartTimer(new TimeSpan(0, 0, timeInterval), () =>
            {
                if (cts.IsCancellationRequested)
                {
                    return false;
                }
                InvokeTimerActivities();
                return true;
            });

            OnTimerStartAcivity();
        }

        private void OnTimerStartAcivity()
        {
            // ForEach with an async lambda does not await the tasks, so this returns before the
            // activities finish.
            timerActivities.ForEach(async a =>
            {
                await a.OnStartTaskAsync().ConfigureAwait(false);
            });
        }

        public void StopTimerActivities()
        {
            timerActivities.Clear();
            IsTimerRunning = false;
            Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
            Xamarin.Essentials.Preferences.Set("StoppedTimerTime", DateTime.Now);
        }

        public void InvokeTimerActivities()
        {
            timerActivities.ForEach(async a =>
            {
                await a.OnScheduleTaskAsync(HasTimeExpired).ConfigureAwait(false);
            });
        }
        
        private void CheckStoppedTimer()
        {
            // With no stored value the default is now, giving a near-zero span and no expiry; a
            // stop 5 hours ago sets HasTimeExpired to true.
            var stoppedTimerTime = Xamarin.Essentials.Preferences.Get("StoppedTimerTime", DateTime.Now);
            var span = DateTime.Now.Subtract(stoppedTimerTime);

            //If Timer was stopped for more than 4 hours, Consider Time Expired
            HasTimeExpired = span.TotalHours > 4;
        }
    }
}
