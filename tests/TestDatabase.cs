using System;
using System.IO;
using egTracker.Data;
using Xunit;

namespace obriLix.Tests
{
    /// <summary>
    /// The tests that use the one SQLite file run in this collection, one at a time.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection
    {
    }

    public static class TestDatabase
    {
        public static readonly string LibraryRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Library");

        /// <summary>
        /// Empties every table and the library's directories.
        /// </summary>
        public static void Reset()
        {
            Database.Execute("DELETE FROM event_users; DELETE FROM events; DELETE FROM library_files; DELETE FROM library_folders; DELETE FROM projects; DELETE FROM users; DELETE FROM companies;");
            if (Directory.Exists(LibraryRoot))
            {
                Directory.Delete(LibraryRoot, true);
            }
        }
    }
}
