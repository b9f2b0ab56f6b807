/*
 * Maps the base progress fraction onto a list of weighted stages and throttles the wrapped user
 * callback. SetStages stores the stages, NextStage adds the finished stage's weight to a running
 * offset and calls Reset, and Progress scales the base fraction by the current stage's weight. The
 * user callback fires when the stage changes, when progress rises by at least 0.00125, or when
 * progress first reaches 1.
 */
using SelraTix.Commons;

using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Intune
{
    public class IntuneProgressCallback : ProgressCallback, IProgress<long>
    {
        /// <summary>
        /// Progress and stage seen at the last forwarded report; the throttle in WrapCallback
        /// compares against them.
        /// </summary>
        private double _lastReportedProgress;
        private IntuneProgressStage _lastReportedProgressStage;

        public IntuneProgressCallback(Action<IntuneProgressCallback> callback) : base(WrapCallback(callback))
        {
        }

        public override double Progress
        {
            get
            {
                double progress;

                if (CurrentStage != null)
                {
                    // Example with two stages weighted 50: in the second stage CurrentProgress is
                    // 0.5, so a base fraction of 0.4 gives 0.5 + 0.4 * 50 / 100 = 0.7.
                    progress = CurrentProgress + base.Progress * CurrentStage.Weight / 100;
                }
                else
                {
                    progress = base.Progress;
                }

                return progress > 1 ? 1 : progress;
            }
        }

        public IntuneProgressStage CurrentStage { get; private set; }
        private double CurrentProgress { get; set; }
        private IntuneProgressStage[] Stages { get; set; }

        public void Report(long value) => SetProcessed(value);

        internal void SetStages(IEnumerable<IntuneProgressStage> stages) => Stages = stages.ToArray();

        /// <summary>
        /// SetStages must come first, and the index is advanced without a bound check, so calls
        /// must not outnumber the stages.
        /// </summary>
        internal void NextStage()
        {
            if (CurrentStage != null)
            {
                CurrentProgress += (double)CurrentStage.Weight / 100;
                var currentStageIndex = Array.IndexOf(Stages, CurrentStage);
                CurrentStage = Stages[++currentStageIndex];
            }
            else
            {
                CurrentStage = Stages[0];
            }

            Reset();
        }

        internal void CompleteStages()
        {
            CurrentStage = null;
            SetMessage(string.Empty);
        }

        /// <summary>
        /// Static because it is handed to the base constructor before the instance exists; the
        /// instance is recovered from the callback argument instead.
        /// </summary>
        private static Action<ProgressCallback> WrapCallback(Action<IntuneProgressCallback> callback)
        {
            return progressCallback =>
            {
                if (progressCallback is not IntuneProgressCallback intuneProgressCallback)
                {
                    return;
                }

                if (!ReferenceEquals(intuneProgressCallback.CurrentStage, intuneProgressCallback._lastReportedProgressStage) ||
                    intuneProgressCallback.Progress - intuneProgressCallback._lastReportedProgress >= 0.00125 ||
                    (intuneProgressCallback.Progress == 1 && intuneProgressCallback._lastReportedProgress != 1))
                {
                    callback.Invoke(intuneProgressCallback);
                    intuneProgressCallback._lastReportedProgress = intuneProgressCallback.Progress;
                    intuneProgressCallback._lastReportedProgressStage = intuneProgressCallback.CurrentStage;
                }
            };
        }
    }
}
