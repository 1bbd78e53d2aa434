/*
 * Builds ten fixed report tables and exposes each through a static get-only property. Each table
 * is a list of rows, and each row is a list of strings whose meaning depends only on its position.
 * The static constructor fills all ten tables at once, before the class is first used. Relative
 * timestamps are therefore tied to that moment and do not move again for the life of the process.
 * Nine tables compute their times from DateTime.Now and format them as yyyy-MM-dd HH:mm:ss with
 * the invariant culture; the clocked-in table uses literal strings. Every table holds five rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zalleren.APIData.Net2.Mocks
{
    public partial class MockDataStore
    {

        /// <summary>
        /// Runs once per process, before the first static member access or instance creation, so
        /// every table below is ready before any caller reads a property. Each DateTime.Now call
        /// reads the clock separately, so two values meant to be equal can differ by a second if
        /// the clock ticks over between calls.
        /// </summary>
        static MockDataStore()
        {
            // Three columns: a timestamp, a person name and a department label. The timestamp
            // comes first, unlike most of the other tables, so code that reads by index must not
            // assume the name is at position 0.
            WhosInReportItems = new List<List<string>>()
            {
                new List<string>()
                {
                    // The custom format has no offset or time zone, so the string shows local
                    // wall-clock time. The invariant culture keeps the ':' time separator and the
                    // Gregorian digits the same whatever culture the host is set to.
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Joseph Bloggs", "Department 1"
                },
                new List<string>()
                {
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Mary Mouse", "Department 1"
                },
                new List<string>()
                {
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Jane Doe", "Department 2"
                },
                new List<string>()
                {
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Dan Biyvanck", "Department 3"
                },
                new List<string>()
                {
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Sarah Cellot", "Department 4"
                }
            };

	        // Five columns: name, an identifier string shared by all five rows, department, a past
	        // timestamp and a future timestamp. TimeSpan(50,1,0) means 50 hours and 1 minute, i.e.
	        // 2 days, 2 hours and 1 minute back. The future column runs from AddDays(1) to
	        // AddDays(4). Rows are ordered by increasing past offset: 50, 99, 100, 101, 102 hours.
	        UsersOnSystemReportItems = new List<List<string>>()
            {
                new List<string>()
                {
                    "Dan Biyvanck", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(50,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Jane Doe", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(99,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Mary Mouse", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(100,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(2).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Joseph Bloggs", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(101,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(3).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Sarah Cellot", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(102,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(4).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }
            };

            // Four columns: two name strings, department, and a timestamp from 1 minute to 1 hour
            // 29 minutes back. The two names match in some rows and differ in others, so they
            // cannot be treated as one key. Rows are ordered newest first.
            WhosInNowDataReportItems = new List<List<string>>()
            {
                new List<string>()
                {
                    "Dan Biyvanck", "Dan Biyvanck", "Department 1", DateTime.Now.Subtract(new TimeSpan(0,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Mary Mouse", "Jane Doe", "Department 1", DateTime.Now.Subtract(new TimeSpan(0,29,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Joseph Bloggs", "Mary Mouse", "Department 2", DateTime.Now.Subtract(new TimeSpan(1,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                                new List<string>()
                {
                    "Jane Doe", "Joseph Bloggs", "Department 3", DateTime.Now.Subtract(new TimeSpan(1,19,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                                new List<string>()
                {
                    "Sarah Cellot", "Sarah Cellot", "Department 4", DateTime.Now.Subtract(new TimeSpan(1,29,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }
            };

            // Four columns: name, the shared identifier string, a reader label, and a timestamp.
            // Offsets run 1 minute, 1 h 1 min, 4 h 4 min, then 6 h 1 min twice. The last two rows
            // therefore carry the same moment, give or take a clock tick, and any sort on this
            // column will see them as a tie.
            TokenLastUsedReportItems = new List<List<string>>()
            {
                new List<string>()
                {
                    "Dan Biyvanck", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Reader 1", DateTime.Now.Subtract(new TimeSpan(0,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Mary Mouse", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Reader 2", DateTime.Now.Subtract(new TimeSpan(1,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Jane Doe", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Reader 3", DateTime.Now.Subtract(new TimeSpan(4,4,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Joseph Bloggs", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Reader 4", DateTime.Now.Subtract(new TimeSpan(6,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Sarah Cellot", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Reader 5", DateTime.Now.Subtract(new TimeSpan(6,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }
            };

            // Five columns: timestamp, name, event text, source label, and an empty fifth string.
            // Some row initializers end with a trailing comma, which C# accepts without adding an
            // element, so every row still has five entries.
            EventQueryReportItems = new List<List<String>>()
            {
                new List<string>()
                {
                    // TimeSpan(hours, minutes, seconds) normalises overflow. The last row's
                    // (0,1,105) is 60 + 105 = 165 seconds, i.e. 2 minutes 45 seconds back. That
                    // keeps the rows ordered newest first: 60, 79, 89, 98, 165 seconds.
                    DateTime.Now.Subtract(new TimeSpan(0,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Dan Biyvanck", "Reader Denied Access", "Reader 1", ""
                },
                new List<string>()
                {
                    DateTime.Now.Subtract(new TimeSpan(0,1,19)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Mary Mouse", "Reader Access", "Reader 2", "",
                },
                new List<string>()
                {
                    DateTime.Now.Subtract(new TimeSpan(0,1,29)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Joseph Bloggs", "System Online", "System 1", "",
                },
                new List<string>()
                {
                    DateTime.Now.Subtract(new TimeSpan(0,1,38)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Jane Doe", "System Offline", "System 2", "",
                },
                new List<string>()
                {
                    DateTime.Now.Subtract(new TimeSpan(0,1,105)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Sarah Cellot", "Sarah Denied Access Limited Rights", "Zalleren (Lite) 1",""
                }
            };

            // Same five-column shape as the users-on-system table, but the last column uses
            // AddDays(0), which is the construction moment itself. By the time a caller compares
            // it with the current time it is equal or already in the past. The past offsets here
            // are not sorted: 50, 99, 103, 100, 104 hours.
            ExpiredCardsReportItems = new List<List<string>>()
            {
                new List<string>()
                {
                    "Dan Biyvanck", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(50,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(0).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Jane Doe", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(99,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(0).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Mary Mouse", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(103,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(0).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Joseph Bloggs", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(100,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(0).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Sarah Cellot", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", "Department 1",
                    DateTime.Now.Subtract(new TimeSpan(104,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddDays(0).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }
            };

            // Four columns, but the timestamp is third and the reader label fourth, the reverse of
            // the token-last-used table. Offsets are whole minutes (1, 4, 6, 7, 15) because
            // TimeSpan(0,m,0) puts the value in the minutes slot.
            LastKnownPositionReportItems = new List<List<string>>()
            {
                new List<string>()
                {
                    "Dan Biyvanck", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", DateTime.Now.Subtract(new TimeSpan(0,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Reader 1"
                },
                new List<string>()
                {
                    "Jane Doe", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", DateTime.Now.Subtract(new TimeSpan(0,4,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Reader 2"
                },
                new List<string>()
                {
                    "Mary Mouse", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", DateTime.Now.Subtract(new TimeSpan(0,6,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Reader 3"
                },
                new List<string>()
                {
                    "Joseph Bloggs", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", DateTime.Now.Subtract(new TimeSpan(0,7,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Reader 4"
                },
                new List<string>()
                {
                    "Sarah Cellot", "5cd7f535-cb7a-47a2-912f-517b18d1f7fb", DateTime.Now.Subtract(new TimeSpan(0,15,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), "Reader 5"
                }
            };

            // Four columns: two name strings, a reader label and a timestamp. The second name is
            // not always the first: rows one and four swap theirs. Offsets grow from 1 minute to 7
            // hours 1 minute.
            UnusedTokensReportItems = new List<List<string>>()
            {
                new List<string>()
                {
                    "Dan Biyvanck",
                    "Joseph Bloggs",
                    "Reader 1",
                    DateTime.Now.Subtract(new TimeSpan(0,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Mary Mouse",
                    "Mary Mouse",
                    "Reader 2",
                    DateTime.Now.Subtract(new TimeSpan(1,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Jane Doe",
                    "Jane Doe",
                    "Reader 3",
                    DateTime.Now.Subtract(new TimeSpan(4,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Joseph Bloggs",
                    "Dan Biyvanck",
                    "Reader 4",
                    DateTime.Now.Subtract(new TimeSpan(6,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                },
                new List<string>()
                {
                    "Sarah Cellot",
                    "Sarah Cellot",
                    "Reader 5",
                    DateTime.Now.Subtract(new TimeSpan(7,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }
            };

            // Four columns: an earlier timestamp, a later timestamp, a department label and a
            // name. Each row pairs (h,h,0) with (0,h,0), so the gap between the two is exactly h
            // hours. For example, 1 h 1 min back and 1 min back give a 1-hour span, and the last
            // row gives 15 hours. The last row's department is the literal label NotInDepartment
            // rather than a numbered department.
            FirstAndLastReportItems = new List<List<String>>()
            {
                new List<string>()
                {
                    // Earlier value first: the larger TimeSpan is subtracted here, so this column
                    // is always older than the next one in the same row.
                    DateTime.Now.Subtract(new TimeSpan(1,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    DateTime.Now.Subtract(new TimeSpan(0,1,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Department 1",
                    "Dan Biyvanck"
                },
                new List<string>()
                {
                    DateTime.Now.Subtract(new TimeSpan(4,4,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    DateTime.Now.Subtract(new TimeSpan(0,4,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Department 2",
                    "Mary Mouse"
                },
                new List<string>()
                {
                    DateTime.Now.Subtract(new TimeSpan(6,6,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    DateTime.Now.Subtract(new TimeSpan(0,6,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Department 3",
                    "Jane Doe"
                },
                new List<string>()
                {
                    DateTime.Now.Subtract(new TimeSpan(7,7,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    DateTime.Now.Subtract(new TimeSpan(0,7,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "Department 4",
                    "Joseph Bloggs"
                },
                new List<string>()
                {
                    DateTime.Now.Subtract(new TimeSpan(15,15,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    DateTime.Now.Subtract(new TimeSpan(0,15,0)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    "NotInDepartment",
                    "Sarah Cellot"
                }
            };

            // Five columns: two name strings, a status text and two timestamp strings. Unlike the
            // other tables, the timestamps are literals in the same yyyy-MM-dd HH:mm:ss shape,
            // identical in every row. They do not move with the clock between runs.
            ClockedInDataReportItems = new List<List<String>>()
            {
                new List<string>() { "Mary Mouse", "Dan Biyvanck", "Timed Active", "2017-03-01 00:00:00", "2018-03-02 23:59:59" },
                new List<string>() { "Jane Doe", "Jane Doe", "Timed Override (Active)", "2017-03-01 00:00:00", "2018-03-02 23:59:59" },
                new List<string>() { "Joseph Bloggs", "Mary Mouse", "Timed Override (Inactive)", "2017-03-01 00:00:00", "2018-03-02 23:59:59" },
                new List<string>() { "Dan Biyvanck", "Jane Doe", "Timed Inactive", "2017-03-01 00:00:00", "2018-03-02 23:59:59" },
                new List<string>() { "Sarah Cellot", "Mary Mouse", "Timed Active", "2017-03-01 00:00:00", "2018-03-02 23:59:59" }
            };

        }

    /// <summary>
    /// Get-only, so only the static constructor can assign it. The list itself is still mutable and
    /// shared, and any row a caller adds, removes or edits is seen by every later reader in the
    /// process.
    /// </summary>
    public static List<List<String>> WhosInReportItems { get; }

    /// <summary>
    /// Users-on-system rows; index 3 is in the past and index 4 is one to four days ahead of
    /// construction time.
    /// </summary>
    public static List<List<String>> UsersOnSystemReportItems { get; }

    /// <summary>
    /// Who-is-in-now rows; the timestamp is at index 3.
    /// </summary>
    public static List<List<String>> WhosInNowDataReportItems { get; }

    /// <summary>
    /// Token-last-used rows; the reader label is at index 2 and the timestamp at index 3.
    /// </summary>
    public static List<List<String>> TokenLastUsedReportItems { get; }

    /// <summary>
    /// Event-query rows; the timestamp is at index 0 and the event text at index 2.
    /// </summary>
    public static List<List<String>> EventQueryReportItems { get; }

    /// <summary>
    /// Expired-card rows; index 4 equals the construction moment, not a date ahead of it.
    /// </summary>
    public static List<List<String>> ExpiredCardsReportItems { get; }

    /// <summary>
    /// Last-known-position rows; the timestamp is at index 2 and the reader label at index 3.
    /// </summary>
    public static List<List<String>> LastKnownPositionReportItems { get; }

    /// <summary>
    /// Unused-token rows; the timestamp is at index 3.
    /// </summary>
    public static List<List<String>> UnusedTokensReportItems { get; }

    /// <summary>
    /// First-and-last rows; index 0 is always older than index 1.
    /// </summary>
    public static List<List<String>> FirstAndLastReportItems { get; }

    /// <summary>
    /// Clocked-in rows; the only table whose timestamps do not depend on when the class was
    /// initialised.
    /// </summary>
    public static List<List<String>> ClockedInDataReportItems { get; }
    }
}
