/*
 * Builds an MSPRIM XML document from the SOLSAVAN text passed as the first input line.
 * ConvertToXmlLine creates the root and its service attributes, trims the root and Составитель
 * attributes, and sets ВидОтчета from PrgPubl.CurrentSolsavanCode. It then appends the data,
 * explanation, protocol and info sections. Errors collect in serr, and any recorded error aborts
 * the conversion with an exception. Otherwise the document is serialized, xmlns declarations are
 * removed, and the text is returned as a one-element array.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace CnvSolsavanXml
{
    class KcCnvKWM : KcConverter
    {
        public override String GetXmlCode(String sRep)
        {
            // The code is the same whatever sRep holds.
            return "MSPRIM";
        }
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // serr must be cleared here because any non-empty value at the end makes the method
            // throw instead of returning output.
            serr = "";     // выходная строка ошибок
            // The same one-element array later receives the serialized XML.
            string[] als = new string[1] { "" };
            als[0] = "";
            outl = als;
            GetSolsavanStrings(inl[ 0 ]);
            // Создаем корневой элемент
            try
            {
                xml = new XmlDocument();
                createRoot("MSPRIM", vermeta);
                servRekvLine();
                XmlElement rf = xml.DocumentElement;

                rf.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine() );

                // ВидОтчета is set only for the KWM and KXO codes; any other code leaves it unset.
                if( PrgPubl.CurrentSolsavanCode == "KWM" )
                    rf.SetAttribute( "ВидОтчета", "ГКО" );
                if( PrgPubl.CurrentSolsavanCode == "KXO" )
                    rf.SetAttribute("ВидОтчета", "КО");
                // Each removal has its own try, so one failure does not skip the others; if
                // Составитель is missing, t is null and every call below fails silently.
                try
                {
                    rf.RemoveAttribute( "ОКУД" );                         
                }
                catch { }  
                XmlElement t = rf["Составитель"];
                try
                {
                    t.RemoveAttribute("ОГРН");
                }
                catch { }
                try
                {
                    t.RemoveAttribute("БИК");
                }
                catch { }
                try
                {
                    t.RemoveAttribute("СокрНаимен");
                }
                catch { }
                try
                {
                    t.RemoveAttribute("Адрес");
                }
                catch { }
                try
                {
                    t.RemoveAttribute("ОКПО");
                }
                catch { }
                try
                {
                    // If ВидОрг is absent, the indexer returns null and the attribute is not
                    // created.
                    t.Attributes["ВидОрг"].Value = "КО";
                }
                catch  { }
                // The sections are appended to the root in this order.
                makeDataLine();
                makePoyasnLine();
                makeProtLine();
                makeXmlInfPCLine();
            }
            catch (Exception ee)
            {
                // The message is appended so the throw below reports it together with earlier
                // errors.
                serr += "\n" + ee.Message;
            }
           // Если были ошибки, то выходим с исключением
            if (serr != "")
                throw new Exception(serr);
            // Serialization happens only when no errors were recorded.
            string sf = SaveXmlToLine();
            sf = removeXmlnsLine(sf);
            als[0] = sf;
            outl = als;
            outErrorProtLine("MSPRIM");
            return;
        }  // ConvertToXmlLine()
        // ---------------------------------
        /// Заполнение элементов <СтатистОтч> для строки
        void makeProtLine()
        {
            makeXmlProtocolLine();
        }  
        // ------------------------------------
        void makeDataLine()
        {
            XmlElement rf = xml.DocumentElement;
            string l;
            // Делаем элемент данных
            XmlElement dat = xml.CreateElement("ДанныеMSPRIM");
            rf.AppendChild(dat);
            dat.SetAttribute("Ид", "1");
            // Делаем элемент формы
            XmlElement fm = xml.CreateElement("ДанныеОтчет");
            // ПризнакРисков is written only for KWM, from field 0 of the first KWM_OP2 line.
            if( PrgPubl.CurrentSolsavanCode == "KWM" )
            {
                l = getFirstFormLine("KWM_OP2");
                SetOptAttribute( fm, "ПризнакРисков", getFieldComma( l, 0 ) );
            }
            dat.AppendChild(fm);
            String szk = PrgPubl.CurrentSolsavanCode + "_OP";  //форма обычная
            // Rows are read from where the form starts until isEndForm; each becomes one ИнфФайл,
            // with fields 1–3 required and fields 0 and 4 optional.
            for (int i = seekFormLine(szk); i < SolsavanStrings.Length; i++)
            {
                try
                {
                    l = SolsavanStrings[i];
                }
                catch
                {
                    // If the start index is out of range, the line is treated as empty instead of
                    // raising.
                    l = "";
                }
                if (isEndForm(l))
                    break;

                XmlElement fl = xml.CreateElement("ИнфФайл");
                fm.AppendChild(fl);
                fl.SetAttribute("ИмяФайла", getFieldComma(l, 1));
                // The file type is lowercased, so "XML" becomes "xml".
                fl.SetAttribute("ТипФайла", getFieldComma(l, 2).ToLower() );
                fl.SetAttribute("КолБайт", getFieldComma(l, 3));

                SetOptAttribute( fl, "ПорНомерФайла", getFieldComma( l, 0 ) );
                SetOptAttribute( fl, "ПояснениеОтчет", getFieldComma(l, 4));
            }
            szk = PrgPubl.CurrentSolsavanCode + "_OP2_1";
            for (int i = seekFormLine(szk); i < SolsavanStrings.Length; i++)
            {
                try
                {
                    l = SolsavanStrings[i];
                }
                catch
                {
                    l = "";
                }
                if (isEndForm(l))
                    break;

                // Every row overwrites Пр, so the last row before the form end wins.
                dat.SetAttribute("Пр", getFieldComma(l, 0));
            }
        }   // makeDataLine()
        // -----------------------------------------
        public override String GetSolsavanCode(String sXml)
        {
            // Returns KWM whatever sXml holds.
            return "KWM";
        }
    }
}
