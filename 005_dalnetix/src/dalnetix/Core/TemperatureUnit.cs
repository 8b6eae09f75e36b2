/*
 * Lists two temperature units with localization keys and symbols; Celsius is 0.
 */
using dalnetix.Core.Attribute;

namespace dalnetix.Core
{
    public enum TemperatureUnit : byte
    {
        [Localization("#unit.Celsius")]
        [SIUnit("°C")]
        Celsius,

        [Localization("#unit.Fahrenheit")]
        [SIUnit("°F")]
        Fahrenheit
    }
}
