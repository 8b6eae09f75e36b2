/*
 * Attribute carrying one integer, returned by AsInteger and by ToString; Columns and Rows only
 * pass their value to the base, so they differ from it by attribute type alone.
 */
using System;

namespace dalnetix.Core.Attribute
{
    public class Number : System.Attribute, INumericAttribute
    {
        private int number;

        public Number(int value)
        {
            number = value;
        }

        public int AsInteger
        {
            get { return number; }
        }

        public override string ToString()
        {
            return number.ToString();
        }
    }

    public sealed class Columns : Number
    {
        public Columns(int value) : base(value) { }
    }

    public sealed class Rows : Number
    {
        public Rows(int value) : base(value) { }
    }
}
