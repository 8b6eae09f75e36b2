/*
 * Declares two static string-to-int lookup tables and two enums. EPlugInType tags each of its
 * values with a key string through an attribute, and SlotProperty lists six named integer values
 * starting at Unknown = 0.
 */
using System;
using System.Collections.Generic;

internal class LocalizationTables
{
    internal static Dictionary<string, int> LocalizedTypes;
    internal static Dictionary<string, int> DescriptionKinds;
}

namespace de.welvavia.config_lib
{
    #region Enum Localization Attributes

    /// <summary>
    /// Backed by byte, so values must fit 0 to 255. The non-empty attribute strings start with '#',
    /// the prefix CTranslate.Translate requires before it looks a key up at all.
    /// </summary>
    public enum EPlugInType : byte
    {
        /// <summary>
        /// default nicht darstellbar...
        /// </summary>
        [Localization("")]
        Unknown = 0,
        /// <summary>
        /// Localization className ...
        /// </summary>
        [Localization("#qplugin.tpl")]
        PlugIn = 1,
        /// <summary>
        /// Localization className ...
        /// </summary>
        [Localization("#system.devicetpl")]
        Template = 2,
        /// <summary>
        /// Localization className ...
        /// </summary>
        [Localization("#system.menuimg")]
        MenuImage = 3,
    }

    public enum SlotProperty : int
    {
        Unknown = 0,
        Init = 1,
        Min = 2,
        Max = 3,
        Steps = 4,
        List = 5,
    }
    #endregion
}
