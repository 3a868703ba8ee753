/*
 * Holds a list of Event objects and builds it from repository searches. Each Search overload first
 * asks the repository for the ids of matching events. It then loads those records in one Select
 * call and wraps each through Event.Data2Event. The resulting events already hold their data and
 * do not query the repository again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using egTrackerData;
using egTracker.Data;

namespace obriLix.Business.Schedules
{
	public class Events
	{
        public enum SeachType
        {
            Created,
            Updated,
            Deleted
        }

        private List<Event> _list = new List<Event>();
		public List<Event> List
		{ 
			get { return _list; }
			set { _list = value; }
		}

        public Events(List<Event> list)
        {
            List = list;
        }

        public int Count
        {
            get
            {
                return List.Count;
            }
        }

        /// <summary>
        /// The date and id filters are passed to the repository as given, null dates included.
        /// </summary>
        public static Events Search(DateTime? start, DateTime? end, List<int> projectsIds, List<int> assignedToUserId)
        {
            egTrackerData.Events.Repository repository = new egTrackerData.Events.Repository();
            List<int> listOfIds = repository.Search(start, end, projectsIds, assignedToUserId);

			var events = repository.Select(listOfIds).ConvertAll(Event.Data2Event);

			return new Events(events);
        }

        /// <summary>
        /// The SeachType value is passed through to the repository together with a required date
        /// range.
        /// </summary>
        public static Events Search(SeachType searchType, DateTime start, DateTime end, List<int> projectsIds)
        {
            egTrackerData.Events.Repository repository = new egTrackerData.Events.Repository();
            List<int> listOfIds = repository.Search(searchType, start, end, projectsIds);

			var events = repository.Select(listOfIds).ConvertAll(Event.Data2Event);

			return new Events(events);
        }

    }
}
