/*
 * Converts one input record into one XML document with a fixed tag structure. ConvertToXmlLine
 * loads the input, builds the root, lets makeDataLine fill in the tags, and then serialises the
 * document to a single string. makeDataLine reads tagged lines from SolsavanStrings, splits them
 * into comma fields by position, and also records an output file name. The inherited xml field
 * carries the document between these steps, so createRoot must run before makeDataLine, because
 * makeDataLine reads xml.DocumentElement.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

/* КЛИКО -> XML
 */

namespace CnvSolsavanXml {
    class KcCnv13Spr : KcConverter {

        /// <summary>
        /// Only inl[0] is read. The result is one output line. If any step inside the try block
        /// fails, the method throws with all messages collected so far and produces no XML.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl) {
            serr = "";
            string[] ol = new string[] { "" }; ol[0] = "";
            outl = ol;
            // This call is outside the try block, so its exceptions reach the caller directly
            // instead of being added to serr.
            GetSolsavanStrings(inl[0]);
            try {
                //Создаем выходной документ
                xml = new XmlDocument();
                createRoot("Файл", "");
                //Создаем содержательную часть
                makeDataLine();
            } catch (Exception xc) { serr = serr + "\n" + xc.Message; }

            // Throwing here, before SaveXmlToLine, means a half-built document is never returned.
            if (serr != "") { throw new Exception(serr); }

            ol[0] = SaveXmlToLine();
            // The string is post-processed after saving. Both assignments write to the same array
            // element, so outl holds only the final text.
            ol[0] = removeXmlnsLine(ol[0]);
            outl = ol;
        }

        /// <summary>
        /// Each section comes from the line found for its tag. Fields are picked by zero-based
        /// position, so if the input column order changes, these indexes must change with it.
        /// </summary>
        private void makeDataLine() {
            int i = 0;
            string fstr, sstr, kstr, inl, nfstr, pstr, prstr, tstr;

            // When seekFormLine gives an index outside the array, the indexer throws and the
            // section falls back to an empty string instead of stopping the conversion.
            i = seekFormLine("NFIL_213"); try { nfstr = SolsavanStrings[i]; } catch { nfstr = ""; }
            i = seekFormLine("SVED_213"); try { sstr = SolsavanStrings[i]; } catch { sstr = ""; }
            i = seekFormLine("SPRAV_213"); try { kstr = SolsavanStrings[i]; } catch { kstr = ""; }
            i = seekFormLine("SVNO_213"); try { inl = SolsavanStrings[i]; } catch { inl = ""; }
            i = seekFormLine("SVUBR_213"); try { fstr = SolsavanStrings[i]; } catch { fstr = ""; }
            i = seekFormLine("SVPLT_213"); try { pstr = SolsavanStrings[i]; } catch { pstr = ""; }
            i = seekFormLine("PRED_213"); try { prstr = SolsavanStrings[i]; } catch { prstr = ""; }


            //Файл
            XmlElement rTag = xml.DocumentElement;
            rTag.SetAttribute("ИдЭС", getFieldComma(sstr, 0));
            rTag.SetAttribute("ТипИнф", "СПРБННАЛИЧ");
            rTag.SetAttribute("ВерсПрог", getFieldComma(sstr, 2));
            rTag.SetAttribute("ТелОтпр", getFieldComma(sstr, 3));
            rTag.SetAttribute("ДолжнОтпр", getFieldComma(sstr, 4));
            rTag.SetAttribute("ФамОтпр", getFieldComma(sstr, 5));
            // This value is fixed and does not come from the input.
            rTag.SetAttribute("ВерсФорм", "3.00"); //!По ТЗ заранее определенное значение

            //Tag01 СПРБННАЛИЧ
            XmlElement Tag01;
            Tag01 = xml.CreateElement("СПРБННАЛИЧ");
            rTag.AppendChild(Tag01);
            Tag01.SetAttribute("НомСправ", getFieldComma(kstr, 0));
            Tag01.SetAttribute("ТипСправ", getFieldComma(kstr, 1));
            Tag01.SetAttribute("НомЗапр", getFieldComma(kstr, 2));
            Tag01.SetAttribute("ДатаЗапр", CnvStrDateToDisDate(getFieldComma(kstr, 3)));
            // Unlike the neighbouring attributes, this one goes through SetOptAttribute.
            SetOptAttribute(Tag01, "НаимПодтв", getFieldComma(kstr, 4));
            Tag01.SetAttribute("ВидСпр", getFieldComma(kstr, 5));
            Tag01.SetAttribute("ДейстПоСост", CnvStrDateToDisDate(getFieldComma(kstr, 6)));
            Tag01.SetAttribute("ДатаФорм", CnvStrDateToDisDate(getFieldComma(kstr, 7)));
            Tag01.SetAttribute("ДатаНапр", CnvStrDateToDisDate(getFieldComma(kstr, 8)));

            //СвНО
            XmlElement Tag11;
            Tag11 = xml.CreateElement("СвНО");
            Tag01.AppendChild(Tag11);
            Tag11.SetAttribute("КодНО", getFieldComma(inl, 0));
            Tag11.SetAttribute("НаимНО", getFieldComma(inl, 1));

            //СвУБР
            XmlElement Tag01x1;
            Tag01x1 = xml.CreateElement("СвУБР");
            Tag01.AppendChild(Tag01x1);
            Tag01x1.SetAttribute("БИК", getFieldComma(fstr, 0));
            Tag01x1.SetAttribute("НаимУБР", getFieldComma(fstr, 1));
            Tag01x1.SetAttribute("ИННБР", getFieldComma(fstr, 2));
            Tag01x1.SetAttribute("КППУБР", getFieldComma(fstr, 3));

            //Плательщик
            XmlElement Tag02, Tag02x1;
            // The first payer field picks one of three element shapes. Any other value, including
            // an empty line, adds no payer element at all.
            switch (getFieldComma(pstr, 0)) {
                case "ЮЛ":
                    Tag02 = xml.CreateElement("ПлЮЛ");
                    Tag01.AppendChild(Tag02);
                    Tag02.SetAttribute("ИННЮЛ", getFieldComma(pstr, 1));
                    Tag02.SetAttribute("КПП", getFieldComma(pstr, 2));
                    Tag02.SetAttribute("НаимЮЛ", getFieldComma(pstr, 3));
                    break;
                case "ИП":
                    Tag02 = xml.CreateElement("ПлИП");
                    Tag01.AppendChild(Tag02);
                    // The ИП and ФЛ branches read positions 4–7, while the ЮЛ branch reads
                    // positions 1–3, so a single payer line keeps a separate column range for each
                    // kind.
                    Tag02.SetAttribute("ИННИП", getFieldComma(pstr, 4));
                    Tag02x1 = xml.CreateElement("ФИО");
                    Tag02.AppendChild(Tag02x1);
                    Tag02x1.SetAttribute("Фамилия", getFieldComma(pstr, 5));
                    Tag02x1.SetAttribute("Имя", getFieldComma(pstr, 6));
                    Tag02x1.SetAttribute("Отчество", getFieldComma(pstr, 7));
                    // The attribute is always set first and then handed to
                    // RemoveIfEmptyXmlAttribute, so the attribute order stays the same whether or
                    // not it is kept.
                    RemoveIfEmptyXmlAttribute(Tag02x1, "Отчество");
                    break;
                case "ФЛ":
                    Tag02 = xml.CreateElement("ПлФЛ");
                    Tag01.AppendChild(Tag02);
                    SetOptAttribute(Tag02, "ИННФЛ", getFieldComma(pstr, 4));
                    Tag02x1 = xml.CreateElement("ФИО");
                    Tag02.AppendChild(Tag02x1);
                    Tag02x1.SetAttribute("Фамилия", getFieldComma(pstr, 5));
                    Tag02x1.SetAttribute("Имя", getFieldComma(pstr, 6));
                    Tag02x1.SetAttribute("Отчество", getFieldComma(pstr, 7));
                    RemoveIfEmptyXmlAttribute(Tag02x1, "Отчество");
                    break;
            }

            //Сведения о счетах
            i = seekFormLine("SVSCH_213");
            // Every line from the found index onward becomes one Сведения element. The loop stops
            // at the first line for which isEndForm is true, or at the end of the array.
            for (; i < SolsavanStrings.Length; i++) {
                try { tstr = SolsavanStrings[i]; } catch { tstr = ""; }
                if (isEndForm(tstr)) { break; }
                XmlElement Tag03;
                Tag03 = xml.CreateElement("Сведения");
                Tag01.AppendChild(Tag03);
                Tag03.SetAttribute("НомСч", getFieldComma(tstr, 0));
                Tag03.SetAttribute("ВидСч", getFieldComma(tstr, 1));
                Tag03.SetAttribute("ДатаОткр", CnvStrDateToDisDate(getFieldComma(tstr, 2)));
                Tag03.SetAttribute("ДатаЗакр", CnvStrDateToDisDate(getFieldComma(tstr, 3)));
                Tag03.SetAttribute("КодВал", getFieldComma(tstr, 4));
                // ДатаЗакр is set from the converted date and then passed for removal when empty,
                // the same way as Отчество.
                RemoveIfEmptyXmlAttribute(Tag03, "ДатаЗакр");
            }

            //ПредБанка
            XmlElement Tag04, Tag04x1;
            Tag04 = xml.CreateElement("ПредБанка");
            Tag01.AppendChild(Tag04);
            Tag04.SetAttribute("Должность", getFieldComma(prstr, 0));
            Tag04x1 = xml.CreateElement("ФИО");
            Tag04.AppendChild(Tag04x1);
            Tag04x1.SetAttribute("Фамилия", getFieldComma(prstr, 1));
            Tag04x1.SetAttribute("Имя", getFieldComma(prstr, 2));
            Tag04x1.SetAttribute("Отчество", getFieldComma(prstr, 3));
            RemoveIfEmptyXmlAttribute(Tag04x1, "Отчество");

            // The name is built as field0+field1, "_", the base name of field2, "_", the converted
            // date from field3, "_", field4, then ".xml". For example, field2 "dir/in.txt"
            // contributes "in".
            addOutFileName(getFieldComma(nfstr, 0) + getFieldComma(nfstr, 1) + "_" + Path.GetFileNameWithoutExtension(getFieldComma(nfstr, 2)) + "_" + CnvDelimDateToPlainDate(CnvStrDateToDisDate(getFieldComma(nfstr, 3))) + "_" + getFieldComma(nfstr, 4) + ".xml");
        }

        /// <summary>
        /// There is no conversion in the opposite direction; the override does nothing.
        /// </summary>
        public override void makeSolsavanForm() { }
    }
}
