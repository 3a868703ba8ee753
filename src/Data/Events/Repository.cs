using System;
using System.Collections.Generic;
using System.Linq;
using egTracker.Data;

namespace egTrackerData.Events
{
    /// <summary>
    /// Stores the schedule's events with the users assigned to them. A deleted event keeps its
    /// record, with its deleted time, for the search by SeachType.
    /// </summary>
    public class Repository
    {
        public class userData
        {
            public int UserId;
            public string Username;
        }

        public class eventData
        {
            public int EventId;
            public int? ProjectId;
            public string ProjectName;
            public string ProjectShortName;
            public DateTime WhenFrom;
            public DateTime WhenTo;
            public string Title;
            public string Description;
            public List<userData> AssignedTo = new List<userData>();
        }

        /// <summary>
        /// Project 0 stores an event with no project. Returns the new event's id.
        /// </summary>
        public int Insert(string title, DateTime whenFrom, DateTime whenTo, int projectId, List<int> assignedToUserIds, string description, DateTime now)
        {
            int id = Database.Insert("INSERT INTO events (title, when_from, when_to, project_id, description, created) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                title, whenFrom, whenTo, ProjectOrNone(projectId), description, now);
            AssignUsers(id, assignedToUserIds);
            return id;
        }

        /// <summary>
        /// Replaces the event's fields and its assigned users. Returns the id.
        /// </summary>
        public int Update(int id, string title, DateTime whenFrom, DateTime whenTo, int projectId, List<int> assignedToUserIds, string description, DateTime now)
        {
            Database.Execute("UPDATE events SET title = @p1, when_from = @p2, when_to = @p3, project_id = @p4, description = @p5, updated = @p6 WHERE id = @p0",
                id, title, whenFrom, whenTo, ProjectOrNone(projectId), description, now);
            AssignUsers(id, assignedToUserIds);
            return id;
        }

        public void Delete(int id, DateTime now)
        {
            Database.Execute("UPDATE events SET deleted = @p1 WHERE id = @p0", id, now);
        }

        /// <summary>
        /// A missing event gives a new eventData, whose EventId is 0.
        /// </summary>
        public eventData Single(int id)
        {
            return Select(new List<int> { id }).FirstOrDefault() ?? new eventData();
        }

        /// <summary>
        /// The events with their project's names and their users, ordered by WhenFrom.
        /// </summary>
        public List<eventData> Select(List<int> ids)
        {
            var values = new List<object>();
            string idList = Database.InList(ids, values);
            var events = Database.Query("SELECT e.id, e.project_id, p.name, p.short_name, e.when_from, e.when_to, e.title, e.description FROM events e LEFT JOIN projects p ON p.id = e.project_id WHERE e.id IN (" + idList + ") ORDER BY e.when_from, e.id",
                r => new eventData
                {
                    EventId = Convert.ToInt32(r[0]),
                    ProjectId = r.IsDBNull(1) ? (int?)null : Convert.ToInt32(r[1]),
                    ProjectName = r[2] as string,
                    ProjectShortName = r[3] as string,
                    WhenFrom = r.GetDateTime(4),
                    WhenTo = r.GetDateTime(5),
                    Title = r[6] as string,
                    Description = r[7] as string
                }, values.ToArray());
            var users = Database.Query("SELECT eu.event_id, u.id, u.username FROM event_users eu JOIN users u ON u.id = eu.user_id WHERE eu.event_id IN (" + idList + ") ORDER BY u.username",
                r => new { EventId = Convert.ToInt32(r[0]), User = new userData { UserId = Convert.ToInt32(r[1]), Username = r[2] as string } }, values.ToArray());
            foreach (var e in events)
            {
                e.AssignedTo = users.Where(u => u.EventId == e.EventId).Select(u => u.User).ToList();
            }
            return events;
        }

        /// <summary>
        /// Ids of the events not deleted that overlap start to end (a null bound is open), whose
        /// project (0 for none) is in projectIds and that have one of userIds assigned. A null list
        /// filters nothing.
        /// </summary>
        public List<int> Search(DateTime? start, DateTime? end, List<int> projectIds, List<int> userIds)
        {
            var values = new List<object> { start, end };
            string sql = "SELECT id FROM events WHERE deleted IS NULL AND (@p0 IS NULL OR when_to >= @p0) AND (@p1 IS NULL OR when_from <= @p1)";
            sql += ProjectFilter(projectIds, values);
            if (userIds != null)
            {
                sql += " AND id IN (SELECT event_id FROM event_users WHERE user_id IN (" + Database.InList(userIds, values) + "))";
            }
            return Database.Query(sql, r => Convert.ToInt32(r[0]), values.ToArray());
        }

        /// <summary>
        /// Ids of the events of those projects (0 for none) whose created, updated or deleted time,
        /// as type says, lies in start to end.
        /// </summary>
        public List<int> Search(obriLix.Business.Schedules.Events.SeachType type, DateTime start, DateTime end, List<int> projectIds)
        {
            // The enum's names are the column names: Created is created, and so on.
            string column = type.ToString().ToLowerInvariant();
            var values = new List<object> { start, end };
            string sql = "SELECT id FROM events WHERE " + column + " BETWEEN @p0 AND @p1";
            sql += ProjectFilter(projectIds, values);
            return Database.Query(sql, r => Convert.ToInt32(r[0]), values.ToArray());
        }

        private static object ProjectOrNone(int projectId)
        {
            return projectId == 0 ? null : (object)projectId;
        }

        private static string ProjectFilter(List<int> projectIds, List<object> values)
        {
            return projectIds == null ? "" : " AND IFNULL(project_id, 0) IN (" + Database.InList(projectIds, values) + ")";
        }

        private static void AssignUsers(int id, List<int> userIds)
        {
            var values = new List<object> { id };
            Database.Execute("DELETE FROM event_users WHERE event_id = @p0; INSERT INTO event_users (event_id, user_id) SELECT @p0, id FROM users WHERE id IN (" + Database.InList(userIds, values) + ")", values.ToArray());
        }
    }
}
