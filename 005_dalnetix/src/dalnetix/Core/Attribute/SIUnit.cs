/*
 * Attribute holding a unit symbol and an optional abbreviation; ToString gives the symbol.
 */
using System;

namespace dalnetix.Core.Attribute
{
    public sealed class SIUnit : System.Attribute
    {
        private string symbol;
        private string abbreviation;

        public SIUnit(string symbol) : this(symbol, null)
        { }

        public SIUnit(string symbol, string abbreviation)
        {
            this.symbol = symbol;
            this.abbreviation = abbreviation;
        }

        public string Symbol
        {
            get { return symbol; }
        }

        public string Abbreviation
        {
            // Without an abbreviation this falls back to the symbol, so SIUnit("m") reports "m"
            // for both.
            get { return abbreviation ?? symbol; }
        }

        public override string ToString()
        {
            return symbol;
        }
    }
}
