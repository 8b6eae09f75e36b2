/*
 * Holds one visibility dependency of a template parameter. It is either a boolean rule (id, by,
 * follow) or a set of allowed selection values that CheckValue tests.
 */
using System;
using System.Collections.Generic;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// Parameter dependency data container
    /// </summary>
    public class CDependencyParameter
    {
        #region FIELDS
        public string id = "";
        public Boolean by = true;
        public string follow = "";
        private List<Int32> valueList;
        #endregion FIELDS

        #region CONSTRUCTOR
        public CDependencyParameter(String _id, Boolean _by, String _follow)
        {
            this.id = _id;
            this.by = _by;
            this.follow = _follow;
        }

        public CDependencyParameter(String _id, String _selection)
        {
            this.id = _id;
                       
            // Splits on ';' and skips parts that are not integers, e.g. "1;3;x" gives 1 and 3.
            String[] selections = _selection.Split(new char[] { ';' });
            Int32 iVal = 0;
            this.valueList = new List<int>();
            foreach (String s in selections)
            {
                if (Int32.TryParse(s, out iVal))
                {
                    this.valueList.Add(iVal);
                }
            }
        }

        /// <summary>
        /// True only if val is in the parsed list; an instance built by the boolean constructor has
        /// no list and returns false.
        /// </summary>
        public Boolean CheckValue(Int32 val)
        {
            if (this.valueList != null)
            {
                foreach (Int32 iVal in this.valueList)
                {
                    if (val == iVal)
                        return true;
                }
            }
            return false;
        }        
        #endregion CONSTRUCTOR
    }
}
