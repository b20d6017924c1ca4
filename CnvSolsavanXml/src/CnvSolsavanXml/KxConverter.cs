/*
 * Converts a batch of report texts in either direction: an input starting with BEGIN_REPORT is
 * treated as SOLSAVAN text and converted to XML, and any other input is parsed as XML and
 * converted to SOLSAVAN. For each input, Conv reads the report code and namespace. GetConverter
 * then maps that code through the Aliases and Roots tables to a KcCnv class, which Create finds by
 * reflection. The converter's output texts, output file names and error protocol are collected.
 * The PrgPubl static fields carry the current report's code, type and date to the converters, so
 * they are reset before every input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Вход библиотеки: отчет SOLSAVAN переводится в XML классом KcCnv&lt;код отчета&gt;, XML - в SOLSAVAN классом по корню XML
    /// </summary>
    public static class KxConverter
    {
        // корень XML = код отчета (только отчеты, класс которых переводит XML в SOLSAVAN)
        const string Roots = "Ф0409301=K4,Ф0409110=K7,ФUP1=KAJ,ФUP2=KCJ,Ф0409135=KAS,Ф0409610=KBE,Ф0409706=KCP,Ф0409713=KCT," +
            "Ф0409121=KDS,Ф0409801=KEF,Ф0409159=KER,ФMSG1=KGU,ФAFL=KHC,Ф0409170=KJL," +
            "Ф0409127=KJR,Ф0415002=KLP,Ф0409024=KME,Ф0409402=KOA,Ф800I=KOH,Ф0415003=KOP,Ф0409303=KPO,Ф0409602=KQX," +
            "Ф0409501=KRJ,Ф0409410=KRX,Ф0409406=KTL,Ф0409714=KTP,Ф0409702=KTR,Ф0403232=KTT,Ф0403202=KUM," +
            "Ф0409125=KVD,Ф0409025=KVP,Ф0409722=KXR,Ф0409202=GIH,Ф7504=KN,Ф0409401=KDD,ФBICSW=KGL,Ф0409257=KHM,Ф0409258=KXM";
        // код отчета = класс, который его обслуживает
        const string Aliases = "KOK=KVD,KXN=KJR,KUO=KVM,KXO=KWM";

        /// <summary>
        /// Processes the first n inputs and stops after the first one that throws. Outputs collects
        /// converted texts in input order, and retXml holds Code 0 or 1 with the message, plus the
        /// output file names if any.
        /// </summary>
        public static void Conv(string dir, string[] inputs, int n, out string[] outputs, out int nOut, out string retXml, string efs)
        {
            List<string> outl = new List<string>(), ofns = new List<string>();
            StringBuilder prot = new StringBuilder();
            int code = 0;
            string msg = "Обработано файлов: " + n + " Результат ОК";
            PrgPubl.OutFileName = null;
            // The condition on code ends the batch at the first error, but outputs already
            // gathered are still returned.
            for (int i = 0; i < n && code == 0; i++)
            {
                string inp = inputs[i], rcode = "", ns = "";
                try
                {
                    PrgPubl.CurrentRepType = PrgPubl.CurrentXmlCode = "";
                    PrgPubl.CurrentRepDate = DateTime.MinValue;
                    bool solsavan = inp.StartsWith("BEGIN_REPORT");
                    if (solsavan)
                    {
                        // Only the first line is split on spaces: field 1 is the report code and
                        // field 2 the report date in dd.MM.yyyy. On a bad or missing date,
                        // CurrentRepDate stays DateTime.MinValue.
                        string[] h = inp.Split(new[] { '\r', '\n' }, 2)[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        rcode = h.Length > 1 ? h[1] : "";
                        if (h.Length > 2) DateTime.TryParseExact(h[2], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out PrgPubl.CurrentRepDate);
                        // пространство имен (версия формата) - поле 3 строки формы SOD_
                        ns = Regex.Match(inp, "BEGIN_FORM SOD_\\S* FULL\\r?\\n\"[^\"]*\",\"[^\"]*\",\"([^\"]*)\"").Groups[1].Value;
                    }
                    else
                    {
                        using (XmlReader xr = XmlReader.Create(new StringReader(inp)))
                        {
                            // MoveToContent skips the declaration and comments, so the root
                            // element's name, namespace and attributes are the ones read.
                            xr.MoveToContent();
                            ns = xr.NamespaceURI;
                            PrgPubl.CurrentXmlCode = xr.LocalName;
                            PrgPubl.CurrentRepType = xr.GetAttribute("ВидОтчета") ?? "";
                            // Roots maps the root name to a code, and a root that isn't listed is
                            // used as the code itself.
                            rcode = Find(Roots, xr.LocalName) ?? xr.LocalName;
                            // ФUP1: отчет о совершенных сделках (KBJ) или о предполагаемых (KAJ)
                            if (rcode == "KAJ" && PrgPubl.CurrentRepType.Contains("совершенных")) rcode = "KBJ";
                            // Example: a KVD root with irregular periodicity becomes KOK, which
                            // Aliases sends back to the KVD class, while CurrentSolsavanCode keeps
                            // KOK.
                            if (rcode == "KVD" && xr.GetAttribute("Периодичность") == "нерегулярная") rcode = "KOK";
                        }
                    }
                    KcConverter conv = GetConverter(rcode, ns);
                    if (conv == null) throw new Exception("Преобразователь для отчета " + rcode + " не найден");
                    PrgPubl.CurrentSolsavanCode = rcode;
                    // Trailing slashes of either kind are trimmed, so DataPath ends with exactly
                    // one platform separator.
                    conv.DataPath = dir.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                    string[] o;
                    if (solsavan) conv.ConvertToXmlLine(new[] { inp }, out o); else conv.ConvertFromXmlLine(new[] { inp }, out o);
                    foreach (string s in o ?? new string[0])
                    {
                        if (s != null) outl.Add(s.StartsWith("file://") ? ReadTemp(s.Substring(7)) : s);
                    }
                    ofns.AddRange(conv.OutFileNames);
                    prot.Append(conv.ErrorProt);
                }
                catch (Exception e)
                {
                    // The failure message replaces the success text and names the code reached so
                    // far, which is empty if the header could not be read.
                    code = 1;
                    msg = "Ошибка преобразования отчета " + rcode + ": " + e.Message;
                }
            }
            // протокол ошибок - последним выходным файлом, если преобразование дало файлы
            if (efs == "E" && outl.Count > 0) outl.Add(prot.ToString());
            outputs = outl.ToArray();
            nOut = outputs.Length;
            XElement ret = new XElement("Result", new XElement("Code", code), new XElement("Message", msg));
            if (ofns.Count > 0)
            {
                XElement x = new XElement("OutFileNames");
                // Names are stored as attributes ofn_0, ofn_1 and so on, in collection order.
                for (int j = 0; j < ofns.Count; j++) x.SetAttributeValue("ofn_" + j, ofns[j]);
                ret.Add(x);
            }
            retXml = ret.ToString();
        }

        /// <summary>
        /// Scans comma-separated key=value pairs and returns the value of the first pair whose key
        /// matches exactly, or null if none does.
        /// </summary>
        static string Find(string table, string key)
        {
            foreach (string p in table.Split(','))
            {
                if (p.StartsWith(key + "=")) return p.Substring(key.Length + 1);
            }
            return null;
        }

        // класс по коду: общий класс нескольких кодов; 0409602 - по версии пространства имен; иначе старшая версия класса
        static KcConverter GetConverter(string rcode, string ns)
        {
            // A code listed in Aliases is replaced by the code of the class that serves it, and
            // other codes are used unchanged.
            string c = Find(Aliases, rcode) ?? rcode;
            if (c == "KQX")
            {
                // The single digit after rep0409602:v picks the class: 1 gives KcCnvKQX and 3
                // gives KcCnvKQX2. Any other or missing version falls through to the general
                // search.
                string v = Regex.Match(ns ?? "", "rep0409602:v(\\d)\\.").Groups[1].Value;
                if (v == "1") return Create("KQX");
                if (v == "3") return Create("KQX2");
            }
            // Tries suffixes 9 down to 1, then no suffix, so the highest numbered class wins: if
            // KcCnvKVD and KcCnvKVD2 both exist, KVD2 is chosen. Returns null if no class exists.
            for (int v = 9; v >= 0; v--)
            {
                KcConverter k = Create(c + (v == 0 ? "" : v.ToString()));
                if (k != null) return k;
            }
            return null;
        }

        static KcConverter Create(string name)
        {
            // The type must be in this assembly under the CnvSolsavanXml.KcCnv prefix and derive
            // from KcConverter. Otherwise null is returned, letting the caller try the next name.
            Type t = typeof(KxConverter).Assembly.GetType("CnvSolsavanXml.KcCnv" + name);
            return t != null && typeof(KcConverter).IsAssignableFrom(t) ? (KcConverter)Activator.CreateInstance(t) : null;
        }

        // выходной файл преобразователя (CP866) читается как 1251, как и входные файлы
        static string ReadTemp(string path)
        {
            // The temporary file is deleted right after it is read, so each returned path is
            // consumed once.
            string s = File.ReadAllText(path, Encoding.GetEncoding(1251));
            File.Delete(path);
            return s;
        }
    }
}
