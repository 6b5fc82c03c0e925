/*
 * Rebuilds the date-time axis ticks of a DynamicDataDisplay chart so that minute-level spans get
 * evenly spaced ticks at a readable step. ModifyTicks sends those spans to Week_Day_Hr and hands
 * every other case back to the base provider. Each helper measures the range from the first to the
 * last incoming tick, picks a step size from a table of span bands, and builds a new array
 * starting at the first tick with tStep + 2 entries. Year, Month_Week and MSubWeekTagged follow
 * the same scheme for day, hour-to-day and second-to-minute scales.
 */
using System;
using System.Linq;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Alrora.SystemDevice.SystemSettings
{
    public class ChartCustomTicksProvider : DateTimeTicksProvider
    {
        protected override DateTime[] ModifyTicks(DateTime[] ticks, object info)
        {
            // DateTime ticks are never negative, so this test only diverts a first tick equal to
            // DateTime.MinValue to the base provider.
            if (ticks[0].Ticks > 0)
            {
                // When info equals DifferenceIn.Minute the custom minute spacing applies; any
                // other value keeps the base ticks.
                if (info.Equals(DifferenceIn.Minute))
                {
                    return Week_Day_Hr(ticks);
                }
                return base.ModifyTicks(ticks,info);
            }
            return base.ModifyTicks(ticks, info);
        }

        #region Supporting Methods

        /// <summary>
        /// Spans over 30 days step in whole days, 5 to 120 depending on the band. Example: 90 days
        /// picks 15, tStep 90 / 15 = 6, giving eight dates 15 days apart, the last at +105. At 30
        /// days or less two dates one day apart come back.
        /// </summary>
        private static DateTime[] Year(DateTime[] fT)
        {
            TimeSpan tRange = fT[fT.ToList().Count - 1].Subtract(fT[0]);
            int tStep=0, interval=1;
            if (tRange.TotalDays > 30 && tRange.TotalDays <= 60)
            {
                interval = 5;
                // Days is the whole-day part of the span, so fractional days are dropped before
                // dividing.
                tStep = tRange.Days / interval;
            }
            else if (tRange.TotalDays > 60 && tRange.TotalDays <= 120)
            {
                interval = 15;
                tStep = tRange.Days / interval;
            }
            else if (tRange.TotalDays > 120 && tRange.TotalDays <= 240)
            {
                interval = 30;
                tStep = tRange.Days / interval;
            }
            else if (tRange.TotalDays > 240 && tRange.TotalDays <= 360)
            {
                interval = 60;
                tStep = tRange.Days / interval;
            }
            else if (tRange.TotalDays > 360)
            {
                interval = 120;
                tStep = tRange.Days / interval;
            }

            // One slot holds the start and one more lets the last tick land past the range end in
            // every stepped band.
            DateTime[] rT = new DateTime[tStep + 2];
            rT[0] = fT[0];
            for (int i = 1; i < rT.ToList().Count; i++)
            {
                rT[i] = rT[i - 1].AddDays(interval);
            }
            return rT;
        }

        /// <summary>
        /// Up to five days (7200 minutes) steps by hours counted in minutes: 4 hours for one to two
        /// days, 12 hours up to five; longer spans step by 1 day up to 14 days and 2 days beyond.
        /// Example: three days is 4320 minutes, picking 720, tStep 6, so eight ticks 12 hours
        /// apart.
        /// </summary>
        private static DateTime[] Month_Week(DateTime[] fT)
        {
            TimeSpan tRange = fT[fT.ToList().Count - 1].Subtract(fT[0]);
            int tStep=0;
            int interval = 1;
            bool smallScale=false, largeScale=false;
            if (tRange.TotalMinutes > 1440 && tRange.TotalMinutes <= 2880)
            {
                interval = 240; //4hrs
                tStep = (int)tRange.TotalMinutes / interval;
                smallScale = true; 
                largeScale = false;
            }
            else if (tRange.TotalMinutes > 2880 && tRange.TotalMinutes <= 7200)
            {
                interval = 720; //12hrs
                tStep = (int)tRange.TotalMinutes / interval;
                smallScale = true;
                largeScale = false;
            }
            else if (tRange.TotalDays > 5 && tRange.TotalDays <= 14)
            {
                interval = 1;
                tStep = (int)tRange.TotalDays / interval;
                smallScale = false;
                largeScale = true;
            }
            else if (tRange.TotalDays > 14 && tRange.TotalDays <= 30)
            {
                interval = 2;
                tStep = (int)tRange.TotalDays / interval;
                smallScale = false;
                largeScale = true;
            }
            else if (tRange.TotalDays > 30)
            {
                interval = 2;
                tStep = (int)tRange.TotalDays / interval;
                smallScale = false;
                largeScale = true;
            }
            DateTime[] rT = new DateTime[tStep + 2];
            rT[0] = fT[0];
            // smallScale selects minute steps and largeScale day steps; exactly one is set in
            // every band.
            if (smallScale && !largeScale)
            {
                for (int i = 1; i < rT.ToList().Count; i++)
                {

                    rT[i] = rT[i - 1].AddMinutes(interval);
                }
            }
            else if (largeScale && !smallScale)
            {
                for (int i = 1; i < rT.ToList().Count; i++)
                {
                    rT[i] = rT[i - 1].AddDays(interval);
                }
            }
            return rT;
        }

        /// <summary>
        /// The step grows with the span, from 10 minutes for 61 to 90 minutes up to 4 hours beyond
        /// a day. Example: 150 minutes picks 20, tStep 7, nine ticks 20 minutes apart, the last at
        /// +160. At 60 minutes or less two ticks one minute apart come back.
        /// </summary>
        private static DateTime[] Week_Day_Hr(DateTime[] fT)
        {
            TimeSpan tRange = fT[fT.ToList().Count - 1].Subtract(fT[0]);
            int tStep = 0, interval = 1;
            if (tRange.TotalMinutes > 60 && tRange.TotalMinutes <= 90)
            {
                interval = 10;
                // The cast truncates TotalMinutes before dividing, so 89.9 minutes counts as 89
                // and gives tStep 8.
                tStep = (int)tRange.TotalMinutes / interval;
            }
            else if (tRange.TotalMinutes > 90 && tRange.TotalMinutes <= 120)
            {
                interval = 15;
                tStep = (int)tRange.TotalMinutes / interval;
            }
            else if (tRange.TotalMinutes > 120 && tRange.TotalMinutes <= 200)
            {
                interval = 20;
                tStep = (int)tRange.TotalMinutes / interval;
            }
            else if (tRange.TotalMinutes > 200 && tRange.TotalMinutes <= 300)
            {
                interval = 30;
                tStep = (int)tRange.TotalMinutes / interval;
            }
            else if (tRange.TotalMinutes > 300 && tRange.TotalMinutes <= 540)
            {
                interval = 60;
                tStep = (int)tRange.TotalMinutes / interval;
            }
            else if (tRange.TotalMinutes > 540 && tRange.TotalMinutes <= 720)
            {
                interval = 90;
                tStep = (int)tRange.TotalMinutes / interval;
            }
            else if (tRange.TotalMinutes > 720 && tRange.TotalMinutes <= 960)
            {
                interval = 120;
                tStep = (int)tRange.TotalMinutes / interval;
            }
            else if (tRange.TotalMinutes > 960 && tRange.TotalMinutes <= 1440)
            {
                interval = 180;
                tStep = (int)tRange.TotalMinutes / interval;
            }
            else if (tRange.TotalMinutes > 1440)
            {
                interval = 240;
                tStep = (int)tRange.TotalMinutes / interval;
            }
            DateTime[] rT = new DateTime[tStep + 2];
            rT[0] = fT[0];
            for (int i = 1; i < rT.ToList().Count; i++)
            {
                rT[i] = rT[i - 1].AddMinutes(interval);
            }
            return rT;
        }

        /// <summary>
        /// Spans up to 3 minutes step by 30 seconds; longer ones step by whole minutes, 1 to 10 by
        /// band. Example: 2 minutes is 120 seconds, tStep 4, six ticks 30 seconds apart, the last
        /// at +150 seconds.
        /// </summary>
        private static DateTime[] MSubWeekTagged(DateTime[] fT)
        {
            TimeSpan tRange = fT[fT.ToList().Count - 1].Subtract(fT[0]);
            int tStep=0;
            int interval=1;
            bool minutes = false;
            if (tRange.TotalMinutes <= 3)
            {
                minutes = true;
                interval = 30; //30seconds
                tStep = (int)tRange.TotalSeconds / interval;
            }
            else if (tRange.TotalMinutes > 3 && tRange.TotalMinutes <= 6)
            {
                interval = 1;
                tStep = (int)tRange.TotalMinutes / interval;
                minutes = false;
            }
            else if (tRange.TotalMinutes > 6 && tRange.TotalMinutes <= 12)
            {
                interval = 2;
                tStep = (int)tRange.TotalMinutes / interval;
                minutes = false;
            }
            else if (tRange.TotalMinutes > 12 && tRange.TotalMinutes <= 24)
            {
                interval = 3;
                tStep = (int)tRange.TotalMinutes / interval;
                minutes = false;
            }
            else if (tRange.TotalMinutes > 24 && tRange.TotalMinutes <= 45)
            {
                interval = 5;
                tStep = (int)tRange.TotalMinutes / interval;
                minutes = false;
            }
            else if (tRange.TotalMinutes > 45 && tRange.TotalMinutes < 60)
            {
                interval = 6;
                tStep = (int)tRange.TotalMinutes / interval;
                minutes = false;
            }
            else if (tRange.TotalMinutes >= 60)
            {
                interval = 10;
                tStep = (int)tRange.TotalMinutes / interval;
                minutes = false;
            }
            DateTime[] rT = new DateTime[tStep + 2];
            rT[0] = fT[0];
            // The minutes flag is set only in the 3-minute-or-less band, where interval counts
            // seconds, so this branch adds seconds.
            if (minutes)
            {
                for (int i = 1; i < rT.ToList().Count; i++)
                {
                    rT[i] = rT[i - 1].AddSeconds(interval);
                }
            }
            else
            {
                for (int i = 1; i < rT.ToList().Count; i++)
                {
                    rT[i] = rT[i - 1].AddMinutes(interval);
                }
            }
            return rT;
        }       

        #endregion
    }
}
