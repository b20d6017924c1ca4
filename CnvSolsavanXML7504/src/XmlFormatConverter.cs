/*
 * Turns rows of delimited text, given as string arrays, into typed records and writes them as XML
 * elements and attributes. It also checks finished XML files against every XSD schema found under
 * the working directory. Resident and NoResident look at the subject-type code in cell 2 to pick
 * one of four record classes. RekwN1 instead looks values up by a text label in the first cell of
 * each row. The writer helpers leave out optional attributes whose value is empty. XmlValidator
 * keeps one schema set, loaded when it is constructed, and shares its error state between Validate
 * and the validation callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;

namespace CnvSolsavanXML7504
{
    public static class XmlWriterExtension
    {
        /// <summary>
        /// Writes the attribute only when the value is neither null nor empty, so a blank optional
        /// field produces no attribute at all rather than an empty one.
        /// </summary>
        public static void WriteOptAttr(this XmlWriter xmlWriter, string localName, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                xmlWriter.WriteAttributeString(localName, value);
            }
        }
        /// <summary>
        /// Async form of WriteOptAttr that passes a null prefix and namespace, so the attribute has
        /// no namespace. When the attribute is skipped it returns an already completed task, so
        /// callers can await either case the same way.
        /// </summary>
        public static Task WriteOptAttrAsync(this XmlWriter xmlWriter, string localName, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return xmlWriter.WriteAttributeStringAsync(null, localName, null, value);
            }
            else
            {
                return Task.CompletedTask;
            }
        }
        /// <summary>
        /// Shorthand that starts an element with no prefix and no namespace, matching the attribute
        /// helpers.
        /// </summary>
        public static Task WriteStartElementAsync(this XmlWriter xmlWriter, string localName) =>
            xmlWriter.WriteStartElementAsync(null, localName, null);
        public static Task WriteAttributeStringAsync(this XmlWriter xmlWriter, string localName, string value) =>
            xmlWriter.WriteAttributeStringAsync(null, localName, null, value);

    }
    public class XmlValidator
    {
        /// <summary>
        /// Filled once by the constructor and reused by every Validate call on this instance.
        /// </summary>
        private XmlSchemaSet schemas = new XmlSchemaSet();

        public int SchemasCount
        {
            get
            {
                return schemas.Count;
            }
        }
        /// <summary>
        /// Any exception thrown while loading schemas is swallowed, so the validator can still be
        /// built. SchemasCount then shows how many schemas actually loaded.
        /// </summary>
        public XmlValidator()
        {
            try
            {
                LoadXmlSchemas();
            }
            catch
            { }
        }

        /// <summary>
        /// Reads the whole file through a validating reader and writes one line to the report file
        /// for each validation event. The report file is deleted when no errors were found, so it
        /// only remains after a failed check. Null or empty file names throw ArgumentNullException.
        /// </summary>
        public bool Validate(string xmlFileName, string protFileName)
        {
            if (string.IsNullOrEmpty(xmlFileName))
            {
                throw new ArgumentNullException(nameof(xmlFileName));
            }
            if (string.IsNullOrEmpty(protFileName))
            {
                throw new ArgumentNullException(nameof(protFileName));
            }
            // With no schemas loaded the XML file is never opened. The result then comes from the
            // stored count, which is zero unless an earlier call left errors behind.
            if (schemas.Count > 0)
            {
                // Reset because the counter is an instance field shared across calls.
                ErrCnt = 0;
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.Schemas.Add(schemas);
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ValidationCallBack);
                // The writer is also stored in the field so that ValidationCallBack, which has no
                // other way to reach it, can write to it. Overlapping Validate calls on one
                // instance would share this field and the counter.
                using (var sw = this.sw = new StreamWriter(protFileName, false, Encoding.GetEncoding(1251)))
                using (XmlReader rd = XmlReader.Create(xmlFileName, settings))
                {
                    // Validation happens as a side effect of reading, and events fire during Read.
                    // XML that is not well formed raises XmlException out of this method instead
                    // of being counted.
                    while (rd.Read()) { }
                    sw.Flush();
                }
                // A clean run leaves no report behind; if the file cannot be deleted, the error is
                // ignored and the result is still true.
                if (ErrCnt == 0)
                {
                    try
                    {
                        File.Delete(protFileName);
                    }
                    catch
                    { }
                }
            }
            return ErrCnt == 0;
        }

        private StreamWriter sw;
        private int ErrCnt;
        /// <summary>
        /// Called for each validation event. It writes the line number taken from the event's
        /// exception and the message, for example "12 - message", then counts one error.
        /// </summary>
        private void ValidationCallBack(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            sw.WriteLine($"{args.Exception.LineNumber} - {args.Message}");
            ErrCnt++;
        }

        /// <summary>
        /// Searches the current directory and all of its subdirectories for .xsd files. Only the
        /// first file seen for each target namespace is added, so enumeration order decides which
        /// file wins. Files with no target namespace are skipped. An invalid schema makes Add
        /// throw, and that exception leaves this method.
        /// </summary>
        public bool LoadXmlSchemas()
        {
            foreach (var fileName in Directory.EnumerateFiles(Environment.CurrentDirectory, "*.xsd", SearchOption.AllDirectories))
            {
                string ns = GetTargetNamespace(fileName);
                if (!string.IsNullOrEmpty(ns) && schemas.Contains(ns) == false)
                {
                    schemas.Add(ns, fileName);
                }
            }
            return schemas.Count > 0;
        }

        /// <summary>
        /// Reads just far enough to reach the root element and returns its targetNamespace
        /// attribute. It returns an empty string when the attribute is missing or the file cannot
        /// be read.
        /// </summary>
        private string GetTargetNamespace(string fileName)
        {
            string ret = string.Empty;
            try
            {
                using (XmlReader rd = XmlReader.Create(fileName))
                {
                    rd.MoveToContent();
                    ret = rd.GetAttribute("targetNamespace") ?? string.Empty;
                }
            }
            catch
            { }
            return ret;
        }
    }

    /// <summary>
    /// Holds header values taken from fixed positions in one row.
    /// </summary>
    public class Sod
    {
        public string Regn { get; set; }
        public string Codeoes { get; set; }
        public string Formokud { get; set; }
        public string Vermeta { get; set; }
        public string Vidoes { get; set; }
        public string Reptype { get; set; }
        public string Period { get; set; }
        public string Namepk { get; set; }
        public string Nomvermeta { get; set; }
        public string Datevermeta { get; set; }
        public string Nomverpk { get; set; }
        public string Dateverpk { get; set; }
        public string Unidoes { get; set; }
        public string Regul { get; set; }
        /// <summary>
        /// Fills properties in index order. If the array is too short, the exception is caught and
        /// every property from the first missing index onward stays null; a nine-cell array, for
        /// instance, sets Codeoes through Datevermeta only.
        /// </summary>
        public Sod(string[] s)
        {
            try
            {
                Codeoes = s[0];
                Formokud = s[1];
                Vermeta = s[2];
                Vidoes = s[3];
                Reptype = s[4];
                Period = s[5];
                Namepk = s[6];
                Nomvermeta = s[7];
                Datevermeta = s[8];
                Nomverpk = s[9];
                Dateverpk = s[10];
                Unidoes = s[12];
                Regul = s[13];
            }
            catch
            { }
        }
        /// <summary>
        /// Writes the ИнфПК element only when the format matches that name exactly; any other
        /// format writes nothing. ИмяПК is always written. Each date is converted first, and the
        /// optional check applies to the converted result.
        /// </summary>
        public void ToXml(XmlWriter xmlWriter, string format)
        {
            if (string.Compare(format, "ИнфПК") == 0)
            {
                xmlWriter.WriteStartElement("ИнфПК");
                xmlWriter.WriteAttributeString("ИмяПК", Namepk);
                xmlWriter.WriteOptAttr("НомерВерсииМета", Nomvermeta);
                xmlWriter.WriteOptAttr("ДатаВерсииМета", Common.CnvStrDateToDisDate(Datevermeta));
                xmlWriter.WriteOptAttr("НомерВерсииПК", Nomverpk);
                xmlWriter.WriteOptAttr("ДатаВерсииПК", Common.CnvStrDateToDisDate(Dateverpk));
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Record for a legal entity, filled from fixed positions in the same row layout used by
    /// Resident and NoResident.
    /// </summary>
    public class ULresident
    {
        public string NameUL;
        public string OPF_UL;
        public string OKPO;
        public string OGRN;
        public string Poyasnit { get; set; }
        public string UrOrgUpr;
        public string KodStatOtn;
        public string DateIzmStatOtn;
        public string DocStatOtn;
        public FioAdresFL FioAdresUL;
        public DateBirthFL DateBirthUL;

        /// <summary>
        /// Nothing here is guarded, so a row shorter than 56 cells throws IndexOutOfRangeException.
        /// </summary>
        public ULresident(string[] s)
        {
            NameUL = s[4];
            OPF_UL = s[5];
            OKPO = s[6];
            OGRN = s[43];
            // The explanation in cell 49 is kept only when OGRN is exactly thirteen zeros;
            // otherwise it is empty, and ToXml leaves the attribute out.
            Poyasnit = string.Compare(OGRN, "0000000000000", StringComparison.Ordinal) == 0 ? s[49] : string.Empty;
            // An empty status code becomes "0", so КодСтатусаОтношений always carries a value.
            KodStatOtn = s[28] != string.Empty ? s[28] : "0";
            DateIzmStatOtn = s[29];
            DocStatOtn = s[27];
            // The address is cells 13 and 14 joined with no separator between them.
            FioAdresUL = new FioAdresFL()
            {
                Surname = s[10],
                Name = s[11],
                Patronymic = s[12],
                Adress = s[13] + s[14],
                Phone = s[15],
                Fax = s[16]
            };
            DateBirthUL = new DateBirthFL()
            {
                DateBirth = s[50],
                CountryBirth = s[51],
                Subject = s[52],
                District = s[53],
                TypeNP = s[54],
                NasPunct = s[55]
            };
        }

        /// <summary>
        /// Adds attributes to the element the caller has already opened, then hands off to the
        /// nested records. The attributes have to be written before those nested calls, because
        /// XmlWriter does not accept attributes once child content has started.
        /// </summary>
        public void ToXml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteAttributeString("НаимЮЛ", NameUL);
            xmlWriter.WriteAttributeString("ОПФ_ЮЛ", OPF_UL);
            xmlWriter.WriteAttributeString("ОКПО_ЮЛ", OKPO);
            xmlWriter.WriteAttributeString("ОГРН", OGRN);
            xmlWriter.WriteOptAttr("ПояснитИнфОГРН_ЮЛ", Poyasnit);
            xmlWriter.WriteAttributeString("КодСтатусаОтношений", KodStatOtn);
            xmlWriter.WriteOptAttr("ДатаИзмененияСтатусаОтношений", Common.CnvStrDateToDisDate(DateIzmStatOtn));
            xmlWriter.WriteOptAttr("ДокСтатусаОтношений", DocStatOtn);
            FioAdresUL.ToXml(xmlWriter, "ФИОАдресЮЛ");
            DateBirthUL.ToXml(xmlWriter);
        }
    }

    /// <summary>
    /// Exactly one of the four record fields is set, chosen by the code "1" to "4" in cell 2. Any
    /// other code leaves all four null, so readers must check for null.
    /// </summary>
    public class NoResident
    {
        public string Country;
        public FLresident FLNOresident;
        public ULresident ULNOresident;
        public KOresident KONOresident;
        public IPresident IPNOresident;
        /// <summary>
        /// Country comes from cell 7 whatever the subject type is.
        /// </summary>
        public NoResident(string[] s)
        {
            Country = s[7];
            if (s[2].Equals("1"))
            {
                FLNOresident = new FLresident(s);
            }
            else
            if (s[2].Equals("2"))
            {
                ULNOresident = new ULresident(s);
            }
            else
            if (s[2].Equals("3"))
            {
                KONOresident = new KOresident(s);
            }
            else
            if (s[2].Equals("4"))
            {
                IPNOresident = new IPresident(s);
            }
        }
    }
    /// <summary>
    /// Same dispatch on cell 2 as NoResident, but it reads the taxpayer number from cell 46 instead
    /// of a country.
    /// </summary>
    public class Resident
    {
        public string INN;
        public FLresident FLresident;
        public ULresident ULresident;
        public KOresident KOresident;
        public IPresident IPresident;
        /// <summary>
        /// Every nested constructor gets the whole row and reads its own fixed positions from it.
        /// </summary>
        public Resident(string[] s)
        {
            INN = s[46];
            if (s[2].Equals("1"))
            {
                FLresident = new FLresident(s);
            }
            else
            if (s[2].Equals("2"))
            {
                ULresident = new ULresident(s);
            }
            else
            if (s[2].Equals("3"))
            {
                KOresident = new KOresident(s);
            }
            else
            if (s[2].Equals("4"))
            {
                IPresident = new IPresident(s);
            }
        }
    }
    /// <summary>
    /// Holds key/value pairs where each row's first cell is a label and its second cell is the
    /// value.
    /// </summary>
    public class RekwN1
    {
        public string RegN { get; set; }

        public string DtReg { get; set; }

        public string NazvKo { get; set; }

        public string BikKo { get; set; }

        public string PredpUstKap { get; set; }

        public string OplUstKap { get; set; }

        public string SumSredstvAkc { get; set; }

        public string UrAdrKo { get; set; }

        public string FactAdrKo { get; set; }

        public string DolgRukKO { get; set; }

        public string FamRukKo { get; set; }

        public string ImRukKo { get; set; }

        public string OtchRukKo { get; set; }

        public string FioIsp { get; set; }

        public string Izm { get; set; }

        public string VSost { get; set; }

        public string Uch { get; set; }

        public string StatusKo { get; set; }

        public string VidKo { get; set; }

        public string DtPrinSpis { get; set; }

        public string DtSoglSpis { get; set; }

        public string DtOplUstKap { get; set; }

        public string NomSpis { get; set; }

        public string TelIsp { get; set; }

        /// <summary>
        /// Each property takes the value of the first row whose label matches, ignoring case, or an
        /// empty string when no row matches. For example, the row {"бик ко", "123"} sets BikKo to
        /// "123". The sequence is walked once per property, so a lazily produced sequence is run
        /// again each time. A matching row with fewer than two cells throws, and so does an empty
        /// row.
        /// </summary>
        public RekwN1(IEnumerable<string[]> strings)
        {
            RegN = strings.Where(s => string.Compare(s[0], "РЕГ.№", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            DtReg = strings.Where(s => string.Compare(s[0], "ДАТА РЕГИСТРАЦИИ", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            NazvKo = strings.Where(s => string.Compare(s[0], "НАЗВАНИЕ КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            BikKo = strings.Where(s => string.Compare(s[0], "БИК КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            PredpUstKap = strings.Where(s => string.Compare(s[0], "ПРЕДПОЛАГАЕМЫЙ УСТАВНЫЙ КАПИТАЛ", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            OplUstKap = strings.Where(s => string.Compare(s[0], "ОПЛАЧЕННЫЙ УСТАВНЫЙ КАПИТАЛ", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            SumSredstvAkc = strings.Where(s => string.Compare(s[0], "СУММА СРЕДСТВ АКЦИЙ С ПРАВОМ ГОЛОСА", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            UrAdrKo = strings.Where(s => string.Compare(s[0], "ЮРИДИЧЕСКИЙ АДРЕС КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            FactAdrKo = strings.Where(s => string.Compare(s[0], "ФАКТИЧЕСКИЙ АДРЕС КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            DolgRukKO = strings.Where(s => string.Compare(s[0], "ДОЛЖНОСТЬ РУКОВОДИТЕЛЯ КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            FamRukKo = strings.Where(s => string.Compare(s[0], "ФАМИЛИЯ РУКОВОДИТЕЛЯ КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            ImRukKo = strings.Where(s => string.Compare(s[0], "ИМЯ РУКОВОДИТЕЛЯ КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            OtchRukKo = strings.Where(s => string.Compare(s[0], "ОТЧЕСТВО РУКОВОДИТЕЛЯ КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            FioIsp = strings.Where(s => string.Compare(s[0], "ФАМИЛИЯ ИМЯ ОТЧЕСТВО ИСПОЛНИТЕЛЯ", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            Izm = strings.Where(s => string.Compare(s[0], "ИЗМЕНЕНИЕ", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            VSost = strings.Where(s => string.Compare(s[0], "В СОСТАВЕ", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            Uch = strings.Where(s => string.Compare(s[0], "УЧАСТНИКОВ", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            StatusKo = strings.Where(s => string.Compare(s[0], "СТАТУС КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            VidKo = strings.Where(s => string.Compare(s[0], "ВИД КО", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            DtPrinSpis = strings.Where(s => string.Compare(s[0], "ДАТА ПРИНЯТИЯ СПИСКА", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            DtSoglSpis = strings.Where(s => string.Compare(s[0], "ДАТА СОГЛАСОВАНИЯ СПИСКА", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            DtOplUstKap = strings.Where(s => string.Compare(s[0], "ДАТА ОПЛАТЫ УСТАВНОГО КАПИТАЛА", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            NomSpis = strings.Where(s => string.Compare(s[0], "НОМЕР СПИСКА", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
            TelIsp = strings.Where(s => string.Compare(s[0], "ТЕЛЕФОН ИСПОЛНИТЕЛЯ", StringComparison.OrdinalIgnoreCase) == 0).Select(s => s[1]).FirstOrDefault() ?? string.Empty;
        }
    }

    /// <summary>
    /// Account details for one participant, read from fixed positions in the shared row layout.
    /// </summary>
    public class SchetUch
    {
        public int FounderId { get; set; }

        public string RaschSchet { get; set; }

        public string BIK_KOs { get; set; }

        public string RefNomKOs { get; set; }

        public string OGRN_KOs { get; set; }

        public string KorSchetKO { get; set; }

        /// <summary>
        /// FounderId is set only when cell 0 parses as an int; otherwise it stays 0.
        /// </summary>
        public SchetUch(string[] s)
        {
            try
            {
                if (int.TryParse(s[0], out var FounderId))
                {
                    this.FounderId = FounderId;
                }
                // Cells are read in the order 37, 40, 42, 41, 39, and a short row stops at the
                // first missing index. With 41 cells, RaschSchet and BIK_KOs are set, and the
                // other three stay null because the exception is caught.
                RaschSchet = s[37];
                BIK_KOs = s[40];
                RefNomKOs = s[42];
                OGRN_KOs = s[41];
                KorSchetKO = s[39];
            }
            catch
            { }
        }
        /// <summary>
        /// For the format "СчетУчастникаНР" only non-empty attributes are written. Any other format
        /// string becomes the element name, and all five attributes are always written, even when
        /// empty.
        /// </summary>
        public void ToXml(XmlWriter xmlWriter, string format)
        {
            if (string.Compare(format, "СчетУчастникаНР") == 0)
            {
                xmlWriter.WriteStartElement(format);
                xmlWriter.WriteOptAttr("РасчСчет", RaschSchet);
                xmlWriter.WriteOptAttr("БИК_КОСчета", BIK_KOs);
                xmlWriter.WriteOptAttr("РегНомКОСчета", RefNomKOs);
                xmlWriter.WriteOptAttr("ОГРН_КОСчета", OGRN_KOs);
                xmlWriter.WriteOptAttr("КорСчетКО", KorSchetKO);
                xmlWriter.WriteEndElement();
                return;
            }
            xmlWriter.WriteStartElement(format);
            xmlWriter.WriteAttributeString("РасчСчет", RaschSchet);
            xmlWriter.WriteAttributeString("БИК_КОСчета", BIK_KOs);
            xmlWriter.WriteAttributeString("РегНомКОСчета", RefNomKOs);
            xmlWriter.WriteAttributeString("ОГРН_КОСчета", OGRN_KOs);
            xmlWriter.WriteAttributeString("КорСчетКО", KorSchetKO);
            xmlWriter.WriteEndElement();
        }
    }

}
