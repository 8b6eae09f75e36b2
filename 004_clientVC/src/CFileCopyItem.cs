namespace de.welvavia.config_lib
{
	/// <summary>
	/// Simple container to handle copying in a generic way (OBSOLETE)
	/// </summary>
	internal class CFileCopyItem
	{
		public string Src = string.Empty;
		public string Dest = string.Empty;
		/// <summary>
		/// Defaults to replacing an existing destination file.
		/// </summary>
		public bool Overwrite = true;

		public CFileCopyItem(string _src, string _dest)
		{
			this.Src = _src;
			this.Dest = _dest;
		}
	}
}
