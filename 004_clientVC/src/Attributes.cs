using System;
using System.Reflection;

namespace de.welvavia.config_lib
{
	/// <summary>
	/// Attribute class for enums extensions
	/// </summary>
	class Prefix : System.Attribute
	{
		private String text;
		public String Text { get { return text; } }
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">folder prefix</param>
		public Prefix(String text)
		{
			this.text = text;
		}
		
		/// <summary>
		/// Shortcut comparison method
		/// </summary>
		/// <returns>String representation of the enum attribute</returns>
		public override string ToString()
		{
			return text;
		}
	}
	
	/// <summary>
	/// Localization attribute for use with Enum types
	/// </summary>
	class Localization : System.Attribute
	{
		private String key;
		public String Key { get { return key; } }
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">Reference to translation file</param>
		public Localization(String key)
		{
			this.key = key;
		}

		/// <summary>
		/// Shortcut comparison method
		/// </summary>
		/// <returns>String representation of the translated enum attribute</returns>
		public override string ToString()
		{
			// Translated on every call, so the text follows the language active at that moment
			// rather than the one active when the attribute was created.
			return CTranslate.Lng.Translate(key);
		}
	}
	
	/// <summary>
	/// Extension methods for enums
	/// </summary>
	public static class EnumExtensions
	{
		/// <summary>
		/// Get reference to attribute instance
		/// </summary>
		/// <typeparam name="A">Attribute type</typeparam>
		/// <param name="enumeration">source enum</param>
		/// <returns>Attribute instance</returns>
		public static A Get<A>(this Enum enumeration) where A : System.Attribute
		{
			Type type = enumeration.GetType();
			// The member's field is looked up by its name. The attribute is read from that field,
			// and inherited attributes are not searched.
			FieldInfo fieldInfo = type.GetField(enumeration.ToString());
			object[] attr = fieldInfo.GetCustomAttributes(typeof(A), false);
			if (attr != null && attr.Length > 0)
			{
				// Only the first attribute of type A is returned when several are present.
				return (A)attr[0];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Shortcut string retrieval
		/// </summary>
		/// <typeparam name="A">Attribute type</typeparam>
		/// <param name="enumeration">source enum</param>
		/// <returns>Translated Attribute instance</returns>
		public static String AsString<A>(this Enum enumeration) where A : System.Attribute
		{
			// The enum value must carry attribute A. Otherwise Get returns null and the ToString
			// call below cannot succeed.
			A attr = enumeration.Get<A>();
			return attr.ToString();
		}
	}
}
