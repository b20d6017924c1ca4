/*
 * Converts a participant list XML into the KN report. makeSolsavanForm streams the XML once. It
 * takes the capital, the form code and the list attributes, copies the certifier's names into the
 * REKW form that already exists, and passes each participant element to MakeUch as a subtree
 * reader. MakeUch fills rows of the four sections kept in uch through NewStr and NewStrF2.
 * Afterwards the header forms and one form per section are added to rep in uchForms order. uch
 * must be created by makeSolsavanForm before MakeUch runs.
 */
using System.Collections.Generic;
using System.Xml;

namespace CnvSolsavanXml
{
    /// <summary>
    /// Ф7504 (список участников) -> отчет KN
    /// </summary>
    class KcCnvKN : KcConverter
    {
        // разделы участников и число полей их строк
        string[] uchForms = { "UCH_F2", "UCH_NOMD", "UCH_LIZK", "UCH_PRED" };
        /// <summary>
        /// Field counts match uchForms by index, so a UCH_NOMD row has 21 fields.
        /// </summary>
        int[] uchCount = { 58, 21, 22, 4 };
        List<SolsavanStrKN>[] uch;

        public override string GetSolsavanCode(string sXml)
        {
            return "KN";
        }

        public override void makeSolsavanForm()
        {
            // The lists are recreated on each call, so rows from an earlier conversion are not
            // carried over.
            uch = new List<SolsavanStrKN>[] { new List<SolsavanStrKN>(), new List<SolsavanStrKN>(), new List<SolsavanStrKN>(), new List<SolsavanStrKN>() };
            string kapital = "", opf = "", sostav = "", naprav = "";
            // REKW already exists here because ConvertFromXmlLine calls make_REKW before
            // makeSolsavanForm.
            SolsavanForm rekw = rep.getForm("REKW");

            XmlReader r = ReadXml.GetXmlReader(xmlstr);
            using (r)
            {
                r.MoveToContent();
                r.ReadToFollowing("Данные7504");
                kapital = r.GetAttribute("УстКапитал");
                // GetAttribute returns null for an absent attribute. opf and naprav fall back to
                // "" so the prefix test below works, while kapital and sostav can stay null.
                opf = r.GetAttribute("ОПФКО") ?? "";
                r.Read();

                while (!r.EOF)
                {
                    if (r.NodeType == XmlNodeType.Element && r.Name == "УчастникУчредитель")
                    {
                        // Создаем поддерево для элемента
                        XmlReader subR = r.ReadSubtree();
                        // The subtree reader sees only this participant. After it is closed, Skip
                        // moves past the participant's end, and continue avoids the Read at the
                        // bottom of the loop, which would otherwise step over the next sibling.
                        MakeUch(subR);
                        subR.Close();
                        r.Skip();
                        continue;
                    }
                    // Выход из цикла раздела
                    if (r.NodeType == XmlNodeType.EndElement && r.Name == "Данные7504")
                        break;
                    if (r.NodeType == XmlNodeType.Element && r.Name == "СписокУчУчр")
                    {
                        sostav = r.GetAttribute("СОСТАВСПИСКА");
                        naprav = r.GetAttribute("КодНаправленияСписка") ?? "";
                    }
                    else if (r.NodeType == XmlNodeType.Element && r.Name == "Удостоверено")
                    {
                        rekw.replaceParamValueByAttr("BNK_RUK_FAM", r.GetAttribute("ФамилияУдосСогл"));
                        rekw.replaceParamValueByAttr("BNK_RUK_IM", r.GetAttribute("ИмяУдосСогл"));
                        rekw.replaceParamValueByAttr("BNK_RUK_OT", r.GetAttribute("ОтчествоУдосСогл"));
                    }
                    r.Read();
                }
            }

            SolsavanForm f = new SolsavanForm("REKWN1");
            f.addLine(new SolsavanLine("ДАТА ПРИНЯТИЯ СПИСКА", dRepDate.ToString("dd.MM.yyyy")));
            rep.AddForm(f);
            // КодНаправленияСписка = ОПФКО + направление
            f = new SolsavanForm("REKWN1_V");
            // The direction code starts with the form code, which is cut off: opf "12" with naprav
            // "1203" puts "03" in the column. If naprav lacks that prefix, it is written whole.
            f.addLine(new SolsavanLine("", "", SolsavanStr.Div1000(kapital), "", naprav.StartsWith(opf) ? naprav.Substring(opf.Length) : naprav, "", opf));
            rep.AddForm(f);
            f = new SolsavanForm("PERIOD_N");
            f.addLine(new SolsavanLine(sostav, PrgPubl.CurrentRepType));
            rep.AddForm(f);
            // One form per section is added even when the section has no rows.
            for (int i = 0; i < uchForms.Length; i++)
            {
                f = new SolsavanForm(uchForms[i]);
                foreach (SolsavanStrKN s in uch[i])
                    f.addLine(new SolsavanLine(s.Fields));
                rep.AddForm(f);
            }
        }

        // строка раздела k участника cod
        SolsavanStrKN NewStr(int k, string cod)
        {
            SolsavanStrKN s = new SolsavanStrKN(uchCount[k]);
            // In UCH_F2 the first field holds the participant code. In the other sections it holds
            // a 1-based running number within the section, and the code goes to the second field,
            // so the third UCH_NOMD row gets "3".
            s.Fields[0] = k == 0 ? cod : (uch[k].Count + 1).ToString();
            if (k > 0) s.Fields[1] = cod;
            uch[k].Add(s);
            return s;
        }

        // доп. строка участника: "Ц" - категория акций, "П" - счет
        SolsavanStrKN NewStrF2(string cod, string kind)
        {
            // An extra UCH_F2 row for the same participant, marked by kind in field 47, with "1"
            // in fields 56 and 57.
            SolsavanStrKN s = NewStr(0, cod);
            s.Fields[47] = kind;
            s.Fields[56] = "1";
            s.Fields[57] = "1";
            return s;
        }

        void MakeUch(XmlReader xmlReader)
        {
            SolsavanStrKN kl = new SolsavanStrKN(58), cur = null, s;
            // The main row is added before any extra rows, so a participant's extra UCH_F2 rows
            // follow it.
            uch[0].Add(kl);
            string cod = "";
            // Once a nominal holder or controller block is met, part never returns to 0 for this
            // participant, so later Паспорт, ФИО and РождениеФЛ elements go to cur.
            int part = 0;               // 0 - участник, 1 - номинальный держатель, 2 - контролер
            bool bSchet = false, bAkc = false;

            using (xmlReader)
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element)
                        continue;
                    switch (xmlReader.Name)
                    {
                        case "УчастникУчредитель": kl.Member(xmlReader, out cod); break;
                        case "Резидент": kl.Resident(xmlReader); break;
                        case "Нерезидент": kl.NoResident(xmlReader); break;
                        case "ФЛРезидент": kl.FLres(xmlReader); break;
                        case "ЮЛРезидент": kl.ULres(xmlReader); break;
                        case "КОРезидент": kl.KOres(xmlReader); break;
                        case "ИПРезидент": kl.IPres(xmlReader); break;
                        case "ФЛНерезидент": kl.FlNoRes(xmlReader); break;
                        case "ЮЛНерезидент": kl.ULNores(xmlReader); break;
                        case "КОНерезидент": kl.KONoRes(xmlReader); break;
                        case "ИПНерезидент": kl.IPNoRes(xmlReader); break;
                        case "ФИОАдресФЛ":
                        case "ФИОАдресЮЛ":
                        case "ФИОАдресКО":
                        case "ФИОАдресИП": kl.FioAdress(xmlReader); break;
                        case "СчетУчастника":
                        case "СчетУчастникаНР":
                            // первый счет - в строке участника
                            s = bSchet ? NewStrF2(cod, "П") : kl;
                            bSchet = true;
                            s.BillMember(xmlReader);
                            break;
                        case "АкцииУчУчр": kl.Fields[36] = SolsavanStr.Div1000(xmlReader.GetAttribute("ВзносОплатыАкций")); break;
                        case "Акция":
                            s = bAkc ? NewStrF2(cod, "Ц") : kl;
                            bAkc = true;
                            s.Fields[33] = xmlReader.GetAttribute("НаимТипаАкций");
                            s.Fields[34] = xmlReader.GetAttribute("КолАкций");
                            break;
                        case "ПредставляетИнтересы":
                            part = 1;
                            cur = NewStr(1, cod);
                            cur.UchNomd(xmlReader);
                            break;
                        // Owner data goes into the latest nominal holder row, held in cur.
                        case "ФЛВладелец": cur.FlOwner_Nomd(xmlReader); break;
                        case "ЮЛВладелец": cur.UlOwner_Nomd(xmlReader); break;
                        case "Контролер":
                            part = 2;
                            cur = NewStr(2, cod);
                            cur.Contr_Lizk(xmlReader);
                            break;
                        // ФИО is used only inside a controller block and is ignored elsewhere.
                        case "ФИО": if (part == 2) cur.Fio_Lizk(xmlReader); break;
                        case "Паспорт":
                            if (part == 0) kl.Passport(xmlReader);
                            else if (part == 1) cur.Passport_Nomd(xmlReader);
                            else cur.Passport_Lizk(xmlReader);
                            break;
                        case "РождениеФЛ":
                            // Birth data is not written for a nominal holder block.
                            if (part == 0) kl.BirthFL(xmlReader);
                            else if (part == 2) cur.BirthFL_Lizk(xmlReader);
                            break;
                        // Each order makes its own UCH_PRED row and changes neither cur nor part.
                        case "ПредписаниеУчУчр": NewStr(3, cod).UchPred(xmlReader); break;
                    }
                }
            }
        }
    }
}
