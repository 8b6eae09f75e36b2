namespace de.welvavia.config_framework {

	/// <summary>
	/// Interface um Übersetzungen innerhalb Plugins zu holen
	/// </summary>
	public interface IPluginTranslate {
		///<summary>
		///Übersetzunsmethodenaufruf der Plugins im Allgem. wird CQConfig.FW.Translate(...) verwendet
		///</summary>
		///<param name="_key">Zu holende Übersetzungstext</param>
		///<returns>Übersetzter Text</returns>
		string Translate(string _key);
	}

}
