/*
 * Base for chart data sources: holds a list of DataSets and four callback properties that
 * subclasses raise as data arrives. Static helpers turn a slot index into hour, weekday and
 * calendar-week labels relative to the current time, and the archive source uses them when it
 * builds bars.
 */
using System;
using System.Collections.Generic;
using dalnetix.Core.Util;
using Selsatia.Utils;
using System.Windows;

namespace dalnetix.UI.Module.Chart
{
    public abstract class DataSource
    {
        protected List<DataSet> datasets;
        public DataSource()
        {
            datasets = new List<DataSet>();
        }

        public DelegateOnData OnData
        {
            get;
            set;
        }

        public DelegateOnRequestComplete OnRequestComplete
        {
            get;
            set;
        }

        public DelegateOnDataValue OnDataValue
        {
            get;
            set;
        }

        public DelegateOnCurrentValue OnCurrentValue
        {
            get;
            set;
        }

        /// <summary>
        /// Does nothing here; ArchiveDataSource calls it before starting its archive load.
        /// </summary>
        public virtual void RequestData(DataSourceType type)
        {
        }

        public void AppendDataSet(DataSet ds)
        {
            datasets.Add(ds);
        }

        /// <summary>
        /// Both the stored ID and the argument are cast to int, so tagID must hold an int. The
        /// archive source passes archive IDs, which match the IDs AppendArchive gives each DataSet.
        /// </summary>
        public DataSet GetDataSet(object tagID)
        {
            foreach (DataSet ds in datasets)
            {
                if ((int)ds.ID == (int)tagID)
                    return ds;
            }
            return null;
        }
        
        /// <summary>
        /// Counts days since Monday, from Monday 0 to Sunday 6, as the weekly range calculation
        /// expects.
        /// </summary>
        public static int GetDaysOfCurrentWeek()
        {
            int day = 0;
            DateTime d = DateTime.Now;
            switch (d.DayOfWeek)
            {
                case DayOfWeek.Monday: day = 0; break;
                case DayOfWeek.Tuesday: day = 1; break;
                case DayOfWeek.Wednesday: day = 2; break;
                case DayOfWeek.Thursday: day = 3; break;
                case DayOfWeek.Friday: day = 4; break;
                case DayOfWeek.Saturday: day = 5; break;
                case DayOfWeek.Sunday: day = 6; break;
            }

            return day;
        }
        
        public static string GetHour(int _range, int _hour, bool _detail)
        {
            DateTime d = DateTime.Now;
            // Slot _hour of _range is counted back from now: with a range of 25, index 24 is the
            // current hour and index 0 is 24 hours earlier.
            d = d.AddHours(-1 * (_range - _hour - 1));
            if (_detail)
            {
                // The detail form puts the date, in the translated header format, two spaces
                // before the hour, such as 14:00.
                return d.Date.ToString(CTranslate.translate("#formatHeaderDate")) + "  " + d.TimeOfDay.Hours.ToString() + ":00";
            }
            return d.TimeOfDay.Hours.ToString();
        }

        public static string GetWeekDay(int _range, int _day, bool _detail)
        {
            DateTime d = DateTime.Now;
            DateTime d2 = DateTime.Now;
            // Uses the same indexing as GetHour, but in days; the short form is the translated
            // weekday abbreviation.
            d2 = d.AddDays(-1 * (_range - _day - 1));
            string detail = "";
            if (_detail)
            {
                detail = d2.Date.ToString(CTranslate.translate("#formatHeaderDate"));
                return detail;
            }
            else
            {
                switch (d2.DayOfWeek)
                {
                    case DayOfWeek.Monday: return CTranslate.translate("#mo");
                    case DayOfWeek.Tuesday: return CTranslate.translate("#tu");
                    case DayOfWeek.Wednesday: return CTranslate.translate("#we");
                    case DayOfWeek.Thursday: return CTranslate.translate("#th");
                    case DayOfWeek.Friday: return CTranslate.translate("#fr");
                    case DayOfWeek.Saturday: return CTranslate.translate("#sa");
                    case DayOfWeek.Sunday: return CTranslate.translate("#su");
                }
            }
            return "?";
        }

        public static string GetCalendarWeek(int no, bool _detail)
        {
            int week = 0; 
            int year = DateTime.Now.Year;
            int currentWeek = DateUtils.GetCalendarWeek(DateTime.Now).Week;
            // Week numbers wrap after 52, and a week number greater than no is placed in the
            // previous year. Example: with currentWeek 10, no 1 gives week 11 of last year, and no
            // 45 gives 55-52 = 3 of this year.
            week = currentWeek + no;
            if (week > 52)
                week -= 52;
            if (week > no)
                year--;
            if (_detail)
                return CTranslate.translate("#week.abbreviation")+ " " + week.ToString() + " / " + year.ToString();
            else
                return week.ToString();
        }
    }
}
