/*
 * Exercises event storage and lookup against the shared database. The constructor wipes the
 * tables, then seeds two projects and two users; only Alpha has a short name. Each test creates
 * events with Event.Insert and reloads them with new Event(id). It then checks the rendered pop-up
 * HTML and queries Events.Search in two ways: by date overlap, project and user, or by a created,
 * updated or deleted time window. Culture is pinned so weekday and month names render the same on
 * every machine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using obriLix.Business.Schedules;
using egTracker.Data;
using Xunit;

namespace obriLix.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time, because TestDatabase.Reset would otherwise
    /// delete rows another test is still using.
    /// </summary>
    [Collection("Database")]
    public class ScheduleTests
    {
        private readonly int _alpha;
        private readonly int _beta;
        private readonly int _ann;
        private readonly int _bob;

        public ScheduleTests()
        {
            TestDatabase.Reset();
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            _alpha = Database.Insert("INSERT INTO projects (network_id, name, short_name) VALUES (@p0, @p1, @p2)", 1, "Project Alpha", "PA");
            _beta = Database.Insert("INSERT INTO projects (network_id, name) VALUES (@p0, @p1)", 1, "Project Beta");
            _ann = Database.Insert("INSERT INTO users (username) VALUES (@p0)", "ann");
            _bob = Database.Insert("INSERT INTO users (username) VALUES (@p0)", "bob");
        }

        /// <summary>
        /// Fixed labels let the assertions match exact HTML. editableProjects decides whether the
        /// edit and delete links are rendered.
        /// </summary>
        private static string PopUp(Event e, List<int> editableProjects)
        {
            return e.CreatePopUpBody(editableProjects, "Title", "When", "Project", "Assigned to", "Description", "Edit", "Delete");
        }

        [Fact]
        public void An_event_is_stored_shown_and_changed()
        {
            int id = Event.Insert("Kick <off>", new DateTime(2026, 3, 2, 9, 0, 0), new DateTime(2026, 3, 2, 15, 30, 0), _alpha, new List<int> { _bob, _ann }, "Room 1 & 2");

            var e = new Event(id);
            Assert.Equal("Kick <off>", e.Title);
            Assert.Equal(_alpha, e.ProjectId);
            Assert.Equal("PA", e.ProjectShortNameOrName);
            // The ids were passed as bob, ann but come back ordered ann, bob, both as names and as
            // ids.
            Assert.Equal("ann, bob", e.AssignedToUsernames);
            Assert.Equal(new List<int> { _ann, _bob }, e.AssignedToUserId);
            Assert.Equal("Mon, Mar 02, 9am", e.WhenFrom_string);

            string body = PopUp(e, new List<int> { _alpha });
            // Title and description are HTML-encoded, and Project shows the full name, not "PA".
            // Because start and end fall on the same day, the end shows only its hour, "3pm".
            // Compare the multi-day form checked after the update.
            Assert.StartsWith("<div>Title: Kick &lt;off&gt;<br>When: Mon, Mar 02, 9am - 3pm<br>Project: Project Alpha<br>Assigned to: ann, bob<br>Description: Room 1 &amp; 2</div>", body);
            Assert.Contains("<a href=\"https://obrilix.example/Schedule/EditEvent/" + id + "\">Edit</a>", body);
            Assert.Contains("<a href=\"https://obrilix.example/Schedule/DeleteEvent/" + id + "\"", body);
            // The event belongs to Alpha, so an editable list holding only Beta suppresses the
            // edit link.
            Assert.DoesNotContain("EditEvent", PopUp(e, new List<int> { _beta }));

            Event.Update(id, "Review", new DateTime(2026, 3, 3, 10, 0, 0), new DateTime(2026, 3, 4, 11, 0, 0), _beta, new List<int> { _bob }, "");

            var changed = new Event(id);
            Assert.Equal("Review", changed.Title);
            Assert.Equal("Project Beta", changed.ProjectShortNameOrName);
            Assert.Equal("bob", changed.AssignedToUsernames);
            Assert.Contains("When: Tue, Mar 03, 10am - Wed, Mar 04, 11am<br>", PopUp(changed, new List<int>()));
        }

        [Fact]
        public void An_event_without_a_project_counts_as_project_0()
        {
            // Passing 0 as the project id stores an event with no project.
            int id = Event.Insert("Holiday", new DateTime(2026, 3, 2), new DateTime(2026, 3, 3), 0, new List<int>(), "");

            var e = new Event(id);
            Assert.False(e.ProjectHasValue);
            Assert.Equal("", e.AssignedToUsernames);
            // Listing 0 among editable projects grants edit links on projectless events, and
            // searching project 0 finds them.
            Assert.Contains("EditEvent", PopUp(e, new List<int> { 0 }));
            Assert.Equal(new[] { id }, Events.Search(null, null, new List<int> { 0 }, null).List.Select(x => x.Id));
        }

        [Fact]
        public void Search_finds_overlapping_events_of_the_projects_and_users_and_what_was_created_updated_or_deleted()
        {
            // The one-minute margins on both sides make the created, updated and deleted windows
            // surely contain these inserts.
            DateTime before = DateTime.UtcNow.AddMinutes(-1);
            int first = Event.Insert("First", new DateTime(2026, 3, 1, 9, 0, 0), new DateTime(2026, 3, 1, 10, 0, 0), _alpha, new List<int> { _ann }, "");
            int third = Event.Insert("Third", new DateTime(2026, 3, 3, 9, 0, 0), new DateTime(2026, 3, 3, 10, 0, 0), _alpha, new List<int> { _bob }, "");
            // Second is inserted last but expected before Third, so results follow start time, not
            // insertion order. It runs from 11pm across midnight.
            int second = Event.Insert("Second", new DateTime(2026, 3, 1, 23, 0, 0), new DateTime(2026, 3, 2, 1, 0, 0), _beta, new List<int> { _ann, _bob }, "");
            var both = new List<int> { _alpha, _beta };

            // The range covers days 2 and 3 for bob. Second counts through its hour after
            // midnight, and Third lies inside. First fails on both day and user.
            Assert.Equal(new[] { second, third }, Events.Search(new DateTime(2026, 3, 2), new DateTime(2026, 3, 3, 23, 59, 59), both, new List<int> { _bob }).List.Select(e => e.Id));
            // A missing start leaves the range open below. Second qualifies because it starts
            // before the day-2 midnight end.
            Assert.Equal(new[] { first, second }, Events.Search(null, new DateTime(2026, 3, 2), both, new List<int> { _ann }).List.Select(e => e.Id));
            // A null user list applies no user filter, so every Alpha event matches.
            Assert.Equal(new[] { first, third }, Events.Search(null, null, new List<int> { _alpha }, null).List.Select(e => e.Id));
            // Second overlaps the open-ended range only by its tail, which shows that overlap, not
            // containment, decides the match.
            Assert.Equal("Second", Events.Search(new DateTime(2026, 3, 2), null, new List<int> { _beta }, null).List.Single().Title);

            Event.Update(first, "First, moved", new DateTime(2026, 3, 1, 11, 0, 0), new DateTime(2026, 3, 1, 12, 0, 0), _alpha, new List<int> { _ann }, "");
            Event.Delete(third);
            DateTime after = DateTime.UtcNow.AddMinutes(1);

            Assert.Equal(new[] { first, second }, Events.Search(null, null, both, null).List.Select(e => e.Id));
            // The SeachType overload filters on when the action happened, not on event times.
            Assert.Equal(new[] { third }, Events.Search(Events.SeachType.Deleted, before, after, both).List.Select(e => e.Id));
            Assert.Equal(new[] { first }, Events.Search(Events.SeachType.Updated, before, after, both).List.Select(e => e.Id));
            // Created still counts Third after its deletion: three in all.
            Assert.Equal(3, Events.Search(Events.SeachType.Created, before, after, both).Count);
            Assert.Equal(0, Events.Search(Events.SeachType.Created, after, after.AddDays(1), both).Count);
            // Third belonged to Alpha, so a Beta-only deleted search finds nothing.
            Assert.Equal(0, Events.Search(Events.SeachType.Deleted, before, after, new List<int> { _beta }).Count);
        }

        [Fact]
        public void Day_and_hour_rules()
        {
            // The event runs 10pm on day 2 to 2am on day 4. It counts for every calendar day it
            // touches, and the time of the passed date is ignored, as the noon check shows.
            var overnight = new Event(Event.Insert("Overnight", new DateTime(2026, 3, 2, 22, 0, 0), new DateTime(2026, 3, 4, 2, 0, 0), 0, new List<int>(), ""));
            Assert.False(overnight.IsDayEvent(new DateTime(2026, 3, 1)));
            Assert.True(overnight.IsDayEvent(new DateTime(2026, 3, 2)));
            Assert.True(overnight.IsDayEvent(new DateTime(2026, 3, 3, 12, 0, 0)));
            Assert.True(overnight.IsDayEvent(new DateTime(2026, 3, 4)));
            Assert.False(overnight.IsDayEvent(new DateTime(2026, 3, 5)));
            Assert.True(overnight.IsHourEvent(new DateTime(2026, 3, 3), 12));

            var meeting = new Event(Event.Insert("Meeting", new DateTime(2026, 3, 2, 9, 0, 0), new DateTime(2026, 3, 2, 10, 0, 0), 0, new List<int>(), ""));
            // The end is exclusive: a 9–10 meeting counts for hour 9 only, not 8 or 10.
            Assert.False(meeting.IsHourEvent(new DateTime(2026, 3, 2), 8));
            Assert.True(meeting.IsHourEvent(new DateTime(2026, 3, 2), 9));
            Assert.False(meeting.IsHourEvent(new DateTime(2026, 3, 2), 10));
            Assert.False(meeting.IsDayEvent(new DateTime(2026, 3, 3)));
        }
    }
}
