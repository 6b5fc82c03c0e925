/*
 * Runs a callback on wall-clock minute boundaries that are multiples of a chosen period, such as
 * every fifth minute of the hour, computed from UTC time. Start arms a one-shot timer for the next
 * boundary. When it fires, OnTimerCallback either runs the callback, passing through the state
 * from the constructor, or re-arms if the last run was too recent. After the callback runs, the
 * timer fires again only when Start is called again. Stop disarms it.
 */
using System;
using System.Threading;

namespace Alrora.Share
{
    public class MinuteBoundaryTimer
    {
        private readonly TimerCallback m_Callback;
        private readonly Timer m_Timer;
        private DateTime m_PreviousTimerCallbackTime;
        private readonly int m_Frequency;

        public MinuteBoundaryTimer(TimerCallback callback, MinuteBoundaryTimerFrequency frequency)
            : this(callback, null, frequency)
        {
        }

        public MinuteBoundaryTimer(TimerCallback callback, object state, MinuteBoundaryTimerFrequency frequency)
        {
            m_Callback = callback;
            // Both due time and period are Infinite, so nothing fires until Start sets a due time.
            m_Timer = new Timer(OnTimerCallback, state, Timeout.Infinite, Timeout.Infinite);
            // The period is read from the enum member's name: the text after the first underscore
            // must parse as an integer, or construction throws.
            string[] parts = frequency.ToString().Split("_".ToCharArray());
            m_Frequency = int.Parse(parts[1]);
        }

     

        private void OnTimerCallback(object state)
        {
            var utcNow = DateTime.UtcNow;
            var timeSincePreviousCallback = utcNow - m_PreviousTimerCallbackTime;
            // This guard absorbs early or repeated firings. With a period of 5 the limit is 150
            // seconds. m_PreviousTimerCallbackTime starts at DateTime.MinValue, so the first
            // firing always runs, and Abs makes a clock jump backwards count as too recent too.
            if (Math.Abs(timeSincePreviousCallback.TotalSeconds) < (m_Frequency * 60) / 2)
            {
                //the last time the timer callback was called was too recent   
                Start();
                return;
            }
            m_PreviousTimerCallbackTime = utcNow;
            m_Callback.Invoke(state);
        }

        public void Start()
        {
            m_Timer.Change(CalculateNextTimerInterval(DateTime.UtcNow, m_Frequency), Timeout.Infinite);
        }

        public static int CalculateNextTimerInterval(DateTime dateTime, int minutePeriod)
        {
            // Example, 10:07:30.250 with period 5: minutes = 5 - 2 - 1 = 2, seconds = 29,
            // milliseconds = 750 + 149000 = 149750, plus 10 gives 149760, which lands at
            // 10:10:00.010, just past the boundary.
            var numberOfMinutes = (minutePeriod - (dateTime.Minute % minutePeriod) - 1);
            var numberOfSeconds = (60 - dateTime.Second - 1);
            var numberOfMilliseconds = (1000 - dateTime.Millisecond + ((numberOfMinutes*60) + numberOfSeconds)*1000);
            return numberOfMilliseconds + 10;
        }

        public void Stop()
        {
            m_Timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
