namespace de.welvavia.config_framework
{
	/// <summary>
	/// Enumerator für Meldungen
	/// </summary>
    public enum EPluginErrorMsgType
    {
        /// <summary>
        /// Numbering starts at 1, so default(EPluginErrorMsgType), which is 0, is neither Warning
        /// nor Error.
        /// </summary>
        Warning = 1,
        Error = 2
    }
}
