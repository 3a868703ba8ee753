using System;
using System.Collections.Generic;
using System.IO;
using obriLix.Business.Schedules;
using obriLix.bravaNix.egOpenXmlFormat;

namespace obriLix.Example
{
    /// <summary>
    /// Calls the library as a controller of the web application would: schedules two events for
    /// today, finds them, prints their pop-up bodies and writes them to an .xlsx.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            DateTime today = DateTime.Today;
            var noUsers = new List<int>();
            // Project 0 is no project; the example adds no rows to the web application's tables.
            var projects = new List<int> { 0 };
            int visit = Event.Insert("Site visit", today.AddHours(9), today.AddHours(11), 0, noUsers, "Bring the plans & the keys.");
            int review = Event.Insert("Weekly review", today.AddHours(14), today.AddHours(15), 0, noUsers, "Room 2");

            Events found = Events.Search(today, today.AddDays(1).AddSeconds(-1), projects, null);
            foreach (Event e in found.List)
            {
                Console.WriteLine(e.CreatePopUpBody(projects, "Title", "When", "Project", "Assigned to", "Description", "Edit", "Delete"));
            }

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "events.xlsx");
            var xlsx = new egXlsx();
            xlsx.Create(path);
            xlsx.SheetAdd("Events", new List<double> { 30, 20, 20 });
            string[] header = { "Title", "From", "To" };
            for (uint column = 1; column <= header.Length; column++)
            {
                xlsx.CellValueSet(column, 1, header[column - 1]);
                xlsx.CellFormatSet(column, 1, egXlsx.enCellStyle.Arial11Bold);
            }
            uint row = 2;
            foreach (Event e in found.List)
            {
                xlsx.CellValueSet(1, row, e.Title);
                xlsx.CellValueSet(2, row, e.WhenFrom.ToString("yyyy-MM-dd HH:mm"));
                xlsx.CellValueSet(3, row, e.WhenTo.ToString("yyyy-MM-dd HH:mm"));
                row++;
            }
            xlsx.SaveAndClose();
            Console.WriteLine(path);

            // Deleted events leave the search, so the next run finds only its own two.
            Event.Delete(visit);
            Event.Delete(review);
        }
    }
}
