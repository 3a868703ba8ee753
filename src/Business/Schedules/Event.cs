/*
 * Represents one scheduled event and reads its fields from an event record, which is either loaded
 * lazily by id or handed in already loaded. Instance members test whether the event touches a day
 * or an hour, format its times and build an HTML pop-up body. The static members insert, update
 * and delete events through one shared repository and stamp each change with the current time from
 * DatesTimes.DateTime.Now. Data2Event lets search results build events from records without
 * loading them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using obriLix.bravaNix;
using System.Web;
using System.Web.Mvc;
using egTracker.Data;
using obriLix.bravaNix.cyteVel;

namespace obriLix.Business.Schedules
{
	public class Event 
	{
        private int _id;
        public int Id
		{ 
            get { return _id; } 
		}
        /// <summary>
        /// Starts as an empty record, so that Data can tell from EventId == 0 that nothing has been
        /// loaded yet.
        /// </summary>
        private egTrackerData.Events.Repository.eventData _data = new egTrackerData.Events.Repository.eventData();

        /// <summary>
        /// Only stores the id. The record is fetched on the first access to any property that goes
        /// through Data.
        /// </summary>
        public Event(int id)
        {
            _id = id;
        }

        /// <summary>
        /// Used for records that are already loaded, so Data finds a nonzero EventId and does not
        /// query the repository again.
        /// </summary>
        private Event(egTrackerData.Events.Repository.eventData data)
        {
            _id = data.EventId;
            _data = data;
        }

        /// <summary>
        /// Lazy loader shared by every data-backed property. While the held record has EventId 0,
        /// it is replaced with repository.Single(Id), using a new repository for that call.
        /// </summary>
        private egTrackerData.Events.Repository.eventData Data
        {
            get
            {
                if (_data.EventId == 0)
                {
                    egTrackerData.Events.Repository repository = new egTrackerData.Events.Repository();
                    _data = repository.Single(Id);
                }
                return _data;
            }
        }
        
        public int? ProjectId
        {
            get
            {
                return Data.ProjectId;
            }
        }

        public string ProjectName
        {
            get
            {
                return Data.ProjectName;
            }
        }

        public string ProjectShortName
        {
            get
            {
                return Data.ProjectShortName;
            }
        }

        /// <summary>
        /// Prefers the short name when it is non-empty; otherwise falls back to the full name,
        /// which may itself be null.
        /// </summary>
        public string ProjectShortNameOrName
        {
            get
            {
                string answ = ProjectName;
                if (!string.IsNullOrEmpty(ProjectShortName)) { answ = ProjectShortName; }
                return answ;
            }
        }

        public bool ProjectHasValue
        {
            get
            {
                return Data.ProjectId.HasValue;
            }
        }

        /// <summary>
        /// True when the event starts in, ends in, or spans the whole calendar day of the given
        /// date; the time of day passed in is ignored. For example, an event from 22:00 on the 1st
        /// to 02:00 on the 3rd matches the 2nd only through the third test. The end test includes
        /// the day start, so an event ending exactly at midnight also counts for the day that
        /// midnight begins.
        /// </summary>
        public bool IsDayEvent(DateTime day)
        {
            DateTime dayStart = new DateTime(day.Year, day.Month, day.Day, 0,0,0);
            DateTime dayEnd = new DateTime(day.Year, day.Month, day.Day, 23, 59, 59);

            bool eventStartInDay = (WhenFrom >= dayStart && WhenFrom <= dayEnd);
            bool eventEndInDay = (WhenTo >= dayStart && WhenTo <= dayEnd);
            bool eventContainsDay = (WhenFrom < dayStart && WhenTo > dayEnd);
            return eventStartInDay || eventEndInDay || eventContainsDay;
        }

        /// <summary>
        /// Builds the given hour on the given date; hour must be 0 to 23, or the DateTime
        /// constructor throws.
        /// </summary>
        public bool IsHourEvent(DateTime day, int hour)
        {
            DateTime time = new DateTime(day.Year, day.Month, day.Day, hour, 0, 0);
            return IsHourEvent(time);
        }

        /// <summary>
        /// Same three tests as IsDayEvent, applied to the clock hour that contains time, with
        /// minutes and seconds dropped. Here the end test excludes the hour start, so an event from
        /// 9:00 to 10:00 matches hour 9 but not hour 10: its end equals the start of hour 10, and
        /// it neither starts in nor spans that hour.
        /// </summary>
        public bool IsHourEvent(DateTime time)
        {
            DateTime dayStart = new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0);
            DateTime dayEnd = new DateTime(time.Year, time.Month, time.Day, time.Hour, 59, 59);
            bool eventStartInDayHour = (WhenFrom >= dayStart && WhenFrom <= dayEnd);
            bool eventEndInDayHour = (WhenTo > dayStart && WhenTo <= dayEnd);
            bool eventContainsDayHour = (WhenFrom < dayStart && WhenTo > dayEnd);
            return eventStartInDayHour || eventEndInDayHour || eventContainsDayHour;
        }

        public DateTime WhenFrom
        {
            get
            {
                return Data.WhenFrom;
            }
        }

        public obriLix.Business.DatesTimes.DateTime WhenFromEx
        {
            get
            {
                return new obriLix.Business.DatesTimes.DateTime(Data.WhenFrom);
            }
        }

        public string WhenFrom_string
        {
            get
            {
                return (new obriLix.Business.DatesTimes.DateTime(WhenFrom)).ToString(obriLix.Business.DatesTimes.DateTime.DateTimeStringFormat.EventShort);
            }
        }

        public DateTime WhenTo
        {
            get
            {
                return Data.WhenTo;
            }
        }

        /// <summary>
        /// "htt" gives the 12-hour hour without a leading zero plus the AM/PM designator, e.g.
        /// 15:30 becomes "3PM" under an English culture, before AMPM2ampm is applied.
        /// </summary>
        public string WhenTo_time_string
        {
            get
            {
                return DatesTimes.DateTime.AMPM2ampm(WhenTo.ToString("htt"));
            }
        }

        public string WhenTo_string
        {
            get
            {
                return (new obriLix.Business.DatesTimes.DateTime(WhenTo)).ToString(obriLix.Business.DatesTimes.DateTime.DateTimeStringFormat.EventShort);
            }
        }

        public string Title
        {
            get
            {
                return Data.Title;
            }
        }

        public string Description
        {
            get
            {
                return Data.Description;
            }
        }

        /// <summary>
        /// Returns an HTML fragment with title, when, project, assignees and description, each on a
        /// line labelled by the matching res* argument. The when text shows only the end time when
        /// start and end fall on the same calendar date, and the full end date and time otherwise.
        /// Edit and delete links are added only when the event's project id is in
        /// userSchedulesProjectsEditIds; an event without a project is treated as project 0.
        /// </summary>
        public string CreatePopUpBody(List<int> userSchedulesProjectsEditIds, string resTitle, string resWhen, string resProject, string resAssignedTo, string resDescription, string resEdit, string resDelete)
        {
            string popUpText = "<div>";
            string when;
            if (WhenFrom.ToString("yyyyMMdd") == WhenTo.ToString("yyyyMMdd"))
            {
                when = string.Format("{0} - {1}", WhenFrom_string, WhenTo_time_string );
            }
            else
            {
                when = string.Format("{0} - {1}", WhenFrom_string, WhenTo_string);
            }
            // The event's own text values are HTML-encoded before they are placed in the markup.
            popUpText += string.Format("{0}: {1}<br>", resTitle, HttpUtility.HtmlEncode(Title));
            popUpText += string.Format("{0}: {1}<br>", resWhen, when);
            popUpText += string.Format("{0}: {1}<br>", resProject, HttpUtility.HtmlEncode(ProjectName));
            popUpText += string.Format("{0}: {1}<br>", resAssignedTo, HttpUtility.HtmlEncode(AssignedToUsernames));
            popUpText += string.Format("{0}: {1}", resDescription, HttpUtility.HtmlEncode(Description));
            popUpText += "</div>";
            if (userSchedulesProjectsEditIds.Contains(Data.ProjectId.GetValueOrDefault(0)))
            {
                popUpText += "<div style=\"margin-top:5px;\">";
                popUpText += string.Format("<a href=\"{0}/Schedule/EditEvent/{1}\">{2}</a>", drabeZo.Helpers.Settings.WebsiteUrl, Id, resEdit);
                popUpText += "/";
                // The title sits in a JavaScript string inside an HTML attribute, so it is first
                // JavaScript-string-encoded and then HTML-encoded.
                popUpText += string.Format("<a href=\"{0}/Schedule/DeleteEvent/{1}\" onclick=\"javascript:return confirm('Are you sure you want to delete value {2}?');\">{3}</a>", drabeZo.Helpers.Settings.WebsiteUrl, Id, HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(Title)), resDelete);
                popUpText += "</div>";
            }
            return popUpText;
        }

        /// <summary>
        /// Joins the assigned usernames with ", ", e.g. "ann" and "bob" give "ann, bob". The
        /// trailing separator is then cut off, and an event with no assignees gives "".
        /// </summary>
        public string AssignedToUsernames
        {
            get
            {
                string answ = "";
                foreach (var user in Data.AssignedTo)
                {
                    answ = answ + user.Username + ", ";
                }

                if (answ.EndsWith(", ")) { answ = answ.Substring(0, answ.Length - 2); }
                return answ;
            }
        }

        public List<int> AssignedToUserId
        {
            get
            {
                return Data.AssignedTo.Select(u => u.UserId).ToList();
            }
        }

        public List<string> AssignedToUsername
        {
            get
            {
                return Data.AssignedTo.Select(u => u.Username).ToList();
            }
        }

        /// <summary>
        /// One repository instance shared by the static Delete, Insert and Update methods.
        /// </summary>
        private static egTrackerData.Events.Repository repository = new egTrackerData.Events.Repository();

		public static void Delete(int id)
		{
            DateTime now = obriLix.Business.DatesTimes.DateTime.Now;
            repository.Delete(id, now);
		}
		/// <summary>
		/// The change timestamp is taken here rather than by the caller, and the int the
		/// repository's Insert returns is passed straight back.
		/// </summary>
		public static int Insert(string title, DateTime whenFrom, DateTime whenTo, int projectId, List<int> assignedToUserId, string description)
		{
            DateTime now = obriLix.Business.DatesTimes.DateTime.Now;
            return repository.Insert(title, whenFrom, whenTo, projectId, assignedToUserId, description, now);
		}
		public static int Update(int id, string title, DateTime whenFrom, DateTime whenTo, int projectId, List<int> assignedToUserId, string description)
		{
            DateTime now = obriLix.Business.DatesTimes.DateTime.Now;
            return repository.Update(id, title, whenFrom, whenTo, projectId, assignedToUserId, description, now);
		}

        public static Event Data2Event(egTrackerData.Events.Repository.eventData data)
        {
            return new Event(data);
        }
    }
}
