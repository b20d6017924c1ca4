using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;
using System.Windows;


namespace CnvSolsavanXml
{
    class KcCnvKRJ : KcConverter
    {
        /// <summary>
        /// Opened by Init in append mode with code page 866 and closed in makeSolsavanForm; its
        /// lines form the body of the F501 block.
        /// </summary>
        private StreamWriter swNomd;
        /// <summary>
        /// Lies directly in the system temp directory, outside TempPath, so the finished report
        /// survives the deletion of TempPath.
        /// </summary>
        public string outPath;

        string TempPath;
        string NomdPath;

        /// <summary>
        /// Picks new random names on every call, so each conversion gets its own temp directory and
        /// nomd file. The directory is created before the writer opens a file inside it.
        /// </summary>
        void Init()
        {
            TempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            NomdPath = Path.Combine(TempPath, Path.GetRandomFileName());
            outPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(TempPath);
            swNomd = new StreamWriter(NomdPath, true, Encoding.GetEncoding(866));
        }

        public override void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            try
            {
                outl = new string[1] { "" };
                try
                {
                    LoadXmlNew(inl[0]);
                    ReadRepParamsFromXmlLine(inl[0]);
                }
                catch (Exception e)
                {
                    throw new Exception("Ошибка чтения xml-файла\n" + e.Message);
                }
                PrgPubl.CurrentSolsavanCode = GetSolsavanCode(PrgPubl.CurrentXmlCode);

                rep = new SolsaVanReport(PrgPubl.CurrentSolsavanCode, dRepDate, dtRepMake, dVersPO, sBnkRegN, sBnkFilN, sNameKo);

                Console.WriteLine(DateTime.Now.ToLongTimeString() + " REKW ");
                make_REKW();
                makePrivate_REKW();
                // This step must run before SaveToLine, because it is the only place that calls
                // Init and fills the nomd file that SaveToLine reads and then deletes.
                makeSolsavanForm();
                Console.WriteLine(DateTime.Now.ToLongTimeString() + " OED ");
                make_OED();
                Console.WriteLine(DateTime.Now.ToLongTimeString() + " SOD ");
                make_SOD();                
                Console.WriteLine(DateTime.Now.ToLongTimeString() + " PROT ");
                makeSolsavanProtocolLine(inl[0]);

                Console.WriteLine(DateTime.Now.ToLongTimeString() + " POYASN2 ");
                makeSolsavanPoyasnLine2(inl[0]);

                Console.WriteLine(DateTime.Now.ToLongTimeString() + " SaveToLine ");
                SaveToLine(rep);

                outl[0] = "file://" + outPath;
            }
            catch (Exception e)
            {
                // Any failure, including the wrapped XML read error, reaches the caller as a new
                // exception whose message is this prefix followed by the inner message.
                throw new Exception("Ошибка!!!!" + e.Message);
            }
        }

        public override void makeSolsavanForm()
        {
            Init();

            List<string> lst = new List<string>();
            StringBuilder sb = new StringBuilder();

            // The report date is overwritten both in dRepDate and in rep, replacing the date rep
            // was created with.
            dRepDate = new DateTime(3001, 1, 1);
            rep.setRepDate(new DateTime(3001, 1, 1));

            List<string> docNoList = new List<string>()
            { "РезидентыРазмещ",
            "БРРазмещ"    ,
            "РезидентыПривлеч",
            "БРПривлеч",
            "НерезидентыРазмещ",
            "НерезидентыПривлеч"};

            List<string> docNoVekselList = new List<string>()
            { "РезидентыВекс",
            "НерезидентыВекс"    };

            XmlReader r = ReadXml.GetXmlReader(xmlstr);

            try
            {
                using (r)
                {
                    r.MoveToContent();
                    r.ReadToFollowing("Данные501");
                    r.Read();

                    //  свойства
                    SolsavanStr kl = new SolsavanStr(31);


                    // Elements listed in docNoList are passed to MakeUch as a subtree. Closing
                    // that subtree reader leaves r on the element's end tag, and Skip then moves
                    // past it. Elements in docNoVekselList are skipped together with all their
                    // content, and any other node advances r by one.
                    while (!r.EOF)
                    {
                        if (docNoList.Contains(r.Name))
                        {
                            // Создаем поддерево для элемента
                            XmlReader subR = r.ReadSubtree();
                            // Цикл чтения из поддерева
                            List<string> retList = MakeUch(subR);
                            subR.Close();
                            r.Skip();                           
                            SaveToTemp(retList, swNomd);

                            // Выход из цикла раздела
                            if (r.NodeType == XmlNodeType.EndElement && r.Name == "Данные501")
                                break;

                        }
                        else if (docNoVekselList.Contains(r.Name))
                        {
                            r.Skip();
                        }
                        else
                        {
                            r.Read();
                        }
                    }


                }
            }
            catch (Exception)
            {
                // On failure the temp directory, with its partial nomd file, is deleted before the
                // exception is rethrown.
                swNomd.Close();
                Directory.Delete(TempPath, true);
                throw;
            }
            finally
            {
                swNomd.Close();
            }
        }


        /// <summary>
        /// A КОДанные element starts a fresh SolsavanStrKRJ filled by KoDat, and ДанныеБС adds to
        /// it. Each Обременение emits a line once complete, either immediately for an empty element
        /// (which produces no end tag) or at its end tag. After that the builder restarts empty. A
        /// КОДанные with no Обременение emits its single line at its own end tag; bObrem records
        /// which case applies and is reset there.
        /// </summary>
        List<string> MakeUch(XmlReader xmlReader)
        {
            List<string> lstResult = new List<string>();
            List<string> tmp = new List<string>();

            SolsavanStrKRJ kl = new SolsavanStrKRJ(31);

            using (xmlReader)
            {
                bool bObrem = false;
                string secVal = string.Empty;

                while (xmlReader.Read())
                {

                    // КОДанные
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (xmlReader.IsStartElement("КОДанные"))
                        {
                            kl = new SolsavanStrKRJ(31); ;
                            kl.KoDat(xmlReader);
                        }
                        else if (xmlReader.IsStartElement("ДанныеБС"))
                        {
                            kl.DatBS(xmlReader);
                        }
                        else if (xmlReader.IsStartElement("Обременение"))
                        {
                            bObrem = true;
                            kl.Obrem(xmlReader);
                            // <Обременение .../> без закрывающего тега
                            if (xmlReader.IsEmptyElement)
                            {
                                lstResult.Add(kl.ToString());
                                kl = new SolsavanStrKRJ(31);
                            }
                        }
                    }
                    else if (xmlReader.NodeType == XmlNodeType.EndElement)
                    {
                        if (string.Compare(xmlReader.Name, "КОДанные", StringComparison.InvariantCulture) == 0)
                        {
                            if (!bObrem)
                                lstResult.Add(kl.ToString());
                            bObrem = false;
                            kl = new SolsavanStrKRJ(31);
                        }
                        else if (string.Compare(xmlReader.Name, "Обременение", StringComparison.InvariantCulture) == 0)
                        {
                            bObrem = true;
                            lstResult.Add(kl.ToString());
                            kl = new SolsavanStrKRJ(31);
                        }
                    }
                }
            }
            return lstResult;
        }


        public void SaveToLine(SolsaVanReport rep)
        {
            //сохраняем отчет в файл
            using (StreamWriter sw = new StreamWriter(outPath, false, Encoding.GetEncoding(866)))
            {
                sw.NewLine = "\r\n";
                // заголовок
                sw.WriteLine(rep.outHeader7504());
                // отчет REKW
                rep.getForm("REKW").outForm(sw);
                // отчет F501
                sw.WriteLine("BEGIN_FORM F501 FULL");
                // NomdPath is read only after swNomd has been closed in makeSolsavanForm, so all
                // buffered lines are already on disk.
                foreach (string s in File.ReadAllLines(NomdPath, Encoding.GetEncoding(866)))
                    sw.WriteLine(s);
                sw.WriteLine("END_FORM F501 0");
                // OED, SOD, протокол, пояснение
                foreach (string f in new string[] { "OED_RJ", "SOD_RJ", "KRJ_PROT", "FTX" })
                    if (rep.getForm(f) != null)
                        rep.getForm(f).outForm(sw);
                sw.WriteLine("END_REPORT 0");
            }
            // The temp directory is removed only after the report is fully written; outPath lies
            // outside it and remains.
            Directory.Delete(TempPath, true);
        }

        void SaveToTemp(List<string> lst, StreamWriter sw)
        {
            foreach (string s in lst)
                sw.WriteLine(s);
        }
    }
}
