/*
 * Pairs a language code with its display text; CLanguages fills instances from the code and text
 * attributes of language elements.
 */
namespace de.welvavia.config_lib
{
	public class CLanguageItem
	{
		///////////////////////////////////////////////////////////////////////////
		// defines
		public string Code = "";
		public string Text = "";

		///////////////////////////////////////////////////////////////////////////
		// public interface
		public CLanguageItem()
		{
		}

		public CLanguageItem(string _code, string _text)
		{
			Code = _code;
			Text = _text;
		}
	}
}
