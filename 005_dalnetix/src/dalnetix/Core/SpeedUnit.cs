/*
 * Lists the speed units, each tagged with a localization key and a unit symbol; the byte values
 * follow declaration order from 0, so reordering members changes their numbers.
 */
using dalnetix.Core.Attribute;

namespace dalnetix.Core
{
    public enum SpeedUnit : byte
    {
        [Localization("#unit.MeterPerSecond")]
        [SIUnit("m/s")]
        MeterPerSecond,

        [Localization("#unit.Beaufort")]
        [SIUnit("Bft")]
        Beaufort,

        [Localization("#unit.KilometerPerHour")]
        [SIUnit("km/h")]
        KilometerPerHour,

        [Localization("#unit.Knots")]
        [SIUnit("kn")]
        Knots,

        [Localization("#unit.MilesPerHour")]
        [SIUnit("mph")]
        MilesPerHour
    }
}
