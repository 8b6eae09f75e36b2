/*
 * Holds the archive request parameters for one chart type: slot length in minutes, slot count, and
 * the type code that ArchiveDataSource switches on. When liveBar is set, Count reports one slot
 * more than requested, so the current, unfinished period gets a bar too.
 */
using System;
using dalnetix.Core;
using dalnetix.Core.Util;

namespace dalnetix.UI.Module.Chart
{
    public sealed class ArchiveRequestInfo
    {
        private bool liveBar;
        private int timeSpan = 1440;
        private int count = 1;
        private string type = "D";

        /// <summary>
        /// type keeps its default of "D".
        /// </summary>
        public ArchiveRequestInfo(int tspan, int cnt, bool liveBar)
        {
            this.timeSpan = tspan;
            this.count = cnt;
            this.liveBar = liveBar;
        }

        public ArchiveRequestInfo(string type, int tspan, int cnt, bool liveBar)
        {
            this.timeSpan = tspan;
            this.count = cnt;
            this.liveBar = liveBar;
            this.type = type;
        }

        public int TimeSpan
        {
            get
            {
                return timeSpan;
            }
        }

        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
        }

        public bool LiveBar
        {
            get
            {
                return liveBar;
            }
        }

        /// <summary>
        /// Example: a count of 24 gives 25 with liveBar and 24 without it.
        /// </summary>
        private int GetCount()
        {
            int extra = 0;
            if (liveBar)
                extra += 1;
            return count + extra;
        }
    }
}
