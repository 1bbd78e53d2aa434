/*
 * Holds one user's Bradford factor and holiday figures, which UserLabel reads, and one UserDay per
 * calendar day in a date range. Days can be found by position or by short-date string. Initialise
 * must run before either accessor because it creates both collections; it also works out default
 * session times from the staff category and passes them to each UserDay. Errors during Initialise
 * are logged and swallowed, which can leave the collections partly filled.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.Timeline.Control
{
    public class UserRow
    {
        public int UserId { get; private set; }
        public string Name { get; private set; }
        public float BradfordFactor { get; set; }
        public float HolidayAllowance { get; set; }
        public float HolidayTaken { get; set; }
        private List<UserDay> _dayList;
        /// <summary>
        /// Keyed by DateTime.ToShortDateString(), which depends on the current culture, so callers
        /// must build lookup keys the same way.
        /// </summary>
        private Dictionary<string, UserDay> _dayHash;
        #region Initialisation
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public void Initialise(int userId, string name, DateTime startDate,  DateTime endDate, StaffCategoryInfo staffInfo)
        {
            try
            {
                var duration = endDate.Subtract(startDate);
                _dayList = new List<UserDay>();
                _dayHash = new Dictionary<string, UserDay>();
                // Only whole days count, and the end date is not included: 1st to 8th gives 7
                // days, and a partial final day is dropped.
                var days = duration.Days;
                // FirstStart is minutes since midnight, e.g. 08:30 gives 510. SessionDuration is
                // the working day halved twice, e.g. 480 gives 120.
                var defTimes = new DefaultTimes { SessionDuration = (int)(staffInfo.WorkingDay / 2) / 2, FirstStart = staffInfo.ExpectedStart.Hour * 60 + staffInfo.ExpectedStart.Minute };

                defTimes.FirstEnd = defTimes.FirstStart + defTimes.SessionDuration;
                // ExpectedBreak is divided by 60 before being added to these minute values, e.g.
                // 1800 adds 30.
                defTimes.SecondStart = defTimes.FirstEnd + staffInfo.ExpectedBreak / 60;
                defTimes.SecondEnd = defTimes.SecondStart + defTimes.SessionDuration;

                UserId = userId;
                Name = name;
                for (int i = 0; i < days; ++i)
                {
                    var date = startDate.AddDays(i);
                    var userDay = new UserDay();
                    userDay.Initialise(date, name, defTimes);
                    // Add throws if the key already exists; the catch then logs it and the loop
                    // stops, so later days are missing.
                    _dayHash.Add(date.ToShortDateString(), userDay);
                    _dayList.Add(userDay);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }
        #endregion

        #region Accessors
        public UserDay GetDayByKey(string key)
        {
            // An unknown key returns null rather than throwing.
            if (!_dayHash.ContainsKey(key))
                return null;
            return _dayHash[key];
        }

        public UserDay GetDayByIndex(int idx)
        {
            // An index outside 0 to the day count minus 1 throws ArgumentOutOfRangeException.
            return _dayList[idx];
        }
        #endregion
    }
}
