/*
 * Collects user actions in a queue and sends them in batches to the cloud log, either when a
 * one-shot timer fires or at once for time-sensitive actions. LogAction enqueues each action and
 * chooses the path. The timer handler and the immediate path both call TransmitInstrumentation,
 * which drains the shared queue and sends the batch. It then puts back every action whose response
 * is missing or not 200 and re-arms the timer so those actions are retried.
 */
namespace DalveTro.Common.Services
{
    using Azure;
    using Microsoft.Practices.Prism.Modularity;
    using Unity;
    using DalveTro.Common.Types.Instrumentation;
    using DalveTro.Common.Util;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;

    public class InstrumentationService : IInstrumentationService, IModule
    {
        private readonly ConcurrentQueue<LogUserActionRequest> _queuedActions = new ConcurrentQueue<LogUserActionRequest>();
        /// <summary>
        /// The setting is in seconds and Timer takes milliseconds, so a setting of 30 becomes
        /// 30000.
        /// </summary>
        private readonly Timer _transmitTimer = new Timer(Properties.Settings.Default.InstrumentationTransmissionSecondsInterval * 1000);

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public void Initialize()
        {
            UnityContainer.RegisterInstance<IInstrumentationService>(this);

            _transmitTimer.Elapsed += SendInstrumentationEvent;
            // With AutoReset off the timer fires once per enabling; later LogAction calls and
            // failed sends enable it again.
            _transmitTimer.AutoReset = false;
        }

        public void LogAction(UserActionEventData userActionEventData)
        {
            var action = new LogUserActionRequest
            {
                Action = userActionEventData.Action,
                Category = userActionEventData.Category,
                ItemId = userActionEventData.ItemId,
                Type = userActionEventData.ContentType,
                Value = string.Empty
            };

            _queuedActions.Enqueue(action);

            if (userActionEventData.IsTimeSensitive)
            {
                // Stops the pending timed send, because this call drains the whole queue itself,
                // including actions queued earlier.
                _transmitTimer.Enabled = false;
                // The empty continuation lets LogAction return without waiting for the send to
                // finish.
                TransmitInstrumentation().ContinueWith(_ => {});
            }
            else
            {
                _transmitTimer.Enabled = true;
            }
        }

        private async void SendInstrumentationEvent(object sender, ElapsedEventArgs e)
        {
            await TransmitInstrumentation();
        }

        private async Task TransmitInstrumentation()
        {
            var loggingActions = new List<LogUserActionRequest>();

            LogUserActionRequest logAction;
            while (_queuedActions.TryDequeue(out logAction))
            {
                loggingActions.Add(logAction);
            }

            if (loggingActions.Any())
            {
                var results = await DalveTroCloudApp.Log.Actions(loggingActions);

                for (var count = 0; count < loggingActions.Count; count++)
                {
                    // Responses are matched to requests by index, so each response is checked
                    // against the action sent at the same position in the batch.
                    if (results == null || results.Responses[count].Code != 200)
                    {
                        _queuedActions.Enqueue(loggingActions[count]);

                        _transmitTimer.Enabled = true;
                    }
                }
            }
        }
    }
}
