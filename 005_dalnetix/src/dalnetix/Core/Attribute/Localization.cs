/*
 * Attribute whose ToString returns the translation of its key through CTranslate, looked up on
 * each call.
 */
namespace dalnetix.Core.Attribute
{
	using System;

	public sealed class Localization : Attribute
	{
		private string key;

		public Localization(string key)
		{
			this.key = key;
		}

		public override string ToString()
		{
			return CTranslate.translate(key);
		}
	}
}
