/*
 * Lists the volume units, each tagged with a localization key and two symbols; the second symbol
 * is "gal" for all four gallon units, so only the first one tells them apart.
 */
using dalnetix.Core.Attribute;

namespace dalnetix.Core
{
    public enum VolumeUnit : byte
    {
        [Localization("#unit.Liter")]
        [SIUnit("l", "l")]
        Liter,

        [Localization("#unit.GallonImperial")]
        [SIUnit("Imp.gal", "gal")]
        GallonImperial,

        [Localization("#unit.GallonUSLiquid")]
        [SIUnit("US.liq.gal", "gal")]
        GallonUSLiquid,

        [Localization("#unit.GallonUSDry")]
        [SIUnit("US.dry.gal", "gal")]
        GallonUSDry,

        [Localization("#unit.GallonMetric")]
        [SIUnit("metric gallon", "gal")]
        GallonMetric
    }
}
