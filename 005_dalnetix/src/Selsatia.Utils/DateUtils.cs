using System;
using System.Globalization;

namespace Selsatia.Utils
{
    public class DateUtils
    {
         public class CalendarWeek
         {
             public Int32 Year;
             public Int32 Week;

             public CalendarWeek(Int32 year, Int32 week)
             {
                 Year = year;
                 Week = week;
             }

         }
        /// <summary>
        /// The result depends on the CurrentCulture week rule and first weekday.
        /// </summary>
        public static CalendarWeek GetCalendarWeek(DateTime date)
        {
            CultureInfo ciCurr = CultureInfo.CurrentCulture;
            Calendar cal = ciCurr.Calendar;

            Int32 weekOfYear = cal.GetWeekOfYear(date,
            ciCurr.DateTimeFormat.CalendarWeekRule,
            ciCurr.DateTimeFormat.FirstDayOfWeek);

            // spezielle Situationen
            if (weekOfYear > 52)
            {
                // Prüfung, direkt eine Woche dazu rechnen und wieder versuchen
                date = date.AddDays(7.0);
                // If the day a week later is in week 2, this date is in week 1. From here on, date
                // stays seven days later for the month checks below.
                Int32 y = cal.GetWeekOfYear(date,
                                       ciCurr.DateTimeFormat.CalendarWeekRule,
                                       ciCurr.DateTimeFormat.FirstDayOfWeek);
                // Wenn die Woche über dem Jahreswechsel hinausgeht, findet Windows allerdings den
                // neuen Wochenstart des nächsten Jahres nicht und liefert KW 53 zurück
                // Qulle: http://www.onjava.com/pub/a/dotnet/excerpt/dcshrp_ch24/index6.html#comments
                if (y == 2)
                {
                    // KW auf 1 korrigieren
                    weekOfYear = 1;
                }
            }

            // nun das Jahr ermitteln
            Int32 year = date.Year;
            if (weekOfYear == 1 && date.Month == 12)
            {
                // Sonderfall überprüfen: es kann bei der 1. Woche eines Jahres
                // sein, dass der letzte Montag im alten Jahr liegt
                // aber die Woche voll im Neuen Jahr liegt
                year++;
            }
            if (weekOfYear >= 52 && date.Month == 1)
            {
                // KW über das Jahr hinausgehend, letzten Tag in den Dezember des letzten Jahres legen
                year--;
            }

            // nun das Pärchen zurückliefern
            return new CalendarWeek(year, weekOfYear);
        }

        /// <summary>
        /// Berechnung der deutschen Kalenderwoche, NICHT Windows-Variante
        /// Quelle: http://de.wikipedia.org/wiki/Woche#Kalenderwoche
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static CalendarWeek GetGermanCalendarWeek(DateTime date)
        {
            // Lines through 80 give the date's Julian Day Number. Counting months from March puts
            // the leap day at the end of the year. Example: 1 Jan 2000 gives a=1, y=6799, m=10 and
            // j=2451545.
            Double a = Math.Floor((14 - date.Month) / 12.0);
            Double y = date.Year + 4800 - a;
            Double m = date.Month + 12 * a - 3;
            Double j = date.Day + Math.Floor((153 * m + 2) / 5.0) + 365 *
                       y + Math.Floor(y / 4.0) - Math.Floor(y / 100.0) +
                       Math.Floor(y / 400.0) - 32045;

            // Folding j through 400-, 100- and 4-year cycles gives the day offset within a
            // week-aligned cycle. For 1 Jan 2000, d4=1093.
            Double d4 = (j + 31741 - (j % 7)) % 146097 % 36524 % 1461;
            // L is 1 only on the last day of a 1461-day cycle, so d1 there does not wrap to 0.
            Double L = Math.Floor(d4 / 1460);
            Double d1 = ((d4 - L) % 365) + L;
            // Continuing the example: d1=363 gives week 52, and the January check below makes it
            // (1999, 52).
            Int32 week = (Int32)Math.Floor(d1 / 7.0) + 1;

            // nun das Jahr ermitteln
            Int32 year = date.Year;
            if (week == 1 && date.Month == 12)
            {
                // Sonderfall überprüfen: es kann bei der 1. Woche eines Jahres
                // sein, dass der letzte Montag im alten Jahr liegt
                // aber die Woche voll im Neuen Jahr liegt
                year++;
            }
            if (week >= 52 && date.Month == 1)
            {
                // KW über das Jahr hinausgehend, letzten Tag in den Dezember des letzten Jahres legen
                year--;
            }

            return new CalendarWeek(year, week);


        }
    }
}
