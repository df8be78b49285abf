using System;
using System.Collections;
using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the timers: Start runs the subclass's TimerEnumerator on the CoroutineHost, Break
    /// stops it, so Complete never fires after a break.
    /// </summary>
    public abstract class TimerAbstract : Element, IDisposable
    {
        public INPUT_POINT Start = new INPUT_POINT();
        public INPUT_POINT Break = new INPUT_POINT();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        protected bool breakTimer;
        private IEnumerator _timerEnumerator;

        public override void Constructor()
        {
            Start.Handler = StartHandler;
            Break.Handler = BreakHandler;
        }

        /// <summary>
        /// While the timer runs, further starts are ignored; ResetEnumerators allows the next one.
        /// </summary>
        private void StartHandler()
        {
            if (_timerEnumerator != null)
            {
                return;
            }

            breakTimer = false;
            _timerEnumerator = TimerEnumerator();

            if (_timerEnumerator != null)
            {
                CoroutineHost.StartCoroutine(_timerEnumerator);
            }
        }

        protected virtual void BreakHandler()
        {
            breakTimer = true;

            if (_timerEnumerator != null)
            {
                CoroutineHost.StopCoroutine(_timerEnumerator);
                ResetEnumerators();
            }
        }

        protected void ResetEnumerators()
        {
            _timerEnumerator = null;
        }

        protected abstract IEnumerator TimerEnumerator();

        public virtual void Dispose()
        {
            BreakHandler();
        }
    }
}
