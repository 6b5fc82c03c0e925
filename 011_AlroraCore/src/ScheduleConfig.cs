/*
 * Holds one schedule setting (disabled, CRON, a daily time range, or an hour-by-day grid) and
 * answers three questions about it: whether a given moment falls inside it, when it should next
 * fire, and how to describe it in text. CRON work goes through an IQuartzProvider that is fetched
 * from ServiceProvider on each call that needs it. The grid is a Tracker of DayOfWeekWrapper, each
 * owning a Tracker of HourWrapper. Lookups by index assume InitializeDaysOfWeek has filled each
 * day with 24 hours in order. Edits to single hours are forwarded through their day and surface on
 * the config as a DaysOfTheWeek change. Validate stores its verdict in IsValid and
 * ValidationError, and GetDescription shows that error in place of a description.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Windows;

namespace Alrora.Core
{
    [DataContract]
    public class ScheduleConfig : NotifyBase, IDataErrorInfo
    {
        private ScheduleTypes m_ScheduleType;
        /// <summary>
        /// The default window runs from noon to 03:00. Because the start is later than the end, the
        /// default range wraps past midnight.
        /// </summary>
        private TimeSpan m_IntraMessageDelayStartTime = new TimeSpan(12, 00, 00);
        private TimeSpan m_IntraMessageDelayEndTime = new TimeSpan(03, 00, 00);
        private Tracker<DayOfWeekWrapper> m_DaysOfTheWeek;
        /// <summary>
        /// Seconds added to a time to get the next poll. It is also the step used while a time is
        /// inside a window or an included hour.
        /// </summary>
        private long m_PollingPeriodInSeconds = 60;
        private string m_CronString;

        #region Properties

        [DataMember]
        public ScheduleTypes ScheduleType
        {
            get { return m_ScheduleType; }
            set
            {
                if (m_ScheduleType != value)
                {
                    m_ScheduleType = value;
                    RaisePropertyChanged(nameof(ScheduleType));
                }
            }
        }

        [DataMember]
        public Tracker<DayOfWeekWrapper> DaysOfTheWeek
        {
            // The tracker is created on first read. Any member property change it reports is
            // raised again as a DaysOfTheWeek change, so listeners on the config see edits to
            // single hours.
            get
            {
                if (m_DaysOfTheWeek == null)
                {
                    m_DaysOfTheWeek = new Tracker<DayOfWeekWrapper>();
                    m_DaysOfTheWeek.MemberPropertyChanged += (o, e) => { RaisePropertyChanged(nameof(DaysOfTheWeek)); };
                }
                return m_DaysOfTheWeek;
            }
        }

        [DataMember]
        public string CronString
        {
            get { return m_CronString; }
            set
            {
                if (m_CronString != value)
                {
                    m_CronString = value;
                    RaisePropertyChanged(nameof(CronString));
                    // OverridesPollingInterval is derived from CronString, so a change to the
                    // string announces it too.
                    RaisePropertyChanged(nameof(OverridesPollingInterval));
                }
            }
        }

        [DataMember]
        public TimeSpan IntraMessageDelayStartTime
        {
            get { return m_IntraMessageDelayStartTime; }
            set
            {
                if (m_IntraMessageDelayStartTime != value)
                {
                    m_IntraMessageDelayStartTime = value;
                    RaisePropertyChanged(nameof(IntraMessageDelayStartTime));
                }
            }
        }

        [DataMember]
        public TimeSpan IntraMessageDelayEndTime
        {
            get
            {
                return m_IntraMessageDelayEndTime;
            }
            set
            {
                if (m_IntraMessageDelayEndTime != value)
                {
                    m_IntraMessageDelayEndTime = value;
                    RaisePropertyChanged(nameof(IntraMessageDelayEndTime));
                }
            }
        }

        /// <summary>
        /// Read by the parameterless GetNextFireTime. When true, a time already inside the schedule
        /// jumps to the next start instead of continuing to poll.
        /// </summary>
        public bool AlwaysSkipToNextSchedule { get; set; }

        public int? StartupDelayInMilliseconds { get; set; }

        /// <summary>
        /// True only for CRON with a non-blank string that contains no '-'. For example, "0 0 * * *
        /// ?" gives true and "0 0 9-17 * * ?" gives false.
        /// </summary>
        public bool OverridesPollingInterval => ((ScheduleType == ScheduleTypes.CRON) && !String.IsNullOrWhiteSpace(CronString) && !CronString.Contains('-'));

        [DataMember]
        public long PollingPeriodInSeconds
        {
            get { return m_PollingPeriodInSeconds; }
            set
            {
                if (m_PollingPeriodInSeconds != value)
                {
                    m_PollingPeriodInSeconds = value;
                    RaisePropertyChanged(nameof(PollingPeriodInSeconds));
                }
            }
        }

        #endregion

        #region Extraplolation of Info

        public string GetDescription()
        {
            // This shows whatever the last Validate stored; Validate is not called here, so the
            // text follows the most recent validation.
            if (!String.IsNullOrEmpty(ValidationError))
                return ValidationError;

            try
            {
                switch (ScheduleType)
                {
                    case ScheduleTypes.Disabled:
                        return "Scheduling Disabled / Always On";
                    case ScheduleTypes.HoursAndDays:
                        return BuildHoursAndDaysDescription();
                    case ScheduleTypes.CRON:
                        if (OverridesPollingInterval)
                            return "If this schedule is associated with a polling interval, the default polling interval will be overridden by the cron-defined start times:\n\n" + BuildCronDescription();
                        return BuildCronDescription();
                    case ScheduleTypes.TimeRange:
                        // "hh:mm tt" produces 12-hour text such as "12:00 PM".
                        var startTime = DateTime.Today.Add(IntraMessageDelayStartTime).ToString("hh:mm tt");
                        var endTime = DateTime.Today.Add(IntraMessageDelayEndTime).ToString("hh:mm tt");
                        // Equal times, or a start later than the end, take the wrap-around text.
                        // With the defaults 12:00 and 03:00 it reads "from 12:00 PM to midnight
                        // and midnight to 03:00 AM".
                        if (IntraMessageDelayStartTime < IntraMessageDelayEndTime)
                            return $"Everyday from {startTime} to {endTime}";
                        return $"Everyday from {startTime} to midnight and midnight to {endTime}";
                    default:
                        return "Unknown Settings";
                }
            }
            catch (Exception ex)
            {
                // Any failure while describing is returned as the exception chain text rather than
                // thrown.
                return ex.GetExceptionChain();
            }
        }

        /// <summary>
        /// Lists days in Sort order (Monday first, Sunday last), each with its runs of included
        /// hours. A run ends at the first excluded hour, whose number becomes the end label, or at
        /// hour 23, which closes as 24 when included. For example, hours 9 through 16 included
        /// gives "Monday: 9 AM - 5 PM". This relies on Hours being in hour order.
        /// </summary>
        private string BuildHoursAndDaysDescription()
        {
            var scheduleDescription = new StringBuilder();
            foreach (var day in DaysOfTheWeek.OrderBy(w => w.Sort))
            {
                scheduleDescription.AppendFormat("\n{0}: ", day.DayName);
                HourWrapper startHour = null;
                foreach (var hour in day.Hours)
                {
                    // The first included hour after a gap opens a new run.
                    if (startHour == null && hour.IsIncluded)
                        startHour = hour;

                    if (startHour != null && (!hour.IsIncluded || hour.Hour == 23))
                    {
                        int endHour = hour.Hour;
                        if (hour.IsIncluded && hour.Hour == 23)
                            endHour = 24;

                        scheduleDescription.AppendFormat("{0} - {1}, ", GetAmPmHour(startHour.Hour), GetAmPmHour(endHour));
                        startHour = null;
                    }
                }
                // Drops the trailing ", " after the day's last run. A day with no runs ends in ":
                // " and is left unchanged.
                if (scheduleDescription.Length > 2 && scheduleDescription[scheduleDescription.Length - 2] == ',')
                    scheduleDescription.Remove(scheduleDescription.Length - 2, 2);
            }
            // Trim removes the newline placed before the first day.
            var schedule = scheduleDescription.ToString().Trim();
            return schedule;
        }

        /// <summary>
        /// Maps 0 through 24 to a 12-hour label: 0 and 24 give "12 AM", 12 gives "12 PM", and 17
        /// gives "5 PM".
        /// </summary>
        private string GetAmPmHour(int hour)
        {
            if (hour == 0 || hour == 24)
                return "12 AM";
            if (hour < 12)
                return hour + " AM";
            if (hour == 12)
                return "12 PM";
            return (hour - 12) + " PM";
        }

        private string BuildCronDescription()
        {
            return $"CRON: {CronString}\n{CronToReadableString(CronString)}";
        }


        /// <summary>
        /// Provider failures come back as the exception message, so the description still renders.
        /// </summary>
        private string CronToReadableString(string cron)
        {
            try
            {
                var provider = ServiceProvider.GetInstance<IQuartzProvider>();
                return provider.CronToReadableString(cron);
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        #endregion

        #region Methods

        public DateTime? GetNextFireTime()
        {
            // Uses the current time and the AlwaysSkipToNextSchedule setting.
            return GetNextFireTime(DateTime.Now, AlwaysSkipToNextSchedule);
        }

        /// <summary>
        /// skipToNextSchedule means a time already inside the schedule does not continue polling
        /// there; the method moves on to the next start instead.
        /// </summary>
        public DateTime? GetNextFireTime(DateTime dateTime, bool skipToNextSchedule)
        {
            switch (ScheduleType)
            {
                case ScheduleTypes.Disabled:
                    // Disabled only polls: dateTime plus PollingPeriodInSeconds.
                    return dateTime.AddSeconds(PollingPeriodInSeconds);
                case ScheduleTypes.CRON:
                    var quartzProvider = ServiceProvider.GetInstance<IQuartzProvider>();
                    // A missing provider throws before the try block, so it is not reworded as a
                    // CRON error.
                    if (quartzProvider == null)
                        throw new Exception("Could not get the IQuartzProvider");
                    try
                    {
                        // The candidate is one poll period ahead. If not skipping, polling is
                        // positive and the cron matches the candidate, the candidate is used.
                        // Otherwise the provider's next fire time after the candidate is returned
                        // in local time, or null when there is none.
                        var dateTimePlusPolling = dateTime.AddSeconds(PollingPeriodInSeconds);
                        if (!skipToNextSchedule && PollingPeriodInSeconds > 0 && quartzProvider.IsSatisfiedBy(CronString, dateTimePlusPolling))
                            return dateTimePlusPolling;
                        var nextFireTime = quartzProvider.GetNextFireDateTime(CronString, dateTimePlusPolling)?.LocalDateTime;
                        return nextFireTime;
                    }
                    catch (Exception e)
                    {
                        // Every failure in this block, provider errors included, is thrown again
                        // with the "Invalid CRON string." prefix and the original message.
                        throw new Exception($"Invalid CRON string. {e.Message}");
                    }
                case ScheduleTypes.TimeRange:
                    // dateTimeTemp is the next poll. If it lands inside the window and we are not
                    // skipping, the gap stays zero and the poll time is returned. Otherwise the
                    // gap runs from dateTime to the start time.
                    var dateTimeTemp = dateTime.AddSeconds(PollingPeriodInSeconds);
                    TimeSpan diffToNextStartTime;
                    if (IntraMessageDelayStartTime <= IntraMessageDelayEndTime)
                    {
                        // For a window that does not wrap, outside means before the start or at or
                        // after the end.
                        diffToNextStartTime = skipToNextSchedule || dateTimeTemp.TimeOfDay < IntraMessageDelayStartTime || dateTimeTemp.TimeOfDay >= IntraMessageDelayEndTime ? IntraMessageDelayStartTime - dateTime.TimeOfDay : TimeSpan.Zero;
                    }
                    else
                    {
                        // For a window that wraps past midnight, outside means at or after the end
                        // and before the start.
                        diffToNextStartTime = skipToNextSchedule || (dateTimeTemp.TimeOfDay < IntraMessageDelayStartTime && dateTimeTemp.TimeOfDay >= IntraMessageDelayEndTime) ? IntraMessageDelayStartTime - dateTime.TimeOfDay : TimeSpan.Zero;
                    }
                    // A negative gap means today's start has already passed, so a day is added.
                    // Example: window 09:00 to 17:00, polling 60, dateTime 16:59:30. The poll
                    // 17:00:30 is past the end, the gap 09:00 − 16:59:30 is negative, and adding a
                    // day gives 09:00 the next day.
                    diffToNextStartTime = diffToNextStartTime < TimeSpan.Zero ? diffToNextStartTime.Add(TimeSpan.FromDays(1)) : diffToNextStartTime;
                    // When skipping exactly at the start time, the gap is zero, which would
                    // otherwise mean "poll now". A full day moves the result to tomorrow's start.
                    if (skipToNextSchedule && diffToNextStartTime == TimeSpan.Zero)
                        diffToNextStartTime = TimeSpan.FromDays(1);
                    return dateTime.Add(diffToNextStartTime == TimeSpan.Zero ? TimeSpan.FromSeconds(PollingPeriodInSeconds) : diffToNextStartTime);
                case ScheduleTypes.HoursAndDays:
                    // GetNextHoursAndDays returns the top of the next included hour. If that is
                    // the current hour, the next poll is used instead, and when the poll crosses
                    // into another hour the search repeats from the poll time. Example: at
                    // 10:59:30 in an included hour with polling 60, the poll 11:00:30 falls in
                    // hour 11, so the search restarts there.
                    var nextHourDay = GetNextHoursAndDays(dateTime, skipToNextSchedule);
                    if (!nextHourDay.HasValue)
                        return null;
                    if (nextHourDay.Value.Date == dateTime.Date && nextHourDay.Value.Hour == dateTime.Hour)
                    {
                        nextHourDay = dateTime.AddSeconds(PollingPeriodInSeconds);
                        if (nextHourDay.Value.Hour != dateTime.Hour)
                            nextHourDay = GetNextFireTime(nextHourDay.Value,skipToNextSchedule);
                    }
                    return nextHourDay;
                    default:
                    throw new Exception($"Unknown ScheduleType {ScheduleType}");
            }
        }

        /// <summary>
        /// Walks up to seven days starting with today. Today needs an included hour at or after the
        /// current hour (strictly after when skipping); other days take their first included hour.
        /// The result is the top of that hour, dayCycle days ahead. If nothing is found, today's
        /// first included hour one week ahead is used, which covers grids whose only hours fall
        /// earlier today; when even that is missing it throws. Example: Monday at 15:00 with only
        /// Monday hour 9 included gives next Monday 09:00.
        /// </summary>
        private DateTime? GetNextHoursAndDays(DateTime dateTime, bool skipToNextSchedule)
        {
            var today = dateTime.DayOfWeek;
            var dayOfWeek = today;
            for (var dayCycle = 0; dayCycle < 7; dayCycle++)
            {
                var currentDay = DaysOfTheWeek.FirstOrDefault(d => d.DayOfTheWeek == dayOfWeek);

                if (currentDay != null)
                {
                    if (skipToNextSchedule)
                    {
                        // FirstOrDefault takes list order, so the earliest hour is found only when
                        // Hours is sorted by hour.
                        var nextHour = dayOfWeek == today ? currentDay.Hours.FirstOrDefault(h => h.Hour > dateTime.Hour && h.IsIncluded) : currentDay.Hours.FirstOrDefault(h => h.IsIncluded);
                        if (nextHour != null)
                            return (dateTime.Date).AddHours(dayCycle * 24 + nextHour.Hour);
                    }
                    else
                    {
                        var nextHour = dayOfWeek == today ? currentDay.Hours.FirstOrDefault(h => h.Hour >= dateTime.Hour && h.IsIncluded) : currentDay.Hours.FirstOrDefault(h => h.IsIncluded);
                        if (nextHour != null)
                            return (dateTime.Date).AddHours(dayCycle * 24 + nextHour.Hour);
                    }
                }

                // Incrementing past Saturday wraps back to Sunday.
                dayOfWeek = dayOfWeek + 1;
                if (dayOfWeek > DayOfWeek.Saturday)
                    dayOfWeek = DayOfWeek.Sunday;
            }
            var firstDay = DaysOfTheWeek.FirstOrDefault(d => d.DayOfTheWeek == today);
            var firstHour = firstDay?.Hours.FirstOrDefault(h => h.IsIncluded);
            if (firstHour != null)
                return (dateTime.Date.AddDays(7)).AddHours(firstHour.Hour);
            throw new Exception("Error Schedule is not configured!");
        }

        /// <summary>
        /// Returns the milliseconds from now to the next fire time. Disabled returns the poll
        /// period directly, and -1 means no next time. Example: a next fire at 12:00:00 with now at
        /// 11:59:30 gives 30000.
        /// </summary>
        internal long GetNextFireDelayInMilliseconds()
        {
            if (ScheduleType == ScheduleTypes.Disabled)
                return PollingPeriodInSeconds * 1000;
            var now = DateTime.Now;
            var nextFire = GetNextFireTime();
            if (nextFire == null)
                return -1;
            return (long)(nextFire.Value - now).TotalMilliseconds;
        }

        public bool IsWithinSchedule(DateTime dateTime)
        {

            switch (ScheduleType)
            {
                // Disabled counts every moment as inside the schedule.
                case ScheduleTypes.Disabled:
                    return true;
                case ScheduleTypes.CRON:
                    if (string.IsNullOrWhiteSpace(CronString))
                        throw new Exception("Cron expression is empty");
                    var provider = ServiceProvider.GetInstance<IQuartzProvider>();
                    return provider.IsSatisfiedBy(CronString, dateTime);
                case ScheduleTypes.TimeRange:
                    var timeOfDay = dateTime.TimeOfDay;
                    // A window that does not wrap is half-open, from the start up to but excluding
                    // the end, so with 09:00 to 17:00 the time 17:00 is outside. A wrapping window
                    // includes any time at or after the start or before the end; the defaults
                    // 12:00 to 03:00 include 01:00.
                    if (IntraMessageDelayStartTime <= IntraMessageDelayEndTime)
                    {
                        if (timeOfDay >= IntraMessageDelayStartTime && timeOfDay < IntraMessageDelayEndTime)
                            return true;
                    }
                    else
                    {
                        if (timeOfDay >= IntraMessageDelayStartTime || timeOfDay < IntraMessageDelayEndTime)
                            return true;
                    }
                    return false;
                case ScheduleTypes.HoursAndDays:
                    var day = DaysOfTheWeek.FirstOrDefault(d => d.DayOfTheWeek == dateTime.DayOfWeek);
                    if (day == null)
                        throw new Exception("The schedule is set for day of week & time of day, but no day data exists. Has the schedule been configured?");
                    // Hours is indexed by hour number, which holds only for the 24 ordered entries
                    // made by InitializeDaysOfWeek.
                    var hour = day.Hours[dateTime.Hour];
                    return hour.IsIncluded;
                default:
                    throw new Exception($"Unknown ScheduleType {ScheduleType}");
            }
        }

        #endregion

        #region IsValid / Validation Error

        /// <summary>
        /// The first read runs Validate. After that the last result is kept until Validate or the
        /// setter changes it.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (!m_IsValid.HasValue)
                    Validate();
                return m_IsValid.Value;
            }
            set
            {
                if (m_IsValid != value)
                {
                    m_IsValid = value;
                    RaisePropertyChanged(false, nameof(IsValid));
                }
            }
        }

        public string ValidationError
        {
            get
            {
                return m_ValidationError;
            }
            set
            {
                if (m_ValidationError != value)
                {
                    m_ValidationError = value;
                    RaisePropertyChanged(false, nameof(ValidationError));
                }
            }
        }

        private bool? m_IsValid;
        private string m_ValidationError;


        /// <summary>
        /// Stores the verdict in IsValid and ValidationError and returns the error text, or an
        /// empty string when valid. A CRON string is checked by evaluating it against now and
        /// catching the provider's exception. HoursAndDays is invalid when no hour on any day is
        /// included, which also holds for an empty day list. An unknown type throws inside the try
        /// and is reported through the outer catch.
        /// </summary>
        public string Validate()
        {
            try
            {
                switch (ScheduleType)
                {
                    case ScheduleTypes.Disabled:
                        break;
                    case ScheduleTypes.CRON:
                        if (String.IsNullOrWhiteSpace(CronString))
                        {
                            IsValid = false;
                            ValidationError = "Scheduling type is CRON, but the CRON string is empty.";
                            return ValidationError;
                        }
                        try
                        {
                            var quartzProvider = ServiceProvider.GetInstance<IQuartzProvider>();
                            quartzProvider.IsSatisfiedBy(CronString, DateTime.Now);
                        }
                        catch (Exception e)
                        {
                            IsValid = false;
                            ValidationError = $"CRON string did not validate: {e.Message}";
                            return ValidationError;
                        }
                        break;
                    case ScheduleTypes.TimeRange:
                        // Equal start and end times give a window of zero length.
                        if (IntraMessageDelayStartTime == IntraMessageDelayEndTime)
                        {
                            IsValid = false;
                            ValidationError = "Scheduling type is Time Range but the duration is incorrect or not set.";
                            return ValidationError;
                        }
                        break;
                    case ScheduleTypes.HoursAndDays:
                        if (DaysOfTheWeek.All(d => d.Hours.All(h => !h.IsIncluded)))
                        {
                            IsValid = false;
                            ValidationError = "Scheduling type is days and hours, but none are set.";
                            return ValidationError;
                        }
                        break;
                    default:
                        throw new Exception($"Unknown ScheduleType {ScheduleType}");
                }
            }
            catch (Exception e)
            {
                IsValid = false;
                ValidationError = $"Unexpected exception validating schedule: {e.GetExceptionChain()}";
                return ValidationError;
            }
            IsValid = true;
            ValidationError = string.Empty;
            return string.Empty;
        }

        #endregion

        #region IDataErrorInfo Implementation

        /// <summary>
        /// The same fixed text is returned whatever the state.
        /// </summary>
        public string Error => "Validation Error";

        /// <summary>
        /// Only PollingPeriodInSeconds is checked, and it must lie from 0 to 99999 inclusive. Null
        /// means no error for the column.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(PollingPeriodInSeconds) && (PollingPeriodInSeconds < 0 || PollingPeriodInSeconds > 99999))
                    return "Polling interval must be between 0 (disabled) and 99999 seconds";
                return null;
            }
        }

        #endregion


        /// <summary>
        /// Sets IsIncluded to isEnabled for hours start through end, inclusive, on each listed day.
        /// Example: SetRange(true, 9, 17, DayOfWeek.Monday) marks nine hours, 9 through 17. The day
        /// lookup uses First, so those days must already exist, as after InitializeDaysOfWeek;
        /// hours are indexed by number.
        /// </summary>
        public void SetRange(bool isEnabled, int start, int end, params DayOfWeek[] daysOfWeeks)
        {
            if (daysOfWeeks == null || daysOfWeeks.Length == 0)
                throw new ArgumentException("Cannot be null or empty", nameof(daysOfWeeks));
            if (start < 0 || start > 23)
                throw new ArgumentOutOfRangeException($"Invalid value {start}", nameof(start));
            if (end < 0 || end > 23)
                throw new ArgumentOutOfRangeException($"Invalid value {end}", nameof(end));
            if (end < start)
                throw new ArgumentOutOfRangeException($"Invalid range {start}-{end}", nameof(end));
            foreach (var daysOfWeek in daysOfWeeks)
            {
                var day = DaysOfTheWeek.First(d => d.DayOfTheWeek == daysOfWeek);
                for (var hour = start; hour <= end; hour++)
                {
                    day.Hours[hour].IsIncluded = isEnabled;
                }
            }
        }


        /// <summary>
        /// Adds all seven days only when the list is empty, then gives each day that has no hours
        /// 24 entries numbered 0 to 23 in order. Days that already hold hours are left alone, so
        /// calling it again changes nothing. The index lookups elsewhere depend on this ordering.
        /// </summary>
        public static void InitializeDaysOfWeek(ScheduleConfig config)
        {
            if (!config.DaysOfTheWeek.Any())
            {
                config.DaysOfTheWeek.Add(new DayOfWeekWrapper(DayOfWeek.Sunday));
                config.DaysOfTheWeek.Add(new DayOfWeekWrapper(DayOfWeek.Monday));
                config.DaysOfTheWeek.Add(new DayOfWeekWrapper(DayOfWeek.Tuesday));
                config.DaysOfTheWeek.Add(new DayOfWeekWrapper(DayOfWeek.Wednesday));
                config.DaysOfTheWeek.Add(new DayOfWeekWrapper(DayOfWeek.Thursday));
                config.DaysOfTheWeek.Add(new DayOfWeekWrapper(DayOfWeek.Friday));
                config.DaysOfTheWeek.Add(new DayOfWeekWrapper(DayOfWeek.Saturday));
            }

            foreach (var day in config.DaysOfTheWeek)
            {
                if (day.Hours.Any())
                    continue;
                for (int hour = 0; hour < 24; hour++)
                {
                    day.Hours.Add(new HourWrapper(hour));
                }
            }
        }
    }

    /// <summary>
    /// One day of the grid. Property changes from its hours are raised again on the day with the
    /// same event arguments, so they reach the config through its tracker.
    /// </summary>
    [DataContract]
    public class DayOfWeekWrapper : NotifyBase
    {
        private Tracker<HourWrapper> m_Hours;

        public DayOfWeekWrapper(DayOfWeek dayOfWeek)
        {
            DayOfTheWeek = dayOfWeek;
        }

        [DataMember]
        public DayOfWeek DayOfTheWeek { get; private set; }

        [DataMember]
        public Tracker<HourWrapper> Hours
        {
            get
            {
                if (m_Hours == null)
                {
                    m_Hours = new Tracker<HourWrapper>();
                    m_Hours.MemberPropertyChanged += (o, e) => { RaisePropertyChanged(e); };
                }
                return m_Hours;
            }
        }

        public string DayName => DayOfTheWeek.ToString();

        /// <summary>
        /// Records each hour's current IsIncluded in OriginallyIncluded.
        /// </summary>
        public void TakeSnapshot()
        {
            foreach (var hour in Hours)
            {
                hour.OriginallyIncluded = hour.IsIncluded;
            }
        }

        /// <summary>
        /// Monday through Saturday keep their enum values 1 to 6 and Sunday becomes 7, so sorting
        /// puts Sunday last.
        /// </summary>
        public int Sort => DayOfTheWeek == DayOfWeek.Sunday ? 7 : (int)DayOfTheWeek;

        /// <summary>
        /// Fixed accessors, one per hour, each indexing Hours directly; they need the full 24-entry
        /// list.
        /// </summary>
        public HourWrapper Hour0 => Hours[0];

        public HourWrapper Hour1 => Hours[1];
        public HourWrapper Hour2 => Hours[2];
        public HourWrapper Hour3 => Hours[3];
        public HourWrapper Hour4 => Hours[4];
        public HourWrapper Hour5 => Hours[5];
        public HourWrapper Hour6 => Hours[6];
        public HourWrapper Hour7 => Hours[7];
        public HourWrapper Hour8 => Hours[8];
        public HourWrapper Hour9 => Hours[9];
        public HourWrapper Hour10 => Hours[10];
        public HourWrapper Hour11 => Hours[11];
        public HourWrapper Hour12 => Hours[12];
        public HourWrapper Hour13 => Hours[13];
        public HourWrapper Hour14 => Hours[14];
        public HourWrapper Hour15 => Hours[15];
        public HourWrapper Hour16 => Hours[16];
        public HourWrapper Hour17 => Hours[17];
        public HourWrapper Hour18 => Hours[18];
        public HourWrapper Hour19 => Hours[19];
        public HourWrapper Hour20 => Hours[20];
        public HourWrapper Hour21 => Hours[21];
        public HourWrapper Hour22 => Hours[22];
        public HourWrapper Hour23 => Hours[23];
    }

    /// <summary>
    /// Hour is fixed at construction. Only IsIncluded raises change notifications.
    /// </summary>
    [DataContract]
    public class HourWrapper : NotifyBase
    {
        private bool m_IsIncluded;

        public HourWrapper(int hour)
        {
            Hour = hour;
        }

        [DataMember]
        public int Hour { get; private set; }

        [DataMember]
        public bool IsIncluded
        {
            get { return m_IsIncluded; }
            set
            {
                if (m_IsIncluded != value)
                {
                    m_IsIncluded = value;
                    RaisePropertyChanged(nameof(IsIncluded));
                }
            }
        }

 

        /// <summary>
        /// Written by TakeSnapshot; changing it raises no notification.
        /// </summary>
        public bool OriginallyIncluded { get; set; }

    }
}
