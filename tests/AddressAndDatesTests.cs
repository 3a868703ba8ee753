/*
 * Checks the address parser and the library's date, hour and time-zone helpers by building values
 * from fixed input and comparing the parts, text or instants they give back. The aliases make
 * DateTime and TimeZone mean the library's own types, so the framework's types are written out as
 * System.DateTime where a test needs them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using obriLix.Business.Addresses;
using Xunit;
using DateTime = obriLix.Business.DatesTimes.DateTime;
using TimeZone = obriLix.Business.DatesTimes.TimeZone;

namespace obriLix.Tests
{
    public class AddressAndDatesTests
    {
        public AddressAndDatesTests()
        {
            // xUnit builds a new instance for every test, so each test runs with the invariant
            // culture and day and month names such as "Mon, Mar 02" don't follow the machine's
            // settings.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void An_address_needs_street_city_and_state()
        {
            var address = new Address("1 Main St, Springfield, IL 62701, USA");
            Assert.Equal(new[] { "1 Main St", "Springfield", "IL" }, new[] { address.Street, address.City, address.State });
            Assert.True(address.IsCorrect);

            Assert.False(new Address("1 Main St, Springfield").IsCorrect);
            // An empty city fails the check even though the street and state are present.
            Assert.False(new Address("1 Main St, , IL").IsCorrect);
        }

        [Fact]
        public void Dates_are_parsed_formatted_and_round_tripped()
        {
            var date = new DateTime("2026-03-02", DateTime.DateTimeStringFormat.yyyy_MM_dd);
            date.SetTime(15, 7);
            Assert.Equal("2026-03-02", date.ToString(DateTime.DateTimeStringFormat.yyyy_MM_dd));
            Assert.Equal("03/02/2026 15:07:00", date.ToString(DateTime.DateTimeStringFormat.MM_dd_yyyy_HH_mm_ss));
            Assert.Equal("Mon, Mar 02, 3pm", date.ToString(DateTime.DateTimeStringFormat.EventShort));

            // A round trip through the binary string keeps the full value, time included, while
            // asking for the Date type keeps only midnight of that day.
            Assert.Equal(date.Value, DateTime.FromBinaryString(date.ToBinaryString()).Value);
            Assert.Equal(new System.DateTime(2026, 3, 2), DateTime.FromBinaryString(date.ToBinaryString(DateTime.DateTimeType.Date)).Value);

            Assert.Null(DateTime.String2DateTime("2026/03/02", DateTime.DateTimeStringFormat.yyyy_MM_dd));
            // An empty value stays empty after SetTime, prints as "" and reads back empty from its
            // binary string.
            var none = new DateTime();
            none.SetTime(1, 0);
            Assert.False(none.HasValue);
            Assert.Equal("", none.ToString(DateTime.DateTimeStringFormat.yyyy_MM_dd));
            Assert.False(DateTime.FromBinaryString(none.ToBinaryString()).HasValue);
        }

        [Fact]
        public void Hour_and_time_zone_drop_downs_and_the_file_stamp()
        {
            var hours = DateTime.GetHours_SelectListItem();
            Assert.Equal(24, hours.Count);
            Assert.Equal(new[] { "07", "7" }, new[] { hours[7].Text, hours[7].Value });

            Assert.Contains(DateTime.GetTimeZones_SelectListItem(), item => item.Value == "Asia/Tokyo");
            Assert.Matches(new Regex(@"^\d{8}_\d{6}_\d{4}$"), DateTime.CreateFileStamp_DateTimeUtc());
        }

        [Fact]
        public void A_time_zone_adds_its_base_offset_to_UTC()
        {
            Assert.Equal("UTC", TimeZone.UTC_Id);

            var tokyo = new TimeZone("Asia/Tokyo");
            // 20:30 UTC on 1 July plus nine hours crosses midnight to 05:30 on 2 July, and the
            // result keeps the Utc kind.
            var local = tokyo.Utc2Local(new System.DateTime(2026, 7, 1, 20, 30, 0, DateTimeKind.Utc));
            Assert.Equal(new System.DateTime(2026, 7, 2, 5, 30, 0), local);
            Assert.Equal(DateTimeKind.Utc, local.Kind);
            // LocalNow is read before UtcNow, so the difference can fall just under nine hours but
            // never above it; the minute allows for the time between the two calls.
            Assert.InRange(tokyo.LocalNow() - System.DateTime.UtcNow, TimeSpan.FromHours(9) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(9));
            Assert.Equal("Asia/Tokyo", tokyo.ToSelectListItem().Value);

            Assert.Throws<TimeZoneNotFoundException>(() => new TimeZone("Nowhere/Atlantis"));
        }
    }
}
