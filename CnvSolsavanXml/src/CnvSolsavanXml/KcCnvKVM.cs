/*
 * Converts Solsavan text into an XML document with root MSAZ and returns it as one string.
 * ConvertToXmlLine parses the first input string into SolsavanStrings and builds the root and
 * service requisites. It then edits the root and Составитель attributes and appends the data,
 * explanation, protocol and file-info sections in that order. Errors collect in the shared serr
 * field; if serr is not empty, an exception is thrown before serialization. Otherwise the XML is
 * serialized, its namespace declarations are stripped and the error protocol is written.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
    //
    // Оборотно-сальдовая ведомость
    //

    class KcCnvKVM : KcConverter
    {
        /// <summary>
        /// Returns "MSAZ" whatever sRep holds.
        /// </summary>
        public override string GetXmlCode(string sRep)
        {
            return "MSAZ";
        }

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            serr = "";

            string[] omsgbody = new string[1] { "" };
            omsgbody[0] = "";
            outl = omsgbody;
            // Only inl[0] is read; it fills SolsavanStrings, which makeDataLine later searches by
            // form id, so this must run first.
            GetSolsavanStrings(inl[0]);
            try
            {
                xml = new System.Xml.XmlDocument();
                createRoot("MSAZ", vermeta);
                servRekvLine();

                XmlElement MSAZ = xml.DocumentElement;
                MSAZ.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

				// ВидОтчета: просто в зависимости от типа колирования
                if (PrgPubl.CurrentSolsavanCode == "KVM")
                    MSAZ.SetAttribute("ВидОтчета", "ГКО");
                // The two checks are independent; for any code other than KVM or KUO, ВидОтчета is
                // not set.
                if (PrgPubl.CurrentSolsavanCode == "KUO")
                    MSAZ.SetAttribute("ВидОтчета", "КО");

				// Удаление атрибутов ОКУД
                try
                {
                    MSAZ.RemoveAttribute("ОКУД");
                }
                catch
                {
                }

				// Удаление атрибутов у Составителя
                XmlElement Sostavitel = MSAZ["Составитель"];
                // If Составитель is absent, Sostavitel is null and each call below throws, is
                // caught, and is skipped, so conversion continues without these edits.
                try
                {
                    Sostavitel.RemoveAttribute("ОГРН");
                }
                catch
                {
                }
                try
                {
                    Sostavitel.RemoveAttribute("БИК");
                }
                catch
                {
                }
                try
                {
                    Sostavitel.RemoveAttribute("СокрНаимен");
                }
                catch
                {
                }
                try
                {
                    Sostavitel.RemoveAttribute("Адрес");
                }
                catch
                {
                }
                try
                {
                    Sostavitel.RemoveAttribute("ОКПО");
                }
                catch
                {
                }
                try
                {
                    // Attributes returns null for a missing attribute, so ВидОрг is only
                    // overwritten when present, never created.
                    Sostavitel.Attributes["ВидОрг"].Value = "КО";
                }
                catch
                {
                }

                // The call order fixes the order of the child sections in the output document.
                makeDataLine();
                makePoyasnLine();
                makeProtLine();
                makeXmlInfPCLine();
            }
            catch (Exception exc)
            {
                // The message is appended after any errors already in serr, so the thrown
                // exception reports both.
                serr += "\n" + exc.Message;
            }
            // Throwing here skips serialization and outErrorProtLine.
            if (serr != "")
            {
                throw new Exception(serr);
            }
            omsgbody[0] = SaveXmlToLine();
omsgbody[0]=removeXmlnsLine(omsgbody[0]);
            
            outl = omsgbody;
            outErrorProtLine("MSAZ");
        }
        #region Методы
       private void makeProtLine()
        {
           makeXmlProtocolLine();
        }

        /// <summary>
        /// Builds ДанныеMSAZ with Ид=1. Header fields come from the first line of form FAUDIT, or
        /// FAUDITS when the code is KUO. One ИнфФайл is added per line of the &lt;code&gt;_OP form,
        /// and Пр comes from the &lt;code&gt;_OP2 form.
        /// </summary>
        private void makeDataLine()
        {
            XmlElement MSAZ = xml.DocumentElement;
            string s;

            string fid = "FAUDIT";
            if (PrgPubl.CurrentSolsavanCode == "KUO")
                fid = "FAUDITS";

            s = getFirstFormLine(fid);

            XmlElement el;

            XmlElement elDanniMsaz = xml.CreateElement("ДанныеMSAZ");
            MSAZ.AppendChild(elDanniMsaz);

            elDanniMsaz.SetAttribute("Ид", "1");
            // Header fields are comma positions 0 to 2 of that first form line.
            SetOptAttribute(elDanniMsaz, "ОРНЗ", getFieldComma(s, 0));
            SetOptAttribute(elDanniMsaz, "ОГРН", getFieldComma(s, 1));
            SetOptAttribute(elDanniMsaz, "НаименованиеАО", getFieldComma(s, 2));

            // Инфоормация об отчете
            XmlElement elDannieOtchet = xml.CreateElement("ДанныеОтчет");
            elDanniMsaz.AppendChild(elDannieOtchet);

            string fid2 = PrgPubl.CurrentSolsavanCode + "_OP";
            int fpos = seekFormLine(fid2);
            // Each loop runs from the found position and stops at the end-of-form line or the end
            // of SolsavanStrings.
            for (int ii = fpos; ii < SolsavanStrings.Length; ii++)
            {
                try {s = SolsavanStrings[ii]; } catch { s = ""; }
 
                if (isEndForm(s))
                    break;
                
                el = xml.CreateElement("ИнфФайл");
                elDannieOtchet.AppendChild(el);
                
                // Fields 1 to 3 are always written, even when empty. The file type is lower-cased,
                // e.g. "PDF" becomes "pdf", while fields 0 and 4 go through SetOptAttribute.
                el.SetAttribute("ИмяФайла", getFieldComma(s, 1));
                el.SetAttribute("ТипФайла", getFieldComma(s, 2).ToLower());
                el.SetAttribute("КолБайт", getFieldComma(s, 3));
                
                SetOptAttribute(el, "ПорНомерФайла", getFieldComma(s, 0));
                SetOptAttribute(el, "ПояснениеОтчет", getFieldComma(s, 4));
            }

            string fid3 = PrgPubl.CurrentSolsavanCode + "_OP2";
            int fpos3 = seekFormLine(fid3);
            for (int ii = fpos3; ii < SolsavanStrings.Length; ii++)
            {
                try { s = SolsavanStrings[ii]; }
                catch { s = ""; }
 
                if (isEndForm(s))
                    break;
                
                // Each line overwrites Пр, so only the last line before the end marker counts:
                // lines "1" then "2" give Пр="2".
                elDanniMsaz.SetAttribute("Пр", getFieldComma(s, 0));
            }


        }

        #endregion

        /// <summary>
        /// Returns "KVM" regardless of sXml.
        /// </summary>
        public override string GetSolsavanCode(string sXml)
        {
            return "KVM";
        }
    }
}
