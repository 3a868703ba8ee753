/*
 * Wraps a TimeZoneInfo so a zone can be built from an enum value, a system id or an existing
 * TimeZoneInfo, offered as an MVC drop-down item, and used to shift UTC times. The enum and string
 * constructors chain down to the TimeZoneInfo constructor, which sets the only state.
 */
using System;
using System.Web.Mvc;

namespace obriLix.Business.DatesTimes
{
    public class TimeZone
    {
        private TimeZoneInfo _timeZoneInfo;

        public enum timeZone { UTC }

        public TimeZone(timeZone timeZone)
            : this(timeZone.ToString())
        {
        }
        /// <summary>
        /// Looks the id up among the system zones; an unknown id makes FindSystemTimeZoneById throw
        /// instead of yielding an object.
        /// </summary>
        public TimeZone(string Id)
            : this(TimeZoneInfo.FindSystemTimeZoneById(Id))
        {
        }
        public TimeZone(TimeZoneInfo timeZoneInfo)
        {
            _timeZoneInfo = timeZoneInfo;
        }

        // Properties
        public string Name { get { return _timeZoneInfo.DisplayName; } }
        public string Id { get { return _timeZoneInfo.Id; } }

        // Functions
        public SelectListItem ToSelectListItem()
        {
            return new SelectListItem() { Text = Name, Value = Id };
        }

        /// <summary>
        /// Adds only the fixed base offset, so a zone with base +02:00 turns 10:00 into 12:00
        /// whatever the date.
        /// </summary>
        public System.DateTime Utc2Local(System.DateTime UtcDateTime)
        {
            return UtcDateTime.Add(_timeZoneInfo.BaseUtcOffset);
        }

        public System.DateTime LocalNow()
        {
            return Utc2Local(System.DateTime.UtcNow);
        }

        // Statics
        public static SelectListItem TimeZoneToSelectListItem(TimeZone timeZone)
        {
            return timeZone.ToSelectListItem();
        }

        public static TimeZone TimeZoneInfo2TimeZone(TimeZoneInfo timeZoneInfo)
        {
            return new TimeZone(timeZoneInfo);
        }

        public static string UTC_Id
        {
            get
            {
                return new TimeZone(timeZone.UTC).Id;
            }
        }
    }
}
