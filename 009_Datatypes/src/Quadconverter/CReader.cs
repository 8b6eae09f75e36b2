// Liest das Quad-Projekt (quadconfig/project.xml), die benutzten Vorlagen und Plug-ins und löst die IDs in Objekte auf.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Quadconverter.Datatypes;

namespace Quadconverter
{
    /// <summary>
    /// Holds everything read() produces in static fields. Each call to read() replaces every list,
    /// so callers see only the last project read. Templates and plug-ins are read from disk once
    /// per id and then reused from their lists.
    /// </summary>
    static class CReader
    {
        /// <summary>
        /// rootFloors holds only the top-level floors. floors holds every floor at any depth, which
        /// is the list rooms are resolved against.
        /// </summary>
        public static List<CFloor> rootFloors;
        public static List<CFloor> floors;
        public static List<CRoom> rooms;
        public static List<CDevice> devices;
        public static List<CTemplate> templates;
        public static List<CFunction> functiones;
        public static List<CMenu> menues;
        public static List<CMyTouchButtons> myTouchButtons;
        public static List<CBrowser> browsers;
        public static List<CUser> users;
        public static List<CPluginInstance> pluginInstances;
        public static List<CPlugin> plugins;
        public static List<string> designs;

        /// <summary>
        /// Header values. fill() sets these from the attributes of project/header that have the
        /// same name.
        /// </summary>
        public static int browserTimeout;
        public static string menuBGimg;
        public static string roomlistBGimg;
        public static Int64 qcheader_co1;
        public static Int64 qcheader_co2;

        /// <summary>
        /// Default design folder names. A header attribute such as nameDesign1 can replace one
        /// before the design folders are checked.
        /// </summary>
        public static string nameDesign1 = "design_1";
        public static string nameDesign2 = "design_2";
        public static string nameDesign3 = "design_3";
        public static string nameDesign4 = "design_4";
        public static string nameDesign5 = "design_5";
        public static string nameDesign6 = "design_6";
        public static bool useDesign1;
        public static bool useDesign2;
        public static bool useDesign3;
        public static bool useDesign4;
        public static bool useDesign5;
        public static bool useDesign6;

        /// <summary>
        /// Liest CConfig.ProjectFile und alles, worauf es verweist.
        /// </summary>
        public static void read()
        {
            // Reads the project file first and then the files it refers to. A file that cannot be
            // loaded throws out of read(), because load() does not catch errors.
            XmlDocument xd = load(CConfig.ProjectFile);
            // Without a header element, an empty one is used, so fill() sets no header field.
            XmlElement header = (XmlElement)xd.SelectSingleNode("project/header") ?? xd.CreateElement("header");
            fill(typeof(CReader), null, header);
            // fill() leaves a field untouched when its attribute is missing. Without these two
            // lines, a background image from an earlier read() would survive into this project.
            if (!header.HasAttribute("menuBGimg")) menuBGimg = null;
            if (!header.HasAttribute("roomlistBGimg")) roomlistBGimg = null;

            designs = new List<string>();
            // Only designs whose folder exists under CConfig.ClientPath are listed. The names come
            // from the header if it overrode them.
            foreach (string d in new string[] { nameDesign1, nameDesign2, nameDesign3, nameDesign4, nameDesign5, nameDesign6 })
            {
                if (Directory.Exists(Path.Combine(CConfig.ClientPath, d)))
                    designs.Add(d);
            }

            users = readList<CUser>(xd, "project/users/user");
            browsers = readList<CBrowser>(xd, "project/browsers/browser");
            menues = readList<CMenu>(xd, "project/menues/menu");

            // Stockwerke (verschachtelt)
            floors = new List<CFloor>();
            // Floors are read before rooms, because rooms are resolved against the flat floors
            // list that readFloor fills.
            rootFloors = new List<CFloor>();
            foreach (XmlElement xe in xd.SelectNodes("project/floors/floor"))
                rootFloors.Add(readFloor(xe, false));

            // Vorlagen und Geräte
            templates = new List<CTemplate>();
            devices = new List<CDevice>();
            // Devices are read before rooms and functions, which look devices up by id.
            foreach (XmlElement xe in xd.SelectNodes("project/devices/device"))
            {
                CDevice d = fill(new CDevice(), xe);
                d.tplID = xe.GetAttribute("tpl");
                // The template is taken from the templates already read if possible, otherwise
                // from disk. Several devices that share a template id therefore share one
                // CTemplate object.
                d.tpl = CTemplate.getTemplateByID(d.tplID, templates) ?? readTemplate(d.tplID);
                // A device without a template is dropped, not added to devices. Rooms and
                // functions that name it then log "not found" for it.
                if (d.tpl == null)
                {
                    CLog.logError("Vorlage '" + d.tplID + "' von Gerät '" + d.caption + "' nicht gefunden.", CLog.Errortype.fatal, "kftplnf", CLog.Itemtype.device, d.id);
                    continue;
                }
                // A template found in the list is already there; this check keeps it from being
                // added twice.
                if (!templates.Contains(d.tpl))
                    templates.Add(d.tpl);
                foreach (XmlElement xs in xe.SelectNodes("slot"))
                {
                    // Slot values are keyed by the template's CSlot object. An unparsable value
                    // becomes 0 through toLong.
                    CSlot s = d.tpl.slots.Find(x => x.id == xs.GetAttribute("id"));
                    if (s == null)
                        CLog.logError("Slot '" + xs.GetAttribute("id") + "' fehlt in Vorlage '" + d.tplID + "'.", CLog.Errortype.fatal, "kfslotnf", CLog.Itemtype.device, d.id);
                    else
                        d.tplToslotIDs[s] = toLong(xs.GetAttribute("value"));
                }
                // An unknown parameter is only a warning and is skipped. The device is still kept.
                foreach (XmlElement xp in xe.SelectNodes("param"))
                {
                    CParameter p = d.tpl.parameters.Find(x => x.id == xp.GetAttribute("id"));
                    if (p == null)
                        CLog.logError("Parameter '" + xp.GetAttribute("id") + "' fehlt in Vorlage '" + d.tplID + "'.", CLog.Errortype.warning, "kwparamnf", CLog.Itemtype.device, d.id);
                    else
                        d.tpl2Params[p] = xp.GetAttribute("value");
                }
                devices.Add(d);
            }

            // Räume
            rooms = new List<CRoom>();
            foreach (XmlElement xe in xd.SelectNodes("project/rooms/room"))
            {
                CRoom r = fill(new CRoom(), xe);
                // floorID comes from the room element through fill(). The room is attached as a
                // child of its floor only if that floor exists anywhere in the nested floor list.
                r.floor = CFloor.getFloorByID(r.floorID, floors);
                if (r.floor == null)
                {
                    CLog.logError("Stockwerk " + r.floorID + " von Raum '" + r.text + "' nicht gefunden.", CLog.Errortype.fatal, "kffloornf", CLog.Itemtype.room, r.id);
                    continue;
                }
                r.floor.childRooms.Add(r);
                foreach (XmlElement xd2 in xe.SelectNodes("device"))
                {
                    // The three id-keyed maps are filled before the lookup, so usergroup, caption
                    // and iPhone visibility stay known even for a device id that cannot be
                    // resolved.
                    long id = toLong(xd2.GetAttribute("id"));
                    r.deviceIDsToUsergroup[id] = toULong(xd2.GetAttribute("usergroup"));
                    r.deviceIDsToCaption[id] = xd2.GetAttribute("caption");
                    r.deviceIDsToIphoneVisibility[id] = toBool(xd2.GetAttribute("visibleInIPhone"));
                    CDevice d = CDevice.getDeviceByID(id, devices);
                    if (d == null)
                    {
                        CLog.logError("Gerät " + id + " in Raum '" + r.text + "' nicht gefunden.", CLog.Errortype.fatal, "kfdevnf", CLog.Itemtype.room, r.id);
                        continue;
                    }
                    // The device-keyed maps get entries only for resolved devices, and reuse the
                    // values just stored by id.
                    r.devicesToUsergroup[d] = r.deviceIDsToUsergroup[id];
                    r.devicesToCaption[d] = r.deviceIDsToCaption[id];
                    r.devicesToIphoneVisibility[d] = r.deviceIDsToIphoneVisibility[id];
                }
                rooms.Add(r);
            }

            // Funktionen
            functiones = new List<CFunction>();
            foreach (XmlElement xe in xd.SelectNodes("project/functions/function"))
            {
                CFunction f = fill(new CFunction(), xe);
                // functiondevice elements are read relative to this function element. Entries
                // whose deviceid matches no device are logged and left out.
                foreach (CFunctionDevice fd in readList<CFunctionDevice>(xe, "functiondevice"))
                {
                    fd.device = CDevice.getDeviceByID(fd.deviceid, devices);
                    if (fd.device == null)
                        CLog.logError("Gerät " + fd.deviceid + " der Funktion '" + f.caption + "' nicht gefunden.", CLog.Errortype.fatal, "kfdevnf", CLog.Itemtype.functiondevice, fd.id);
                    else
                        f.functiondevices.Add(fd);
                }
                functiones.Add(f);
            }

            // MyTouch-Seiten
            myTouchButtons = new List<CMyTouchButtons>();
            // Each mytouch element becomes one page holding its button child elements in document
            // order.
            foreach (XmlElement xe in xd.SelectNodes("project/mytouches/mytouch"))
            {
                CMyTouchButtons bs = fill(new CMyTouchButtons(), xe);
                bs.buttons.AddRange(readList<CMyTouchButton>(xe, "button"));
                myTouchButtons.Add(bs);
            }

            // Plug-in-Instanzen und ihre Plug-ins
            plugins = new List<CPlugin>();
            pluginInstances = new List<CPluginInstance>();
            foreach (CPluginInstance i in readList<CPluginInstance>(xd, "project/plugininstances/instance"))
            {
                // A plug-in is taken from plugins if it was read already, otherwise from disk.
                // readPlugin adds it to plugins itself, together with its master.
                i.parentPlugin = CPlugin.getPluginByID(i.parent, plugins) ?? readPlugin(i.parent);
                if (i.parentPlugin == null)
                {
                    // An instance whose plug-in is missing is logged and not added to
                    // pluginInstances.
                    CLog.logError("Plug-in '" + i.parent + "' der Instanz '" + i.caption + "' nicht gefunden.", CLog.Errortype.fatal, "kfplgnf", CLog.Itemtype.pluginInstance, i.id);
                    continue;
                }
                pluginInstances.Add(i);
            }
        }

        private static CFloor readFloor(XmlElement _xe, bool _isChild)
        {
            // Nested floor elements recurse. Each floor is added to the flat list before its
            // children, so floors is in document pre-order and only root floors have isChild
            // false.
            CFloor f = fill(new CFloor(), _xe);
            f.isChild = _isChild;
            floors.Add(f);
            foreach (XmlElement xe in _xe.SelectNodes("floor"))
                f.childFloors.Add(readFloor(xe, true));
            return f;
        }

        /// <summary>
        /// Liest eine Vorlage aus templates\data\&lt;id&gt;: version.xml, config_lang.xml, interface.xml, Designs.
        /// </summary>
        private static CTemplate readTemplate(string _id)
        {
            // TemplatePath is concatenated without a separator, so it must end with one for the
            // path to reach the data folder.
            string dir = CConfig.TemplatePath + "data\\" + _id;
            // An empty id, which is what a device without a tpl attribute gives, or a missing
            // version.xml or interface.xml, yields null and a fatal log at the caller.
            if (_id.Length == 0 || !File.Exists(Path.Combine(dir, "version.xml")) || !File.Exists(Path.Combine(dir, "interface.xml")))
                return null;
            CTemplate t = new CTemplate();
            t.id = _id;
            t.internalID = _id;
            XmlNode name = load(Path.Combine(dir, "version.xml")).SelectSingleNode("template/header/name");
            // The display name falls back to the template id when version.xml has no
            // template/header/name.
            t.name = name != null ? name.InnerText : _id;
            // The template's own translations are loaded before its name and texts are translated,
            // so their keys can already be resolved.
            if (File.Exists(Path.Combine(dir, "config_lang.xml")))
                CTranslate.readTransData(Path.Combine(dir, "config_lang.xml"));
            t.caption = CTranslate.translate(t.name);

            XmlDocument xd = load(Path.Combine(dir, "interface.xml"));
            // has_timer is read from the first template element anywhere in the file, or from the
            // root element if there is none.
            t.has_timer = toBool(((XmlElement)xd.SelectSingleNode("//template") ?? xd.DocumentElement).GetAttribute("has_timer"));
            foreach (XmlElement xe in xd.SelectNodes("//slot"))
            {
                CSlot s = new CSlot();
                s.id = xe.GetAttribute("id");
                // The type text is mapped to the enum member named st_ plus the lower-cased text,
                // for example type "Float" to st_float. If no member matches, the slot keeps the
                // enum's default value and is still added.
                if (!Enum.TryParse("st_" + xe.GetAttribute("type").ToLower(), out s.type))
                    CLog.logError("Unbekannter Slot-Typ '" + xe.GetAttribute("type") + "' in Vorlage '" + _id + "'.", CLog.Errortype.warning, "kwslottype", CLog.Itemtype.template, _id);
                t.slots.Add(s);
            }
            foreach (XmlElement xe in xd.SelectNodes("//parameter"))
            {
                CParameter p = new CParameter();
                p.id = xe.GetAttribute("id");
                p.text = CTranslate.translate(xe.GetAttribute("text"));
                p.SetParameterType(xe.GetAttribute("type"));
                // min and max are parsed with CConfig.GlobalNFI. Text that does not parse throws
                // out of read().
                if (xe.HasAttribute("min"))
                    p.minValue = double.Parse(xe.GetAttribute("min"), NumberStyles.Float, CConfig.GlobalNFI);
                if (xe.HasAttribute("max"))
                    p.maxValue = double.Parse(xe.GetAttribute("max"), NumberStyles.Float, CConfig.GlobalNFI);
                t.parameters.Add(p);
            }
            // Only the number of subtemplate elements is kept.
            t.subTemplates = xd.SelectNodes("//subtemplate").Count;
            foreach (XmlElement xe in xd.SelectNodes("//action"))
            {
                CAction a = new CAction();
                a.text = CTranslate.translate(xe.GetAttribute("text"));
                foreach (XmlElement xc in xe.SelectNodes("cmd"))
                {
                    CActionCmd c = new CActionCmd();
                    c.op = (int)toLong(xc.GetAttribute("op"));
                    c.value = xc.GetAttribute("value");
                    // The target slot must exist, or the command is dropped. The source slot may
                    // be missing and then stays null.
                    c.slot = t.slots.Find(x => x.id == xc.GetAttribute("slot"));
                    c.source = t.slots.Find(x => x.id == xc.GetAttribute("source"));
                    if (c.slot == null)
                        CLog.logError("Slot '" + xc.GetAttribute("slot") + "' einer Aktion fehlt in Vorlage '" + _id + "'.", CLog.Errortype.fatal, "kfslotnf", CLog.Itemtype.actioncmd, _id);
                    else
                        a.actions.Add(c);
                }
                // An action is added even when all its commands were dropped.
                t.actions.Add(a);
            }
            // The template's designs are the names of its design_ subfolders.
            foreach (string d in Directory.GetDirectories(dir, "design_*"))
                t.designs.Add(Path.GetFileName(d));
            return t;
        }

        /// <summary>
        /// Liest ein Plug-in aus plugins\data\&lt;id&gt; (interface.xml &lt;class nsclient master/&gt;), dazu sein Master-Plug-in.
        /// </summary>
        private static CPlugin readPlugin(string _id)
        {
            // A plug-in counts as present only if its interface.xml exists. The first class
            // element supplies its client namespace and master id.
            string dir = Path.Combine(CConfig.PluginPath, "data\\" + _id);
            if (_id.Length == 0 || !File.Exists(Path.Combine(dir, "interface.xml")))
                return null;
            CPlugin p = new CPlugin();
            p.id = _id;
            XmlElement cls = (XmlElement)load(Path.Combine(dir, "interface.xml")).SelectSingleNode("//class");
            if (cls != null)
            {
                p.namespc = cls.GetAttribute("nsclient");
                p.masterID = cls.GetAttribute("master");
            }
            foreach (string d in Directory.GetDirectories(dir, "design_*"))
                p.designs.Add(Path.GetFileName(d));
            // The plug-in is added before its master is looked up. If two plug-ins name each other
            // as master, the second lookup finds the first in plugins and the recursion stops.
            plugins.Add(p);
            // An empty master id means no master. A master that cannot be found is logged, but the
            // plug-in is still returned.
            if (p.masterID.Length > 0 && CPlugin.getPluginByID(p.masterID, plugins) == null && readPlugin(p.masterID) == null)
                CLog.logError("Master-Plug-in '" + p.masterID + "' von '" + _id + "' nicht gefunden.", CLog.Errortype.fatal, "kfplgnf", CLog.Itemtype.plugin, _id);
            return p;
        }

        private static XmlDocument load(string _file)
        {
            XmlDocument xd = new XmlDocument();
            // With no resolver, external DTDs and entities named in the XML are not fetched.
            xd.XmlResolver = null;
            xd.Load(_file);
            return xd;
        }

        /// <summary>
        /// Selects nodes relative to _parent and fills one new T per matching element, in document
        /// order.
        /// </summary>
        private static List<T> readList<T>(XmlNode _parent, string _xpath) where T : new()
        {
            List<T> l = new List<T>();
            foreach (XmlElement xe in _parent.SelectNodes(_xpath))
                l.Add(fill(new T(), xe));
            return l;
        }

        /// <summary>
        /// Uses the static type T, not the runtime type, to find fields.
        /// </summary>
        private static T fill<T>(T _obj, XmlElement _xe)
        {
            fill(typeof(T), _obj, _xe);
            return _obj;
        }

        /// <summary>
        /// Setzt jedes öffentliche Feld, dessen Name ein Attribut des Elements ist, auf dessen Wert.
        /// </summary>
        private static void fill(Type _type, object _obj, XmlElement _xe)
        {
            foreach (XmlAttribute xa in _xe.Attributes)
            {
                // A null _obj means the static fields of _type, as used for the header. Attribute
                // and field names must match exactly, including case. Attributes without a
                // matching public field are ignored.
                FieldInfo fi = _type.GetField(xa.Name, BindingFlags.Public | (_obj == null ? BindingFlags.Static : BindingFlags.Instance));
                if (fi == null)
                    continue;
                object value;
                // string fields take the text as it is, bool and UInt64 fields use their helpers,
                // and other primitive fields go through long and Convert.ChangeType. For example,
                // "42" gives 42 in an int field, "abc" gives 0, and a fractional text such as
                // "1.5" also gives 0. Enum and other non-primitive fields are skipped.
                if (fi.FieldType == typeof(string)) value = xa.Value;
                else if (fi.FieldType == typeof(bool)) value = toBool(xa.Value);
                else if (fi.FieldType == typeof(UInt64)) value = toULong(xa.Value);
                else if (fi.FieldType.IsPrimitive) value = Convert.ChangeType(toLong(xa.Value), fi.FieldType);
                else continue;
                fi.SetValue(_obj, value);
            }
        }

        private static long toLong(string _s)
        {
            long l;
            // Text that does not parse, including an empty attribute, gives 0.
            long.TryParse(_s, out l);
            return l;
        }

        private static UInt64 toULong(string _s)
        {
            UInt64 l;
            // Text that does not parse gives 0, and so does a negative number.
            UInt64.TryParse(_s, out l);
            return l;
        }

        private static bool toBool(string _s)
        {
            // Only "1" or "true" in any letter case gives true; everything else, including the
            // empty string, gives false.
            return _s == "1" || _s.ToLower() == "true";
        }
    }
}
