/*
 * Loads localized UI strings and applies them to a XAML visual tree. ResourceJsonLoader reads
 * language.json into a table from key to language code to text, and ResourceManager reads one XML
 * resource file per language subdirectory into trees of dotted property paths. ForceReDraw walks
 * the visual tree, matches each element's attached Uid against the tree for the current Language,
 * and sets the named properties by reflection. When IsUseJSONStringSource is set, the tree comes
 * from the "JSON" subdirectory and its values are keys into the JSON table. Loading must happen
 * before ForceReDraw or GetValueByUid, or they find nothing.
 */
using System.Xml;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System.Reflection;
using System.ComponentModel;
using System.Text;
using System.Text.Json;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using System.Runtime.InteropServices;
namespace VoipLiteApp.Services
{
    public static class ResourceJsonLoader
    {
        private record struct JsonTextNode
        {
            public SortedDictionary<string, string> dict = new SortedDictionary<string, string>();

            public JsonTextNode()
            {}
        }

        static SortedDictionary<string, JsonTextNode> _dict = new SortedDictionary<string, JsonTextNode>();

        /// <summary>
        /// Maps JSON column names to the language codes that Language and OnLanguageChanged use;
        /// columns with any other name are ignored.
        /// </summary>
        static readonly SortedDictionary<string, string> _langTolangcode = new SortedDictionary<string, string>()
        {
            { "English","en-us" },
            { "Korean","ko-kr" },
            { "Japanese","ja-jp" },
            { "Chinese Simplified","zh-cn" },
            { "Chinese Traditional","zh-tw" }
        };

        /// <summary>
        /// Handles one property of a row: a string "Key" sets the row key through k, and any other
        /// string property whose name is in _langTolangcode adds its text under the language code.
        /// Example: {"Key":"btn_ok","English":"OK"} gives k = "btn_ok" and ins.dict["en-us"] =
        /// "OK". Non-string values are ignored.
        /// </summary>
        private static void LoadKeyValue(JsonProperty pro, ref string k, ref JsonTextNode ins)
        {
            if (pro.NameEquals("Key"))
            {
                if (pro.Value.ValueKind == JsonValueKind.String)
                {
                    var s = pro.Value.GetString();
                    if (s != null)
                    {
                        k = s;
                        return;
                    }
                }
            }

            if (pro.Value.ValueKind == JsonValueKind.String)
            {
                var name = pro.Name;
                if (name != null)
                {
                    var value = pro.Value.GetString();
                    if (value != null &&
                        _langTolangcode.ContainsKey(name))
                    {
                        var lcode = _langTolangcode[name];
                        if (lcode != null)
                        {
                            // Add throws if one row has two columns mapping to the same code;
                            // Load's catch logs it and stops reading further rows.
                            ins.dict.Add(lcode, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The file is read before the try block, so a missing or unreadable language.json throws
        /// to the caller, while parse errors are only logged. Entries added before a failure stay
        /// in the table.
        /// </summary>
        public static void Load(string p)
        {
            var json = "";
            using (StreamReader sr = new StreamReader($"{p}\\language.json"))
            {
                json = sr.ReadToEnd();
            }

            try
            {
                var doc = JsonDocument.Parse(json);

                var root = doc.RootElement;

                JsonElement element;
                // The root must have a "Sheet1" array of row objects; otherwise nothing is loaded
                // and nothing is logged.
                if (!root.TryGetProperty("Sheet1", out element))
                {
                    return;
                }
                if (element.ValueKind != JsonValueKind.Array)
                {
                    return;
                }
                foreach (var pronode in element.EnumerateArray())
                {
                    var ins = new JsonTextNode();
                    string k = "";

                    foreach (var pro in pronode.EnumerateObject())
                    {
                        LoadKeyValue(pro, ref k, ref ins);
                    }

                    // Rows without a Key are dropped; a repeated Key, including one from a second
                    // Load, makes Add throw, which skips all later rows.
                    if (!string.IsNullOrEmpty(k))
                    {
                        _dict.Add(k, ins);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.WARN, $"Exception: ResourceJSONLoader::Load; Content: {ex.ToString()}");
            }
        }
        /// <summary>
        /// Returns "" when the key or language is missing, so a missing entry looks the same as
        /// empty text.
        /// </summary>
        public static string GetValue(string key, string language)
        {
            var ret = "";
            if (_dict.ContainsKey(key))
            {
                var k = _dict[key];
                if (k.dict.ContainsKey(language))
                {
                    var v = k.dict[language];
                    if (v != null)
                    {
                        ret = v;
                    }
                }
            }
            return ret;
        }
    }

    public static class ResourceManager
    {
        #region Getter
        public static readonly DependencyProperty UidProperty =
        DependencyProperty.RegisterAttached("Uid", typeof(string), typeof(ResourceManager), new PropertyMetadata(null));


        public static string GetUid(DependencyObject obj) => (string)obj.GetValue(UidProperty);

        public static void SetUid(DependencyObject obj, string value) => obj.SetValue(UidProperty, value);
        #endregion

        public static string Language { get; set; } = "en-us";

        public static bool IsUseJSONStringSource { get; set; } = false;

        /// <summary>
        /// Maps a language directory name to its tree, whose top-level keys are Uids holding nested
        /// property paths.
        /// </summary>
        static SortedDictionary<string, SortedDictionary<string, ResourceProperty>> _dict = new SortedDictionary<string, SortedDictionary<string, ResourceProperty>>();

        #region Loader
        /// <summary>
        /// Each top-level subdirectory of path_source counts as one language, named by the
        /// directory; loading the same directories again throws on the duplicate name.
        /// </summary>
        public static void ResourceReader(string path_source, string filename)
        {
            var LangPath = Directory.GetDirectories(path_source, "", SearchOption.TopDirectoryOnly);
            foreach (var path in LangPath)
            {
                var langinfo = new DirectoryInfo(path);
                _dict.Add(langinfo.Name, ReadFileRecord($"{path}//{filename}"));
            }
        }

        /// <summary>
        /// Each data element's name is split on dots and its value child becomes the leaf text;
        /// elements lacking either are skipped. Example: name "Title.Text" with value "Hello" gives
        /// ret["Title"].childs["Text"].value = "Hello".
        /// </summary>
        private static SortedDictionary<string, ResourceProperty> ReadFileRecord(string path)
        {
            var xml = new XmlDocument();
            xml.Load(path);

            var ret = new SortedDictionary<string, ResourceProperty>();
            var nodes = xml.SelectNodes("//root/data");
            if(nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    var key = node.Attributes?["name"]?.Value;
                    if (key != null)
                    {
                        string? val = node["value"]?.InnerText;
                        if (val != null)
                        {
                            var tree = key.Trim().Split('.', StringSplitOptions.RemoveEmptyEntries);
                            ResourceProperty rp;
                            if (ret.ContainsKey(tree[0])
                                && ret.TryGetValue(tree[0], out rp))
                            {
                                GenerateProperty(ref rp, tree, val, 0);
                            }
                            else
                            {
                                rp = new ResourceProperty();
                                GenerateProperty(ref rp, tree, val, 0);
                                ret.Add(tree[0], rp);
                            }
                        }
                    }
                }
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Tree node: value is used on leaves, childs holds the next path segments. childs is a
        /// reference, so children added through a copy of the struct reach the stored node.
        /// </summary>
        private record struct ResourceProperty
        {
            public string value = "";
            public SortedDictionary<string, ResourceProperty> childs = new SortedDictionary<string, ResourceProperty>();

            public ResourceProperty()
            {}
        };
        /// <summary>
        /// Walks k from position indx, creating missing child nodes, and stores v on the node for
        /// the last segment. Example: k = ["Title","Text"], indx 0: "Text" is not yet a child, so a
        /// new node gets v and is added as p.childs["Text"].
        /// </summary>
        private static void GenerateProperty(ref ResourceProperty p, string[] k, string v, int indx)
        {
            if (indx + 1 >= k.Length)
            {
                p.value = v;
                return;
            }

            ResourceProperty next;
            if (p.childs.ContainsKey(k[indx + 1])
                && p.childs.TryGetValue(k[indx + 1], out next))
            {
                GenerateProperty(ref next, k, v, indx + 1);
            }
            else
            {
                next = new ResourceProperty();
                GenerateProperty(ref next, k, v, indx + 1);
                p.childs.Add(k[indx + 1], next);
            }
        }

        #region Set Value
        /// <summary>
        /// With the JSON source off, the text is used as is. With it on, "{name}" yields name with
        /// its braces removed, and any other value is a key into ResourceJsonLoader for the current
        /// Language, giving "" if missing.
        /// </summary>
        private static string RefineValue(string value)
        {
            if (!IsUseJSONStringSource)
            {
                return value; //원본
            }
            if (!string.IsNullOrEmpty(value) &&
                value.StartsWith("{") &&
                value.EndsWith("}"))
            {
                return value.Replace("{", "").Replace("}", ""); //key 문자열만 리턴
            }
            return ResourceJsonLoader.GetValue(value, Language);
        }
        /// <summary>
        /// String and object properties take the text directly; other types go through their
        /// TypeConverter, and a type that cannot convert from string is left unchanged. A
        /// conversion failure throws out to ForceReDraw's caller.
        /// </summary>
        private static void SetValue(ref PropertyInfo p, ref DependencyObject o, string value)
        {
            var v = RefineValue(value);
            if (p.PropertyType == typeof(object)
                || p.PropertyType == typeof(string))
            {
                p.SetValue(o, v);
            }
            else
            {
                TypeConverter tc = TypeDescriptor.GetConverter(p.PropertyType);
                if (tc.CanConvertFrom(typeof(string)))
                {
                    object safeValue = tc.ConvertFrom(v);
                    p.SetValue(o, safeValue);
                }
            }
        }

        /// <summary>
        /// Looks name up as a public property of o; unknown names are skipped. A node with children
        /// descends into the property's current value, which must be a DependencyObject, so a path
        /// like "Foreground.Color" changes the existing object instead of replacing it.
        /// </summary>
        private static void SetProperty(DependencyObject o, ResourceProperty r, string name)
        {
            if (o == null) { return; }

            var p = o.GetType().GetProperty(name);
            if (p == null) { return; }

            if (r.childs.Count > 0)
            {
                var po = p.GetValue(o) as DependencyObject;
                if (po != null)
                {
                    foreach (var rchild in r.childs)
                    {
                        SetProperty(po, rchild.Value, rchild.Key);
                    }
                }
            }
            else
            {
                SetValue(ref p, ref o, r.value);
            }
        }
        /// <summary>
        /// Applies the tree for root's Uid, then recurses depth-first into every visual child, so
        /// one call on a top element updates everything below it. Elements without a Uid or a
        /// matching entry are left alone, but their children are still visited.
        /// </summary>
        public static void ForceReDraw(DependencyObject root)
        {
            SortedDictionary<string, ResourceProperty>? dict = null;
            if (!IsUseJSONStringSource)
            {
                if (!_dict.TryGetValue(Language, out dict))
                {
                    return;
                }
            }
            else
            {
                // In JSON mode the tree always comes from the "JSON" subdirectory; Language only
                // picks the column when RefineValue looks the key up.
                if (!_dict.TryGetValue("JSON", out dict))
                {
                    return;
                }
            }
            if (dict == null)
            {
                return;
            }

            var uid = GetUid(root);
            if (uid != null)
            {
                ResourceProperty r;
                if (dict.TryGetValue(uid, out r))
                {
                    foreach (var child in r.childs)
                    {
                        SetProperty(root, child.Value, child.Key);
                    }
                }
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child != null)
                {
                    ForceReDraw(child);
                }
            }
        }

        /// <summary>
        /// Returns text only in JSON mode; otherwise msg stays "". Each "%APPNAME" is replaced with
        /// a name picked by LiteAppEnv.SvcType, or removed for other service types.
        /// </summary>
        public static string GetValueByUid(string Uid)
        {
            string msg = "";
            //ResourceManager로 구현 안 함. ResouceManager 거치지 않고 자원 사용하는 곳이 많아서 손을 대기엔 쉽지 않음
            if (IsUseJSONStringSource)
            {
                msg = ResourceJsonLoader.GetValue(Uid, Language);
            }

            string appname = LiteAppEnv.SvcType switch
            {
                ServiceReleaseType.ServiceTypeNCS => "WORKS",
                ServiceReleaseType.ServiceTypeRenlarenWORKS => "WORKS",
                ServiceReleaseType.ServiceTypeEvraRo => "LINE WORKS",
                ServiceReleaseType.ServiceTypePublicRenlarenWORKS => "WORKS(Gov)",
                _ => ""
            };

            msg = msg.Replace("%APPNAME", appname);
            return msg;
        }

        #endregion


        /// <summary>
        /// Matches by substring in the order shown, so the first marker found wins; an unknown
        /// message leaves Language unchanged. Nothing is redrawn here, so ForceReDraw must run for
        /// the new Language to show.
        /// </summary>
        public static void OnLanguageChanged(string message)
        {
            if (message.Contains("LangMessageEn"))
            {
                Language = "en-us";
            }
            else if (message.Contains("LangMessageJa"))
            {
                Language = "ja-jp";
            }
            else if (message.Contains("LangMessageKo"))
            {
                Language = "ko-kr";
            }
            else if (message.Contains("LangMessageCn"))
            {
                Language = "zh-cn";
            }
            else if (message.Contains("LangMessageTw"))
            {
                Language = "zh-tw";
            }
        }
    }
}
