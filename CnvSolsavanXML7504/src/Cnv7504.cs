/*
 * Converts a solsavan report file into the 7504 XML document and can then check the result against
 * a schema. Convert opens the file through DaltaLix and builds its row index. Init then reads the
 * header sections into helper objects and builds per-founder indexes over the UCH_* rows. WriteXML
 * walks those indexes to write each founder with its accounts, shares and the UCH_NOMD, UCH_LIZK
 * and UCH_PRED rows keyed to it. Every method shares the open DaltaLix and the fields Init fills,
 * so Init must run after BuidIndex and before WriteXML. Any failure while reading a section is
 * rethrown as CnvSolsavanXml7504Exception naming that section.
 */
using Solsavan.Text;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace CnvSolsavanXML7504
{
    public class Cnv7504
    {
        #region Поля

        /// <summary>
        /// The open report file shared by every method. It is set in Convert and disposed at the
        /// end of that method's using block, so Init and WriteXML can only work inside that block.
        /// </summary>
        private DaltaLix daltaLix;
        /// <summary>
        /// Number of У-kind UCH_F2 rows with more than one vote. BuildFounderIndex counts it and
        /// Init copies it into FounderList.
        /// </summary>
        private int CountUchD1;
        /// <summary>
        /// Number of all У-kind UCH_F2 rows, counted regardless of the period rule that filters the
        /// founder index.
        /// </summary>
        private int CountUch;
        /// <summary>
        /// The BEGIN_REPORT row split on single spaces. Element 1 must be KN, and elements 3 and 4
        /// give the date and time used for ДатаВремяФормирования.
        /// </summary>
        private string[] ReportStr;
        private Sod Sod;
        private FounderList FounderList;
        private Sost Sost;
        private OedN OedN;
        private RekwN1V RekwN1V;
        private PeriodN PeriodN;
        private RekwN1 RekwN1;
        private Rekw Rekw;


        /// <summary>
        /// Names under which each Build*Index method registers its index in DaltaLix and the
        /// matching Write* method fetches it back, so both sides must use the same constant.
        /// </summary>
        private const string FoundersIndexName = "IX_Founders";
        private const string SharesIndexName = "IX_Shares";
        private const string SchetIndexName = "IX_Schet";
        private const string LizkIndexName = "IX_Lizk";
        private const string NomdIndexName = "IX_Nomd";
        private const string PredIndexName = "IX_Pred";

        /// <summary>
        /// Row kind taken from field 48 of a UCH_F2 row: У marks a founder row, Ц an additional
        /// share row summed into a founder, and П an extra account row. Any other value stays None,
        /// and the row is neither indexed nor counted.
        /// </summary>
        private enum FounderF48 : byte
        {
            None = 0,
            U = 1,
            C = 2,
            P = 3,
        }
        #endregion


        #region Свойства

        /// <summary>Полное имя файла solsavan</summary>
        public string SolsavanFileName { get; set; }

        /// <summary>Полное имя файла xml</summary>
        public string XmlFileName { get; set; }

        /// <summary>Признак выполнения проверки</summary>
        public bool Validate { get; set; }

        /// <summary>Полное имя файла протокола проверки</summary>
        public string ProtFileName { get; set; }

        #endregion

        /// <summary>Конструктор</summary>
        public Cnv7504() { }

        /// <summary>Конструктор</summary>
        /// <param name="solsavanFileName">Полное имя файла solsavan</param>
        /// <param name="xmlFileName">Полное имя файла xml</param>
        /// <param name="validate">Признак выполнения проверки</param>
        /// <param name="protFileName">Полное имя файла протокола проверки</param>
        public Cnv7504(string solsavanFileName, string xmlFileName, bool validate, string protFileName) : this()
        {
            this.SolsavanFileName = solsavanFileName;
            this.XmlFileName = xmlFileName;
            this.Validate = validate;
            this.ProtFileName = protFileName;
        }

        #region Публичные методы

        /// <summary>Преобразование solsavan в xml</summary>
        public void Convert()
        {
            // One stopwatch is restarted for each stage, so the console shows the time for
            // indexing, section reading and XML writing separately.
            System.Diagnostics.Stopwatch sw = Stopwatch.StartNew();
            // The DaltaLix is held in the field and also disposed by this using. Open, BuidIndex,
            // Init and WriteXML must run in this order because each relies on the state left by
            // the step before.
            using (DaltaLix ktr = this.daltaLix = new DaltaLix())
            {
                daltaLix.Open(this.SolsavanFileName);
                Console.Write(string.Format("{0:G} Индексирование файла {1} ", DateTime.Now, Path.GetFileName(SolsavanFileName)));
                daltaLix.BuidIndex();
                sw.Stop();
                Console.Write(string.Format("({0:c})", sw.Elapsed));
                Console.WriteLine();
                Console.Write(string.Format("{0:G} Индексирование разделов ", DateTime.Now));
                sw.Restart();
                this.Init();
                sw.Stop();
                Console.Write(string.Format("({0:c})", sw.Elapsed));
                Console.WriteLine();
                Console.Write(string.Format("{0:G} Формирование файла {1} ", DateTime.Now, Path.GetFileName(XmlFileName)));
                sw.Restart();
                this.WriteXML();
                sw.Stop();
                Console.Write(string.Format("({0:c})", sw.Elapsed));
                Console.WriteLine();
            }

            // Validation runs after the using block on the finished XML file, so the report file
            // is already closed by then.
            if (this.Validate)
            {
                XmlValidator xv = new XmlValidator();
                // If no schemas are loaded, validation is skipped with a message instead of
                // failing.
                if (xv.SchemasCount > 0)
                {
                    Console.Write(string.Format("{0:G} Проверка по схеме ", DateTime.Now));
                    sw.Restart();
                    // A false result only prints where the error protocol was saved; Convert still
                    // completes normally.
                    bool validated = xv.Validate(this.XmlFileName, this.ProtFileName);
                    sw.Stop();
                    Console.Write(string.Format("({0:c})", sw.Elapsed));
                    Console.WriteLine();
                    if (!validated)
                    {
                        Console.WriteLine(string.Format("Проверка по схеме завершена с ошибками. Ошибки сохранены в файле {0}.", this.ProtFileName));
                    }
                }
                else
                {
                    Console.WriteLine("Схема не найдена. Проверка по схеме не проводилась.");
                }
            }

            // This closing message is printed even when validation failed or was skipped.
            Console.Write(string.Format("{0:G} Файл сформирован {1}", DateTime.Now, XmlFileName));
            Console.WriteLine();
        }
        #endregion
        #region Закрытые методы

        /// <summary>Инициализация рабочих объектов</summary>
        private void Init()
        {
            #region Раздел REPORT

            try
            {
                // Only the first BEGIN_REPORT row is used. A missing row is turned into a REPORT
                // section error by the catch below.
                string findStrByName = this.daltaLix.FindStrByName("BEGIN_REPORT", RepBlockType.RepStart).FirstOrDefault();
                if (findStrByName == null)
                {
                    throw new Exception("Раздел BEGIN_REPORT не найден.");
                }

                // The row is split on single spaces, so repeated spaces produce empty elements and
                // shift the positions read later.
                this.ReportStr = findStrByName.Split(' ');
            }
            catch (Exception ex)
            {
                // Every section block in Init follows this pattern: any exception is rethrown as
                // CnvSolsavanXml7504Exception with the section name and the original message, but
                // not the original exception object.
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела REPORT:{0}{1}", Environment.NewLine, ex.Message));
            }

            // The form code is compared ignoring case, so "kn" is accepted as well.
            if (string.Compare(ReportStr[1], "KN", StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Неверная форма отчета - {1}", Environment.NewLine, ReportStr[1]));
            }
            #endregion
            #region Раздел REKW

            try
            {
                IEnumerable<int> lineNubmer = daltaLix.FindByName(" REKW ", RepBlockType.FormRow);
                if (!lineNubmer.Any())
                {
                    throw new Exception("Раздел REKW не заполнен.");
                }
                // REKW may span several rows, and all of them are passed to Rekw; an empty search
                // is rejected just above.
                this.Rekw = new Rekw(lineNubmer.Select(i => daltaLix[i]));
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела REKW:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion
            #region Раздел REKWN1

            try
            {
                IEnumerable<int> rekwn1 = this.daltaLix.FindByName(" REKWN1 ", RepBlockType.FormRow);
                // There is no emptiness check here, so an empty row set is passed to RekwN1 as it
                // is.
                this.RekwN1 = new RekwN1(rekwn1.Select(i => daltaLix[i]));
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела REKWN1:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion
            #region Раздел OED_N

            try
            {
                IEnumerable<string[]> rekwn = this.daltaLix.FindByName("OED_N", RepBlockType.FormRow).Select(i => daltaLix[i]);
                this.OedN = new OedN(rekwn);
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела OED_N:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion
            #region Раздел REKWN1_V

            try
            {
                IEnumerable<int> findByName = this.daltaLix.FindByName("REKWN1_V", RepBlockType.FormRow);
                // FirstOrDefault yields 0 when no REKWN1_V row exists, so row 0 is read in that
                // case instead of an error being raised here.
                this.RekwN1V = new RekwN1V(this.daltaLix[findByName.FirstOrDefault()]);
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела REKWN1_V:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion
            #region Раздел PERIOD_N

            try
            {
                IEnumerable<int> periond = this.daltaLix.FindByName("PERIOD_N", RepBlockType.FormRow);
                if (!periond.Any())
                {
                    throw new Exception("Раздел PERIOD_N не заполнен.");
                }
                // Only the first PERIOD_N row is used. PeriodN must be set before
                // BuildFounderIndex runs, because that method reads Periodn1.
                int findByName = periond.First();
                this.PeriodN = new PeriodN(this.daltaLix[findByName]);
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела PERIOD_N:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion
            #region Раздел SOD_N

            try
            {
                IEnumerable<int> findByName = this.daltaLix.FindByName("SOD_N", RepBlockType.FormRow);
                if (!findByName.Any())
                {
                    throw new Exception("Раздел SOD_N");
                }
                // Only the first SOD_N row is used.
                int find = findByName.First();
                this.Sod = new Sod(daltaLix[find]);
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела SOD_N:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion
            #region Построение индекса раздела UCH_NOMD

            try
            {
                // The NOMD, PRED and LIZK indexes do not depend on each other. They only need to
                // exist before WriteXML, which looks them up by founder code.
                BuildNomdIndex();
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела NOMD:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion
            #region Построение индекса раздела UCH_PRED

            try
            {
                BuildPredIndex();
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела PRED:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion

            #region Построение индекса раздела UCH_LIZK

            try
            {
                BuildLizkIndex();
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела LIZK:{0}{1}", Environment.NewLine, ex.Message));
            }
            #endregion

            #region Построение индекса раздела UCH_F

            try
            {
                // This must run after PERIOD_N is read, because it filters founders by
                // PeriodN.Periodn1. It must also run before FounderList is built, because it sets
                // CountUch and CountUchD1.
                this.BuildFounderIndex();
            }
            catch (Exception ex)
            {
                throw new CnvSolsavanXml7504Exception(string.Format("{0}Ошибка чтения раздела UCH_F2:{0}{1}", Environment.NewLine, ex.Message));
            }

            #endregion

            #region FounderList

            // Naprav joins RekwN1V.s7 and s5 as text with no separator; for example, s7 = 1 and s5
            // = "3" give "13".
            this.FounderList = new FounderList
            {
                Naprav = (this.RekwN1V.s7.ToString() + this.RekwN1V.s5),
                SostavSpis = this.PeriodN.SostavSpis,
                CountUch = this.CountUch,
                CountUchD1 = this.CountUchD1,
                BnkRukFam = this.Rekw.BnkRukFam,
                BnkRukIm = this.Rekw.BnkRukIm,
                BnkRukOt = this.Rekw.BnkRukOt,
                DtPrinSpis = this.RekwN1.DtPrinSpis

            };
            #endregion

            #region Sost 
            // Sost gathers bank details from REKW, OED_N and REKWN1. WriteXML writes it as the
            // first content inside the root element.
            this.Sost = new Sost
            {
                BnkRegn = this.Rekw.BnkRegn,
                KodTU = this.OedN.KodTU,
                BikKo = this.OedN.BikKo,
                Okato = this.OedN.Okato,
                Okpo = this.OedN.Okpo,
                BnkMNSNUM = this.Rekw.BnkMNSNUM,
                BnkSname = Rekw.BnkSname,
                BnkAdrj = Rekw.BnkAdrj,
                DtPrinSpis = this.RekwN1.DtPrinSpis,
                BnkRukDlg = this.Rekw.BnkRukDlg,
                BnkRukFio = Rekw.BnkRukFio,
                RepOiDolg = Rekw.RepOiDolg,
                RepOiFio = this.Rekw.RepOiFio,
                RepOiPhone = this.Rekw.RepOiPhone
            };
            #endregion
        }

        #region Формирование xml

        /// <summary>Создание xml файла</summary>
        private void WriteXML()
        {
            // Output uses code page 1251 with character checking turned off, so the writer does
            // not throw on characters outside the XML character ranges.
            XmlWriterSettings xmlWriterSetting = new XmlWriterSettings()
            {
                Indent = true,
                CheckCharacters = false,
                CloseOutput = true,
                Encoding = Encoding.GetEncoding(1251)
            };
            using (XmlWriter xmlWriter = XmlWriter.Create(this.XmlFileName, xmlWriterSetting))
            {
                // Root element. All of its attributes must be written before Sost.ToXml starts
                // child content.
                xmlWriter.WriteStartElement("Ф7504", "urn:cbr-ru:rep7504:v1.4.4.5");
                xmlWriter.WriteAttributeString("УникИдОЭС", Guid.NewGuid().ToString());
                xmlWriter.WriteAttributeString("ВидОЭС", "Отчетность КО");
                xmlWriter.WriteAttributeString("КодФормы", this.OedN.Okud);
                xmlWriter.WriteAttributeString("ВидОтчета", PeriodN.VidOtch);
                xmlWriter.WriteAttributeString("Периодичность", "нерегулярная");
                // ReportStr[3] in dd.mm.yyyy form becomes yyyy-mm-dd, and ReportStr[4] in hh:mm
                // form gets ":00" added, giving yyyy-mm-ddThh:mm:00. A date that is not 10
                // characters long leaves only "T" followed by the time.
                xmlWriter.WriteAttributeString("ДатаВремяФормирования", Common.CnvStrDateToDisDate(this.ReportStr[3]) + "T" + this.ReportStr[4] + ":00");
                xmlWriter.WriteAttributeString("ОтчДата", Common.CnvStrDateToDisDate(this.RekwN1.DtPrinSpis));
                this.Sost.ToXml(xmlWriter);

                // Данные7504 holds the founder summary and every founder. It is closed before
                // Пояснение, ПротоколКонтроля and ИнфПК, which sit beside it under the root.
                xmlWriter.WriteStartElement("Данные7504");

                xmlWriter.WriteAttributeString("УстКапитал", this.RekwN1V.s3);
                xmlWriter.WriteAttributeString("ОПФКО", this.RekwN1V.s7.ToString());

                this.FounderList.ToXml(xmlWriter);

                WriteFounder(xmlWriter);

                xmlWriter.WriteEndElement();

                WritePoyasn(xmlWriter);
                WriteProtokol(xmlWriter);
                Sod.ToXml(xmlWriter, "ИнфПК");

                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
            }
        }

        /// <summary>Запись протокола</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        private void WriteProtokol(XmlWriter xmlWriter)
        {
            // KN_PROT rows are scanned twice. The first pass only checks whether any row contains
            // a colon, so ПротоколКонтроля is written only when it will hold at least one entry.
            IEnumerable<int> lineNumbers = this.daltaLix.FindByName("KN_PROT", RepBlockType.FormRow);
            if (!lineNumbers.Any())
            {
                return;
            }
            int i = 0;
            foreach (var lineNumber in lineNumbers)
            {
                string strLine = this.daltaLix.Read(lineNumber);
                if (strLine.Contains(":"))
                {
                    i = 1;
                    break;
                }
            }

            if (i > 0)
            {
                xmlWriter.WriteStartElement("ПротоколКонтроля");
                foreach (var lineNumber in lineNumbers)
                {
                    // In this pass only the first field of each row is tested and passed to
                    // KnProt; rows without a colon are skipped.
                    string strLine = this.daltaLix[lineNumber][0];
                    if (strLine.Contains(":"))
                    {
                        KnProt knProt = new KnProt(strLine);
                        knProt.ToXml(xmlWriter);
                    }
                }
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>Запись пояснения</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        private void WritePoyasn(XmlWriter xmlWriter)
        {
            IEnumerable<int> strLines = this.daltaLix.FindByName("FTX", RepBlockType.FormRow);
            if (!strLines.Any())
            {
                return;
            }
            // The first fields of all FTX rows are appended with no separator into one text node.
            // With no FTX rows, no Пояснение element is written.
            string Text = string.Empty;
            xmlWriter.WriteStartElement("Пояснение");
            foreach (int strLine in strLines)
            {
                Text = Text + this.daltaLix[strLine][0];
            }
            xmlWriter.WriteString(Text);
            xmlWriter.WriteEndElement();
        }

        /// <summary>Запись участников</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        private void WriteFounder(XmlWriter xmlWriter)
        {
            // Keys of the founder index are row numbers of founder rows, because BuildFounderIndex
            // stores row number to code. Each key is therefore read directly as a row.
            foreach (var idx in this.daltaLix.GetIndex(FoundersIndexName).Keys)
            {
                Founder founder = new Founder(this.daltaLix[idx]);
                // Votes are the founder row's own plus those of all its Ц share rows; for example,
                // 100 + 10 + 5 = 115, written as "115.00000".
                Decimal kolGol = founder.KolGol + SumSharesKolGol(founder.CodUch);
                // The element gets its attributes first, then the resident or non-resident part,
                // shares, UCH_NOMD, controller and UCH_PRED content in that order, all keyed by
                // founder.CodUch.
                xmlWriter.WriteStartElement("УчастникУчредитель");
                xmlWriter.WriteAttributeString("КодУчУчр", founder.CodUch.ToString());
                xmlWriter.WriteAttributeString("ПризнакУчУчр", founder.PriznUch);
                xmlWriter.WriteAttributeString("ПризнакРН", founder.PriznRn.ToString());
                xmlWriter.WriteAttributeString("ТипУчУчр", founder.TipUch.ToString());
                // Invariant culture keeps a decimal point whatever the system locale is. The
                // contribution is written with twelve decimals and the votes with five.
                xmlWriter.WriteAttributeString("ВзносУчУчр", founder.VznosUch.ToString("#0.000000000000", CultureInfo.InvariantCulture));
                xmlWriter.WriteAttributeString("ДоляУчастия", founder.DolyaUch);
                xmlWriter.WriteAttributeString("КолГолосов", kolGol.ToString("#0.00000", CultureInfo.InvariantCulture));
                //ДатаСогласования		Дата согласования	875	
                xmlWriter.WriteOptAttr("ДатаСогласования", Common.CnvStrDateToDisDate(founder.DateSogl));
                //ДатаВключения		Дата включения	876	
                xmlWriter.WriteOptAttr("ДатаВключения", Common.CnvStrDateToDisDate(founder.DateIn));
                //ПоследняяДоляПриобретения		Последняя доля приобретения	831	
                xmlWriter.WriteOptAttr("ПоследняяДоляПриобретения", founder.LastDolya);
                //Residents
                WriteResidents(xmlWriter, founder);
                //Shares
                WriteShares(xmlWriter, founder);
                //Nomd
                WriteNomd(xmlWriter, founder.CodUch);
                //Controller
                WriteController(xmlWriter, founder.CodUch);
                //PredpUch
                WritePredpUch(xmlWriter, founder.CodUch);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>Расчет кол-ва голосов от доп акций</summary>
        /// <param name="founderId">КодУчУчр</param>
        private decimal SumSharesKolGol(int founderId)
        {
            decimal result = 0;
            // Each row listed under the founder code in the share index is parsed again as a
            // Founder to read its KolGol.
            foreach (int idx in this.daltaLix.GetIndex(SharesIndexName)[founderId])
            {
                Founder shareFounder = new Founder(this.daltaLix[idx]);
                result += shareFounder.KolGol;
            }
            return result;
        }

        /// <summary>Сумма ВзносОплКапСред дополнительных акций</summary>
        /// <param name="founderId">врКодУчУчр</param>
        public decimal SumVznosOplShares(int founderId)
        {
            // Follows the same walk as SumSharesKolGol, but sums the paid-share contribution of
            // each Ц row instead of its votes.
            decimal result = decimal.Zero;
            foreach (int idx in this.daltaLix.GetIndex(SharesIndexName)[founderId])
            {
                Founder shareFounder = new Founder(this.daltaLix[idx]);
                result += shareFounder.SharesFounder.VznosOplShares;
            }
            return result;
        }

        /// <summary>Запись резидентов/нерезидентов</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        /// <param name="founder">Учредитель</param>
        private void WriteResidents(XmlWriter xmlWriter, Founder founder)
        {
            #region Резиденты
            // PriznRn 1 writes a Резидент element and 2 writes a Нерезидент; any other value
            // writes nothing. TipUch values 1 to 4 select the person kind, and any other TipUch
            // leaves the outer element with only its ИНН or Страна attribute.
            if (founder.PriznRn == 1)
            {
                xmlWriter.WriteStartElement("Резидент");
                //ИНН	ИНН	872
                xmlWriter.WriteAttributeString("ИНН", founder.Resident.INN);
                switch (founder.TipUch)
                {
                    #region Физик

                    // For a resident of type 1, no wrapper element is opened here and no accounts
                    // are written.
                    case 1:
                        founder.Resident.FLresident.ToXml(xmlWriter);
                        break;
                    #endregion
                    #region Юрик

                    case 2:
                        // Resident types 2, 3 and 4 each get a wrapper element holding their
                        // account list under the СчетУчастника tag.
                        xmlWriter.WriteStartElement("ЮЛРезидент");
                        founder.Resident.ULresident.ToXml(xmlWriter);
                        WriteSchet(xmlWriter, "СчетУчастника", founder);
                        xmlWriter.WriteEndElement();
                        break;
                    #endregion
                    #region Коммерция

                    case 3:
                        xmlWriter.WriteStartElement("КОРезидент");
                        founder.Resident.KOresident.ToXml(xmlWriter);
                        WriteSchet(xmlWriter, "СчетУчастника", founder);
                        xmlWriter.WriteEndElement();
                        break;
                    #endregion
                    #region ИП

                    case 4:
                        xmlWriter.WriteStartElement("ИПРезидент");
                        founder.Resident.IPresident.ToXml(xmlWriter);
                        WriteSchet(xmlWriter, "СчетУчастника", founder);
                        xmlWriter.WriteEndElement();
                        break;
                        #endregion
                }
                xmlWriter.WriteEndElement();
                return;
            }
            #endregion
            #region Нерезиденты

            if (founder.PriznRn == 2)
            {
                xmlWriter.WriteStartElement("Нерезидент");
                //Страна	Код страны	358	
                xmlWriter.WriteAttributeString("Страна", founder.NoResident.Country);
                switch (founder.TipUch)
                {
                    #region Физик
                    case 1:
                        // Non-resident types 1 and 4 get no account list; types 2 and 3 write
                        // theirs under the СчетУчастникаНР tag.
                        xmlWriter.WriteStartElement("ФЛНерезидент");
                        founder.NoResident.FLNOresident.FioAdresFL.ToXml(xmlWriter);
                        founder.NoResident.FLNOresident.DateBirthFL.ToXml(xmlWriter);
                        xmlWriter.WriteEndElement();
                        break;
                    #endregion
                    #region Юрик

                    case 2:
                        xmlWriter.WriteStartElement("ЮЛНерезидент");
                        //НаимЮЛ	Наименование ЮЛ резидента	19	
                        xmlWriter.WriteAttributeString("НаимЮЛ", founder.NoResident.ULNOresident.NameUL);
                        //КодСтатусаОтношений		Код статуса отношений	904	
                        xmlWriter.WriteAttributeString("КодСтатусаОтношений", founder.NoResident.ULNOresident.KodStatOtn);
                        //ДатаИзмененияСтатусаОтношений		Дата изменения статуса отношений	293	 
                        xmlWriter.WriteOptAttr("ДатаИзмененияСтатусаОтношений", Common.CnvStrDateToDisDate(founder.NoResident.ULNOresident.DateIzmStatOtn));
                        //ДокСтатусаОтношений		Док-т, перечисляющий статус отношений 	904 
                        xmlWriter.WriteOptAttr("ДокСтатусаОтношений", founder.NoResident.ULNOresident.DocStatOtn);
                        founder.NoResident.ULNOresident.FioAdresUL.ToXml(xmlWriter, "ФИОАдресЮЛ");
                        founder.NoResident.ULNOresident.DateBirthUL.ToXml(xmlWriter);
                        WriteSchet(xmlWriter, "СчетУчастникаНР", founder);
                        xmlWriter.WriteEndElement();
                        break;
                    #endregion
                    #region Коммерция

                    case 3:
                        xmlWriter.WriteStartElement("КОНерезидент");
                        //НаимКОНерезидент	Наим орг. не явл. ЮЛ резидента	1912	
                        xmlWriter.WriteAttributeString("НаимКОНерезидент", founder.NoResident.KONOresident.NameKoNoResident);
                        //КодСтатусаОтношений		Код статуса отношений	904	
                        xmlWriter.WriteAttributeString("КодСтатусаОтношений", founder.NoResident.KONOresident.KodStatOtn);
                        //ДатаИзмененияСтатусаОтношений		Дата изменения статуса отношений	293	 
                        xmlWriter.WriteOptAttr("ДатаИзмененияСтатусаОтношений", Common.CnvStrDateToDisDate(founder.NoResident.KONOresident.DateIzmStatOtn));
                        //ДокСтатусаОтношений		Док-т, перечисляющий статус отношений 	904  
                        xmlWriter.WriteOptAttr("ДокСтатусаОтношений", founder.NoResident.KONOresident.DocStatOtn);
                        founder.NoResident.KONOresident.FioAdresKO.ToXml(xmlWriter, "ФИОАдресКО");
                        founder.NoResident.KONOresident.DateBirthKO.ToXml(xmlWriter);
                        WriteSchet(xmlWriter, "СчетУчастникаНР", founder);
                        xmlWriter.WriteEndElement();
                        break;
                    #endregion
                    #region ИП

                    case 4:
                        xmlWriter.WriteStartElement("ИПНерезидент");
                        founder.NoResident.IPNOresident.FioAdresIP.ToXml(xmlWriter, "ФИОАдресИП");
                        founder.NoResident.IPNOresident.DateBirthIP.ToXml(xmlWriter);
                        xmlWriter.WriteEndElement();
                        break;
                        #endregion
                }
                xmlWriter.WriteEndElement();
            }
            #endregion
        }

        /// <summary>Запись счетов участников и резидентов/нерезидентов</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        /// <param name="founder">Учредитель</param>
        private void WriteSchet(XmlWriter xmlWriter, string tag, Founder founder)
        {

            // The founder's own account comes first, then one entry for each П row with the same
            // founder code, all under the same tag.
            founder.SchetUch.ToXml(xmlWriter, tag);
            foreach (var idx in this.daltaLix.GetIndex(SchetIndexName)[founder.CodUch])
            {
                SchetUch schetUch = new SchetUch(this.daltaLix[idx]);
                schetUch.ToXml(xmlWriter, tag);
            }
        }

        /// <summary>Запись акций участника</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        /// <param name="founder">Учредитель</param>
        private void WriteShares(XmlWriter xmlWriter, Founder founder)
        {
            // When RekwN1V.s7 is 2, no АкцииУчУчр element is written for any founder.
            if (RekwN1V.s7 == 2)
                return;

            xmlWriter.WriteStartElement("АкцииУчУчр");
            // The paid contribution is the founder's own plus that of its Ц rows, divided by 1000;
            // for example, 2500 + 500 = 3000 gives "3.000000000000".
            Decimal vznosOplKapSred = founder.SharesFounder.VznosOplShares + this.SumVznosOplShares(founder.CodUch);
            vznosOplKapSred = vznosOplKapSred / 1000;

            xmlWriter.WriteAttributeString("ВзносОплатыАкций", vznosOplKapSred.ToString("#0.000000000000", CultureInfo.InvariantCulture));
            founder.SharesFounder.ToXml(xmlWriter);
            // After the total, the founder's own SharesFounder is written, then that of each Ц
            // row.
            foreach (int idx in this.daltaLix.GetIndex(SharesIndexName)[founder.CodUch])
            {
                Founder shareFounder = new Founder(this.daltaLix[idx]);
                shareFounder.SharesFounder.ToXml(xmlWriter);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>Запись номинального держателя акций</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        /// <param name="founderId">КнодУчУчр</param>
        private void WriteNomd(XmlWriter xmlWriter, int founderId)
        {
            // в выводной файл записывам через индекс 
            foreach (int idx in this.daltaLix.GetIndex(NomdIndexName)[founderId])
            {
                // There is no wrapper element: each UCH_NOMD row for the founder is written
                // directly inside УчастникУчредитель.
                Nomd nomd = new Nomd(this.daltaLix[idx]);
                nomd.ToXml(xmlWriter);
            }
        }

        /// <summary>Участник контролер</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        /// <param name="founderId">КнодУчУчр</param>
        private void WriteController(XmlWriter xmlWriter, int founderId)
        {
            // в выводной файл записывам через индекс
            List<int> indexT = this.daltaLix.GetIndex(LizkIndexName)[founderId];

            // РазделКонтролеры is written only when the founder has at least one UCH_LIZK row, so
            // no empty section appears.
            if (!indexT.Any())
                return;

            xmlWriter.WriteStartElement("РазделКонтролеры");
            foreach (int idx in indexT)
            {
                Controller controller = new Controller(this.daltaLix[idx]);
                controller.ToXml(xmlWriter);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>гр. лица оказывающие влияние на действия УУ</summary>
        /// <param name="xmlWriter">Объект записи xml</param>
        /// <param name="founderId">КнодУчУчр</param>
        private void WritePredpUch(XmlWriter xmlWriter, int founderId)
        {
            // в выводной файл записывам через индекс
            foreach (int idx in this.daltaLix.GetIndex(PredIndexName)[founderId])
            {
                // As in WriteNomd, each UCH_PRED row is written without a wrapper.
                PredpUch predpUch = new PredpUch(this.daltaLix[idx]);
                predpUch.ToXml(xmlWriter);
            }
        }
        #endregion

        #region Построение индексов

        /// <summary>Построение индекса раздела Nomd</summary>
        private void BuildNomdIndex()
        {
            // Field 2 of each UCH_NOMD row is the founder code used as the key, and the row number
            // is the value. A non-integer code throws from int.Parse, which Init reports as a NOMD
            // section error.
            IEnumerable<int> lineNumbers = daltaLix.FindByName("UCH_NOMD", RepBlockType.FormRow);
            Index<int, int> nomdList = daltaLix.CreateIndex(NomdIndexName);
            foreach (int lineNumber in lineNumbers)
            {
                string[] str = daltaLix[lineNumber];
                nomdList.Add(int.Parse(str[1], NumberStyles.Integer, CultureInfo.InvariantCulture), lineNumber);
            }
        }

        /// <summary>Построение индекса раздела Pred</summary>
        private void BuildPredIndex()
        {
            // Same layout as the NOMD index, built from UCH_PRED rows.
            IEnumerable<int> lineNumbers = daltaLix.FindByName("UCH_PRED", RepBlockType.FormRow);
            Index<int, int> nomdList = daltaLix.CreateIndex(PredIndexName);
            foreach (int lineNumber in lineNumbers)
            {
                string[] str = daltaLix[lineNumber];
                nomdList.Add(int.Parse(str[1], NumberStyles.Integer, CultureInfo.InvariantCulture), lineNumber);
            }
        }

        /// <summary>Построение индекса раздела Lizk</summary>
        private void BuildLizkIndex()
        {
            // Same layout as the NOMD index, built from UCH_LIZK rows.
            IEnumerable<int> lineNumbers = daltaLix.FindByName("UCH_LIZK", RepBlockType.FormRow);
            Index<int, int> nomdList = daltaLix.CreateIndex(LizkIndexName);
            foreach (int lineNumber in lineNumbers)
            {
                string[] str = daltaLix[lineNumber];
                nomdList.Add(int.Parse(str[1], NumberStyles.Integer, CultureInfo.InvariantCulture), lineNumber);
            }
        }

        /// <summary>Функция построения индекса раздела Founder</summary>
        private void BuildFounderIndex()
        {
            // The counters are reset here because the loop below adds to them row by row.
            this.CountUch = 0;
            this.CountUchD1 = 0;
            IEnumerable<int> lineNubmers = this.daltaLix.FindByName("UCH_F2", RepBlockType.FormRow);
            // Unlike the other indexes, the founder index is keyed by row number with the founder
            // code as its value. The share and account indexes are keyed by founder code.
            Index<int, int> founders = this.daltaLix.CreateIndex(FoundersIndexName);
            Index<int, int> shares = this.daltaLix.CreateIndex(SharesIndexName);
            Index<int, int> schets = this.daltaLix.CreateIndex(SchetIndexName);

            foreach (int lineNumber in lineNubmers)
            {
                string[] st = daltaLix[lineNumber];
                // Field 48 decides the row kind. The comparison uses the current culture and
                // ignores case, so a lowercase letter is accepted too.
                string sf48 = st[47];
                FounderF48 edizm = FounderF48.None;
                edizm = string.Compare(sf48, "У", StringComparison.CurrentCultureIgnoreCase) == 0 ? FounderF48.U : edizm;
                edizm = string.Compare(sf48, "Ц", StringComparison.CurrentCultureIgnoreCase) == 0 ? FounderF48.C : edizm;
                edizm = string.Compare(sf48, "П", StringComparison.CurrentCultureIgnoreCase) == 0 ? FounderF48.P : edizm;

                decimal kolGol;
                // TryParse results are not checked, so an unparsable votes field counts as 0 and
                // an unparsable code also becomes 0.
                decimal.TryParse(st[23], NumberStyles.Number, CultureInfo.InvariantCulture, out kolGol);
                int kodUchUpr;
                int.TryParse(st[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out kodUchUpr);

                // With Periodn1 = 1 every founder row is indexed; with Periodn1 = 2 only rows with
                // more than one vote are. For example, with Periodn1 = 2 a row with 0.5 votes is
                // left out of the output but still counted in CountUch. Any other Periodn1 indexes
                // no founders.
                if (this.PeriodN.Periodn1 == 1 || (this.PeriodN.Periodn1 == 2 && kolGol > decimal.One))
                {
                    if (edizm == FounderF48.U)
                    {
                        founders.Add(lineNumber, kodUchUpr);
                    }
                }
                // Ц and П rows are indexed under their founder code regardless of Periodn1 or
                // votes.
                if (edizm == FounderF48.C)
                {
                    shares.Add(kodUchUpr, lineNumber);
                }
                if (edizm == FounderF48.P)
                {
                    schets.Add(kodUchUpr, lineNumber);
                }
                if (edizm == FounderF48.U)
                    CountUch++;

                // CountUchD1 uses the same more-than-one-vote test as the Periodn1 = 2 filter, so
                // in that mode it equals the number of founders written.
                if (edizm == FounderF48.U && kolGol > decimal.One)
                    CountUchD1++;
            }
        }

        #endregion
        #endregion
    }
}
