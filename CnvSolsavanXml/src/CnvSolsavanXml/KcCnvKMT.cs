/*
 * Turns a Solsavan report into the MSG2 XML document. ConvertToXmlLine rebuilds `xml`, adjusts the
 * root and Составитель, and appends "ДанныеMSG2". makeDataMSG2_R1 then fills the decision message
 * from the FMSG2_R1 block, and makeDataListFiles builds the file list from the KMT_OP block. The
 * finished document is returned as one string in outl[0]. The helpers share the fields root and
 * dat, so these must be set before the helpers are called.
 */
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    class KcCnvKMT : KcConverter
    {
        XmlElement root;
        XmlElement dat;

        public KcCnvKMT()
        {
        }

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            #region В начало процедуры

            string[] tmpOut;
            // An out parameter must be assigned before any return, so outl holds the one-element
            // result array before any work is done.
            outl = tmpOut = new string[1];

            tmpOut[0] = "";
            outl = tmpOut;

            // Преобразовать входной массив строк в массив строк формата Solsavan
            GetSolsavanStrings(inl[0]);
            #endregion

            xml = new System.Xml.XmlDocument();

            createRoot("ФMSG2", "urn:cbr-ru:repMSG2:v1.0.4.5");
            servRekvLine();

            root = xml.DocumentElement;
            // Removes the root's ОКУД attribute. The next line requires a ГлавБух element inside
            // Составитель.
            root.RemoveAttribute("ОКУД");
            root["Составитель"].RemoveChild(root.GetElementsByTagName("ГлавБух")[0]);

            dat = xml.CreateElement("ДанныеMSG2");
            root.AppendChild(dat);
            dat.SetAttribute("Ид", "1");

            // The decision message is added before the file list, and that is the order in which
            // both appear under ДанныеMSG2.
            makeDataMSG2_R1();
            makeDataListFiles();
            makePoyasnLine();
            makeXmlProtocolLine();
            makeXmlInfPCLine();

            tmpOut[0] = SaveXmlToLine();

            tmpOut[0] = removeXmlnsLine(tmpOut[0]);

            outl = tmpOut;
        }

        /// <summary>
        /// Sets КодФормы on root from field 0 of each PERIOD_MT line: "1"–"4" map to MSG2_1…MSG2_4,
        /// "5" to MSG2_1N and "6" to MSG2_4N. Other codes change nothing, the last matching line
        /// wins, and root must already be set.
        /// </summary>
        private void makeKodTypeSolsavan()
        {
            string inLine = null;
            for (int i = seekFormLine("PERIOD_MT"); i < SolsavanStrings.Length; ++i)
            {
                try
                {
                    inLine = SolsavanStrings[i];
                }
                catch
                {
                    inLine = "";
                }

                //Выход если конец формы
                if (isEndForm(inLine))
                {
                    break;
                }

                if(getFieldComma(inLine, 0) == "1")
                {
                    root.SetAttribute("КодФормы", "MSG2_1");
                }
                if(getFieldComma(inLine, 0) == "2")
                {
                    root.SetAttribute("КодФормы", "MSG2_2");
                }
                if(getFieldComma(inLine, 0) == "3")
                {
                    root.SetAttribute("КодФормы", "MSG2_3");
                }
                if(getFieldComma(inLine, 0) == "4")
                {
                    root.SetAttribute("КодФормы", "MSG2_4");
                }
                if(getFieldComma(inLine, 0) == "5")
                {
                    root.SetAttribute("КодФормы", "MSG2_1N");
                }
                if(getFieldComma(inLine, 0) == "6")
                {
                    root.SetAttribute("КодФормы", "MSG2_4N");
                }
            }
        }

        /// <summary>
        /// Field 10 gives the line type. S adds a НормАкт, P adds a Подстрока under the latest
        /// НормАкт, and F adds a Файл under that НормАкт's latest Подстрока. The lines must
        /// therefore come in S, P, F order; a P before any S, or an F before any P, dereferences a
        /// null LastChild and throws.
        /// </summary>
        private void makeDataMSG2_R1()
        {
            //Создаем первый элемент данных для хранения
            XmlElement xDecision = xml.CreateElement("СообщениеОрешении");
            dat.AppendChild(xDecision);


            string inLine = null;
            for (int i = seekFormLine("FMSG2_R1"); i < SolsavanStrings.Length; ++i)
            {
                try
                {
                    inLine = SolsavanStrings[i];
                }
                catch
                {
                    inLine = "";
                }
                //Выход если конец формы
                if (isEndForm(inLine))
                    break;

                if(getFieldComma(inLine, 10) == "S")//заносим тэг нормативного акта
                {
                    XmlElement Norm = xml.CreateElement("НормАкт");
                    xDecision.AppendChild(Norm);

                    Norm.SetAttribute("НомПП",getFieldComma(inLine, 0));
                    Norm.SetAttribute("КодОснования",getFieldComma(inLine, 3));
                    Norm.SetAttribute("Основание",getFieldComma(inLine, 4));
                }
                if(getFieldComma(inLine, 10) == "P")//заносим тег Подстроки
                {
                    XmlElement Podstr = xml.CreateElement("Подстрока");
                    xDecision.LastChild.AppendChild(Podstr);

                    Podstr.SetAttribute("НПодстроки", getFieldComma(inLine, 1));
                    Podstr.SetAttribute("СтруктурЕд", getFieldComma(inLine, 5));
                    // КодФормы is written only when field 6 is non-empty; the other attributes are
                    // always written, even when empty.
                    if (getFieldComma(inLine, 6).Length > 0)
                        Podstr.SetAttribute("КодФормы", getFieldComma(inLine, 6));
                    Podstr.SetAttribute("НомСтр", getFieldComma(inLine, 7));
                    Podstr.SetAttribute("ИнфНеРаск", getFieldComma(inLine, 8));
                }
                if(getFieldComma(inLine, 10) == "F")//заносим тег Файл
                {
                    XmlElement PodstrFile = xml.CreateElement("Файл");
                    xDecision.LastChild.LastChild.AppendChild(PodstrFile);

                    PodstrFile.SetAttribute("НомерППфайл", getFieldComma(inLine, 2));
                    PodstrFile.SetAttribute("ИмяФайла", getFieldComma(inLine, 9));
                }
            }
        }

        private void makeDataListFiles()
        {
            //Создаем элемент для хранения данных о файлах
            XmlElement xListFiles = xml.CreateElement("Файлы");
            dat.AppendChild(xListFiles);

            string inLine = null;
            // Every KMT_OP line before the end of the form becomes one ИнфФайл; the fields map as
            // 0 to the number, 2 to the type, 3 to the byte count and 1 to the name.
            for (int i = seekFormLine("KMT_OP"); i < SolsavanStrings.Length; ++i)
            {
                try
                {
                    inLine = SolsavanStrings[i];
                }
                catch
                {
                    inLine = "";
                }
                //Выход если конец формы
                if (isEndForm(inLine))
                    break;
                
                XmlElement listFiles = xml.CreateElement("ИнфФайл");
                xListFiles.AppendChild(listFiles);

                listFiles.SetAttribute("ПорНомерФайла", getFieldComma(inLine, 0));
                listFiles.SetAttribute("ТипФайла", getFieldComma(inLine, 2));
                listFiles.SetAttribute("КолБайт", getFieldComma(inLine, 3));
                listFiles.SetAttribute("ИмяФайла", getFieldComma(inLine, 1));

            }
        }
    }
}
