/*
 * Runs an activation in two phases tied to the activity lifecycle. When the activity starts with
 * an intent, it hands itself and a callback to ApplicationBase.HandleActivationActivityAsync. That
 * callback awaits the subclass's PrepareActivationAsync and then stores a step that calls
 * ExecuteActivation. The stored step runs only in OnStop, so execution waits until the activity
 * stops and happens only if preparation has already finished. Failures in either phase are logged
 * and not rethrown, and OnDestroy drops a pending step without running it.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;

using AndroidX.AppCompat.App;

using VelreRa.Extensions;
using VelreRa.Logging;

using DorvaLin.CrossApp.Core.Services.Activation;

namespace DorvaLin.Android.Core.Activities
{
    /// <summary>
    /// Base class for activation handling activities.
    /// </summary>
    public abstract class ActivationActivityBase : AppCompatActivity
    {
        private static readonly ILogger Logger = LogManager.Get<ActivationActivityBase>();

        /// <summary>
        /// Set only after preparation completes; run and cleared in OnStop, cleared without running
        /// in OnDestroy.
        /// </summary>
        private Action _stopAction;

        protected override void OnStart()
        {
            base.OnStart();

            var intent = Intent;
            if (intent is null)
            {
                // There is no intent to prepare from, so the handler gets no callback; the
                // returned task is not awaited.
                ApplicationBase.HandleActivationActivityAsync(this).Forget();
            }
            else
            {
                InvokeActivationAsync(intent).Forget();
            }
        }

        protected override void OnStop()
        {
            try
            {
                // If the activity stops before preparation finishes, the field is still null and
                // no execution happens for this stop.
                _stopAction?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed executing activation.", ex);
            }
            // Cleared even after a failure, so a later stop cannot execute the same activation a
            // second time.
            _stopAction = null;
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            _stopAction = null;
            base.OnDestroy();
        }

        private async Task InvokeActivationAsync(Intent intent)
        {
            try
            {
                await ApplicationBase.HandleActivationActivityAsync(this, async (activationService) =>
                {
                    await PrepareActivationAsync(activationService, intent);

                    // Storing the step instead of calling it defers ExecuteActivation to the next
                    // OnStop.
                    _stopAction = () =>
                    {
                        ExecuteActivation(activationService, intent);
                    };
                });
            }
            catch (Exception ex)
            {
                // OnStart discards this task, so errors from the handler or from preparation must
                // be caught and logged here.
                Logger.Error($"Failed handling activation for intent {intent}", ex);
            }
        }

        /// <summary>
        /// Called with the activation service from the handler; must finish before
        /// ExecuteActivation can be scheduled.
        /// </summary>
        protected abstract Task PrepareActivationAsync(IActivationService activationService, Intent intent);

        /// <summary>
        /// Runs on the UI thread inside OnStop, with the same service and intent that were used for
        /// preparation.
        /// </summary>
        protected abstract void ExecuteActivation(IActivationService activationService, Intent intent);
    }
}
