using System;

namespace Dalmevan.Sauce.Internal.Ads
{
    /// <summary>
    /// Retry schedule for ad loads: each Start runs the action after a delay twice as long as the
    /// one before, until Reset brings it back to the first delay.
    /// </summary>
    public static class ExponentialBackoff
    {
        private const float FirstDelaySeconds = 1f;

        public static ExpBackoff CreateExpBackoff(Action action, string tag)
        {
            return new ExpBackoff(action, tag);
        }

        public class ExpBackoff
        {
            private Action _action;
            private string _tag;
            private float _delay = FirstDelaySeconds;

            public ExpBackoff(Action action, string tag)
            {
                _action = action;
                _tag = tag;
            }

            public void Start()
            {
                DalmevanLog.Log(_tag, $"Retrying in {_delay} seconds");
                DalmevanSauceBehaviour.InvokeAfter(_action, _delay);
                _delay *= 2;
            }

            public void Reset()
            {
                _delay = FirstDelaySeconds;
            }
        }
    }
}
