/*
 * Declares a value that can be read as an int through AsInteger.
 */
using System;

namespace dalnetix.Core.Attribute
{
    public interface INumericAttribute
    {
        int AsInteger { get; }
    }
}
