/*
 * Converts report form 0409402 in both directions. ConvertToXmlLine reads the input text into
 * SolsavanStrings and builds an XmlDocument in the shared xml field. It sets fixed root
 * attributes, adds a Данные402 block filled from the F402_FL form lines, then the explanation,
 * protocol and information parts, and returns the document as one string. makeSolsavanForm works
 * the other way: it reads the same xml field and adds forms to rep, one line per XML record.
 * Annulling and correcting records that a link record pairs are emitted first as numbered pairs
 * and removed from the XML, so the later passes emit only the unpaired ones.
 */
using System;
using System.Xml;

namespace CnvSolsavanXml
{
    class KcCnvKOA:KcConverter // отчет 0409402
    {
        /// <summary>
        /// Attribute names read, in this order, from each Раздел1 record and its annulling and
        /// correcting variants. Each name becomes one output column, except СВИФТ, which always
        /// yields two, and ПримНазнПл, which yields two or three.
        /// </summary>
        string[] r1_flds = {"РегнКОФил","ДатаОпер","КодВал","СуммаПл","КодВидВалОпер","КодВидРабот","КодНапрПл","КодСтраны","БИК","СВИФТ","КодСтрБНрзд","ИННрзд","Клиент","НаимНрздПолучПлатДС","ПримНазнПл","ПримНаимБанкаНрзд","ПримНаимБКАНрзд"};
        /// <summary>
        /// Same for Раздел2 records. These are used only with the F402_R2 and F402_R2D forms, where
        /// ПримНаимТов always yields three columns.
        /// </summary>
        string[] r2_flds = {"РегнКОФил","ДатаОпер","КодВал","СуммаПл","КодВидВалОпер","КодВидОпер","КодНапрПл","КодСтраны","БИК","СВИФТ","КодСтрБНрзд","ИННрзд","Клиент","НаимНрздПолучПлатДС","ПримНаимТов","ПримКодСтрПокуп"};

        /// <summary>
        /// Only inl[0] is used, and outl always gets exactly one element. Any exception during the
        /// build is collected into serr. A non-empty serr afterwards, however it was filled, is
        /// rethrown as one exception, so in that case no output and no error protocol are produced.
        /// </summary>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            serr = "";
            outl = new string[]{ "" }; ;

            outl[0] = "";
            // Called before any use of SolsavanStrings below.
            GetSolsavanStrings(inl[0]);
            
            try
            {

                /* Ф402 */
                xml = new XmlDocument();
                createRoot("Ф0409402","urn:cbr-ru:rep0409402:v1.0.4.4");
                servRekvLine();

                XmlElement XmlRoot = xml.DocumentElement;
                XmlRoot.SetAttribute("ВидОЭС", "Отчетность КО");
                XmlRoot.SetAttribute("КодФормы", "0409402");
                XmlRoot.SetAttribute("ОКУД", "0409402");
                XmlRoot.SetAttribute("ВидОтчета", "Основной");
                XmlRoot.SetAttribute("Периодичность", "месячная");
                
                XmlRoot.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

                

                string HeadLine = SolsavanStrings[0];
                getField(HeadLine, 2);

                // Составитель is looked up on the root, not created here. If it, Исполнитель or
                // the Факс attribute is missing, the null dereference is swallowed and nothing is
                // removed.
                XmlNode XmlPropoln = XmlRoot["Составитель"];
                XmlElement xSost = (XmlElement)XmlPropoln;
                try
                {
                    XmlElement xI = (XmlElement)xSost["Исполнитель"];
                    // An empty Факс attribute is dropped rather than written as an empty value.
                    if (xI.Attributes["Факс"].Value == "")
                    {
                        xI.RemoveAttribute("Факс");
                    }
                }
                catch
                { }

                // ОтчДата is removed from Составитель whenever present. When it is absent,
                // RemoveChild fails and that error is ignored.
                try
                {
                    XmlNode XmlOtch = xSost["ОтчДата"];
                    xSost.RemoveChild(XmlOtch);
                }
                catch { }

                // makeData402Line appends Данные402 to the root, so it follows whatever the
                // earlier steps put there.
                makeData402Line();

                makePoyasnLine();

                makeProtLine();
                makeXmlInfPCLine();
            }
            catch (Exception sx)
            {
                // Messages pile up, each after a newline, so a non-empty serr starts with one.
                serr = serr + "\n" + sx.Message;
            }
            if (serr != "")
            {
                throw (new Exception(serr));
            }
            else
            {
                outl[0] = SaveXmlToLine();
                outl[0] = removeXmlnsLine(outl[0]);
            }

            // Reached only when no error was thrown above.
            outErrorProtLine("Ф402");
        }

        private void makeProtLine()// протоколы приема и ошибок
        {
            makeXmlProtocolLine();
        }


        /// <summary>
        /// Builds Данные402 with Ид 1. The branch counts come from the first two lines of the
        /// F402_FL form, and Раздел1 gets a single empty Запись. The block is attached to the root
        /// only once it is complete.
        /// </summary>
        private void makeData402Line()
        {



            string line;
            XmlElement XmlRoot = xml.DocumentElement;

            XmlElement Data402 = xml.CreateElement("Данные402");
            Data402.SetAttribute("Ид", "1");

            XmlElement Kolich = xml.CreateElement("КоличествоФил");
            Data402.AppendChild(Kolich);

            XmlElement KolFilKO = xml.CreateElement("КолФилКО");
            Kolich.AppendChild(KolFilKO);
            

            int ii, nline;
            ii = seekFormLine("F402_FL");
            nline = 1;
            
            ii = seekFormLine("F402_FL");

            for (; ii < SolsavanStrings.Length; ii++)
            {
                try
                {
                    line = SolsavanStrings[ii];
                }
                catch
                {
                    line = "";
                }

                if (isEndForm(line))
                {
                    break;
                }

                if (nline == 1)
                {
                    KolFilKO.SetAttribute("КолФилВкл", getFieldComma(line, 0));
                }

                if (nline == 2)
                {
                    KolFilKO.SetAttribute("КолФил", getFieldComma(line, 0));
                }

                nline++;
            }


            
            

            // Раздел1 holds one empty Запись, and no record data is copied into it here.
            XmlElement r1 = xml.CreateElement("Раздел1");
            Data402.AppendChild(r1);

            XmlElement rec1 = xml.CreateElement("Запись");
            r1.AppendChild(rec1);




            seekFormLine("F259_1");
            seekFormLine("F259_2");


            XmlRoot.AppendChild(Data402);
        }


        /// <summary>
        /// Any НетДанных element anywhere in the document marks the report as empty, and then only
        /// the F402_FTX4 form is produced. Otherwise the five forms are added to rep in the order
        /// of the calls below. The shared empty field records which case applied.
        /// </summary>
        public override void makeSolsavanForm()
        {
            if (xml.GetElementsByTagName("НетДанных").Count > 0)
                empty = "0";
            else
                empty = "";

            if (empty == "0")
            {
                makeFtx4("F402_FTX4");
            }
            else
            {
                makeSolsavan402_fl();


                makeSolsavan402_r1("F402", r1_flds, "Раздел1");
                makeSolsavan402_DOP("F402_DOP", r1_flds);

                makeSolsavan402_R2D("F402_R2D", r2_flds);
                makeSolsavan402_r1("F402_R2", r2_flds, "Раздел2");

            }
        }

        /// <summary>
        /// Copies every child of the first element named razdel into the form, one line per record,
        /// with no leading code columns. If no such element exists, f402dop gets null and the form
        /// is still added, with no lines.
        /// </summary>
        private void makeSolsavan402_r1(string form, string[] flds, string razdel)
        {
            try
            {
                SolsavanForm kf = new SolsavanForm(form);
                XmlElement XmlRoot = xml.DocumentElement;
                XmlNode r1 = xml.GetElementsByTagName(razdel)[0];

                f402dop(flds, kf, (XmlNode)r1, "");
                rep.AddForm(kf);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying a generic read-error
                // prefix, so the original exception type is lost.
                throw (new Exception("Ошибка чтения xml-файла\n" + ex.Message));
            }
        }

        /// <summary>
        /// Produces exactly two lines, КолФилВкл then КолФил, from the first КолФилКО element.
        /// Without that element the form is still added, but empty.
        /// </summary>
        private void makeSolsavan402_fl()
        {
            try
            {
                SolsavanForm kf = new SolsavanForm("F402_FL");
                XmlElement XmlRoot = xml.DocumentElement;

                XmlNode fl = xml.GetElementsByTagName("КолФилКО")[0];

                if (fl != null)
                {
                    SolsavanLine kl = new SolsavanLine(nvl(fl, "КолФилВкл"));
                    SolsavanLine kl2 = new SolsavanLine(nvl(fl, "КолФил"));
                    kf.addLine(kl);
                    kf.addLine(kl2);
                }

                rep.AddForm(kf);
            }
            catch (Exception ex)
            {
                throw (new Exception("Ошибка чтения xml-файла\n" + ex.Message));
            }
        }



        /// <summary>
        /// Pairs come first: r_111_121 emits the linked annulling and correcting pairs with codes
        /// 111 and 121 and removes them from the XML. The remaining annulling records follow with
        /// code 11, then the remaining correcting ones with code 12.
        /// </summary>
        private void makeSolsavan402_DOP(string form, string[] flds)
        {
            try
            {
                SolsavanForm kf = new SolsavanForm(form);

                XmlNode r1a = xml.GetElementsByTagName("Раздел1Аннулирующ")[0];
                XmlNode r1u = xml.GetElementsByTagName("Раздел1Уточняющ")[0];
                XmlNode r1s = xml.GetElementsByTagName("Раздел1Связь")[0];


                // Pairing needs all three sections. If any one is missing, every record falls
                // through to the 11 and 12 passes.
                if ((r1s != null) && (r1a != null) && (r1u != null))
                {
                  r_111_121(flds, kf, (XmlNode)r1a, (XmlNode)r1u, (XmlNode)r1s);
                }

                if (r1a != null)
                {
                    f402dop(flds, kf, (XmlNode)r1a, "11");
                }

                if (r1u != null)
                {
                    f402dop(flds, kf, (XmlNode)r1u, "12");
                }

                rep.AddForm(kf);
            }
            catch (Exception ex)
            {
                throw (new Exception("Ошибка чтения xml-файла\n" + ex.Message));
            }
        }

        /// <summary>
        /// Same as makeSolsavan402_DOP but for Раздел2. A failure in each stage is labelled Ошибка
        /// 1, 2 or 3, and the result is wrapped again with a message starting with 4.
        /// </summary>
        private void makeSolsavan402_R2D(string form, string[] flds)
        {
            try
            {
                SolsavanForm kf = new SolsavanForm(form);

                XmlNode r1a = xml.GetElementsByTagName("Раздел2Аннулирующ")[0];
                XmlNode r1u = xml.GetElementsByTagName("Раздел2Уточняющ")[0];
                XmlNode r1s = xml.GetElementsByTagName("Раздел2Связь")[0];

                try
                {
                    if ((r1s != null) && (r1a != null) && (r1u != null))
                    {
                        r_111_121(flds, kf, (XmlNode)r1a, (XmlNode)r1u, (XmlNode)r1s);
                    }
                }
                catch(Exception er1)
                {
                    throw (new Exception("Ошибка 1\n" + er1.Message));
                }


                try
                {
                    if (r1a != null)
                    {
                        f402dop(flds, kf, (XmlNode)r1a, "11");
                    }
                }
                catch (Exception ex)
                {
                    throw (new Exception("Ошибка 2\n" + ex.Message));
                }

                try
                {
                    if (r1u != null)
                    {
                        f402dop(flds, kf, (XmlNode)r1u, "12");
                    }
                }
                catch (Exception ex)
                {
                    throw (new Exception("Ошибка 3\n" + ex.Message));
                 }

                rep.AddForm(kf);
            }
            catch (Exception ex)
            {
                throw (new Exception("4Ошибка чтения xml-файла\n" + ex.Message));
            }
        }

        /// <summary>
        /// Turns each child of r1 into one form line. A non-empty kk adds two leading columns: the
        /// code and an empty one. Then each name in flds adds its value from nvl, with the
        /// per-field rewrites below. The form name decides the layout of the purpose or goods
        /// column.
        /// </summary>
        private void f402dop(string[] flds, SolsavanForm kf, XmlNode r1, string kk)
        {
            if (r1 != null)
            {
                foreach (XmlNode rcd in r1.ChildNodes)
                {
                    SolsavanLine kl = new SolsavanLine();
                    if (kk != "")
                    {
                        kl.Add(kk);
                        kl.Add("");
                    }



                    for (int i = 0; i < flds.Length; i++)
                    {
                        string sr;
                        sr = nvl(rcd, flds[i]);
                        // РегнКОФил = /... - удаляем "/"

                        
                        
                        if(flds[i] =="РегнКОФил")
                        {
                          // Only the part after the first slash is kept, so "123/4" gives "4". A
                          // value with no slash becomes "0".
                          int a=sr.IndexOf("/");
                          if(a==-1)
                          {
                             sr="0";
                          }
                          if(a>=0)
                          {
                            sr=sr.Substring(a+1);
                          }
                        }

                        if(flds[i] =="ДатаОпер")
                        {
                         sr=KcConverter.CnvDisDateToStrDate(sr);
                        }

                        // СВИФТ always takes two columns: the first 8 characters, then the rest.
                        // For example, "ABCDEFGHXXX" gives "ABCDEFGH" and "XXX". A code of 8
                        // characters or fewer gives itself and an empty column.
                        if(flds[i]=="СВИФТ")
                        {
                          if(sr.Length >8)
                          {
                            kl.Add(sr.Substring(0, 8));
                            sr=sr.Substring(8);
                          }
                          else
                          {
                             kl.Add(sr);
                             sr="";
                          }
                        }

                        if((flds[i]=="ПримНазнПл")||(flds[i]=="ПримНаимТов"))
                        {
                        // d is where the word АГРЕГАЦИЯ starts, matched regardless of case, and
                        // the 9 below is its length. The three cases are exclusive. Together with
                        // the final Add they give this field three columns on F402_R2 and F402_R2D
                        // and two on other forms, except the bare-word case on forms other than
                        // F402, which gets three.
                        int d=sr.ToUpper().IndexOf("АГРЕГАЦИЯ");

                        if(d==0)
                        {
                          kl.Add("Агрегация");
                         
                          // Text follows the word, and that text without the word and slashes
                          // becomes the value.
                          if(sr.Length >9)
                          {
                              if(((kf.getFormName()== "F402_R2")||(kf.getFormName()== "F402_R2D")))
                                {
                                 if(sr.Length <=124) 
                                 {
                                    sr=sr.Substring(9).Replace("/","");
                                    kl.Add(sr);
                                 }
                                  else
                                  {
                                     sr=sr.Substring(9).Replace("/"," ");
                                     kl.Add(sr.Substring(0, 115));
                                     sr=sr.Substring(115);
                                  }
                                }
                                    else
                                {
                                    sr=sr.Substring(9).Replace("/","");
                                }
                          }
                          else
                          {
                            // A value that is only the word gives an empty text column. On forms
                            // other than F402, an extra empty column is added first.
                            sr="";
                            if(kf.getFormName()!= "F402")
                              {
                                kl.Add(sr);
                              }
                          }
                        }

                        // The word appears later, so only the text before it is kept, without
                        // slashes, and anything after the word is dropped. For example, "AB/C
                        // АГРЕГАЦИЯ D" gives "ABC ". On the R2 forms that text is added here and
                        // an empty column follows.
                        if(d>=1)
                        {
                          if((kf.getFormName()== "F402_R2")||(kf.getFormName()== "F402_R2D"))
                          {
                          kl.Add("Агрегация");
                          sr=sr.Substring(0,d).Replace("/","");
                          kl.Add(sr);
                          sr="";
                          }
                          else
                          {
                            kl.Add("Агрегация");
                            sr=sr.Substring(0,d).Replace("/","");
                           }
                        }

                        // With no marker, the field gets an empty marker column and then the text
                        // without slashes. The R2 forms also add the text here, so it fills both
                        // of their text columns.
                        if(d==-1)
                        {
                            kl.Add("");
                            sr=sr.Replace("/","");
                            if((kf.getFormName()== "F402_R2")||(kf.getFormName()== "F402_R2D"))
                            {
                              kl.Add(sr);
                            }
                        }

                        }

                        // Every field ends by adding its final value; the special cases above only
                        // add columns before it.
                        kl.Add(sr);

                     }
                    kf.addLine(kl);
                }
            }
        }

        /// <summary>
        /// Builds one line from a single record, like f402dop, but always starts with the two given
        /// columns, the pair code and the pair number. Unlike f402dop, the bare-word АГРЕГАЦИЯ case
        /// adds the extra empty column on every form.
        /// </summary>
        private void f402dop_111_121(string[] flds, SolsavanForm kf, XmlNode rcd,string k1,string k2)
        {
            if (rcd != null)
            {
                SolsavanLine kl = new SolsavanLine();
                kl.Add(k1);
                kl.Add(k2);

                for (int i = 0; i < flds.Length; i++)
                {
                    string sr;
                    sr = nvl(rcd, flds[i]);
                    // РегнКОФил = /... - удаляем "/"

                    if (flds[i] == "РегнКОФил")
                    {
                        int a = sr.IndexOf("/");
                        if (a == -1)
                        {
                            sr = "0";
                        }
                        if (a >= 0)
                        {
                            sr = sr.Substring(a + 1);
                        }
                    }

                    if (flds[i] == "ДатаОпер")
                    {
                        sr = KcConverter.CnvDisDateToStrDate(sr);
                    }

                    if (flds[i] == "СВИФТ")
                    {
                        if (sr.Length > 8)
                        {
                            kl.Add(sr.Substring(0, 8));
                            sr = sr.Substring(8);
                        }
                        else
                        {
                            kl.Add(sr);
                            sr = "";
                        }
                    }

                    if ((flds[i] == "ПримНазнПл") || (flds[i] == "ПримНаимТов"))
                    {
                        int d = sr.ToUpper().IndexOf("АГРЕГАЦИЯ");

                        if (d == 0)
                        {
                            kl.Add("Агрегация");

                            if (sr.Length > 9)
                            {
                                if (((kf.getFormName() == "F402_R2") || (kf.getFormName() == "F402_R2D")))
                                {
                                    if (sr.Length <= 124)
                                    {
                                        sr = sr.Substring(9).Replace("/", "");
                                        kl.Add(sr);
                                    }
                                    else
                                    {
                                        sr = sr.Substring(9).Replace("/", " ");
                                        kl.Add(sr.Substring(0, 115));
                                        sr = sr.Substring(115);
                                    }
                                }
                                else
                                {
                                    sr = sr.Substring(9).Replace("/", "");
                                }
                            }
                            else
                            {
                                sr = "";
                                kl.Add(sr);
                            }
                        }

                        if (d >= 1)
                        {
                            if ((kf.getFormName() == "F402_R2") || (kf.getFormName() == "F402_R2D"))
                            {
                                kl.Add("Агрегация");
                                sr = sr.Substring(0, d).Replace("/", "");
                                kl.Add(sr);
                                sr = "";
                            }
                            else
                            {
                                kl.Add("Агрегация");
                                sr = sr.Substring(0, d).Replace("/", "");
                            }
                        }

                        if (d == -1)
                        {
                            kl.Add("");
                            sr = sr.Replace("/", "");
                            if ((kf.getFormName() == "F402_R2") || (kf.getFormName() == "F402_R2D"))
                            {
                                kl.Add(sr);
                            }
                        }

                    }

                    kl.Add(sr);

                }
                kf.addLine(kl);
            }
        }



        /// <summary>
        /// For each link record in r_sv, finds the annulling record in r1 with the same РегнКОФил
        /// whose НомЗаписи equals the link's annulling number. It then finds the correcting record
        /// in r2 matched the same way by the correcting number. Each pair is removed from the XML
        /// and emitted as two lines: annulling with code 111 and number n111+1, then correcting
        /// with code 121 and number n111. n111 starts at 1 and grows by 2 per pair, so the first
        /// pair is numbered 2 and 1, the second 4 and 3.
        /// </summary>
        private void r_111_121(string[] flds, SolsavanForm kf, XmlNode r1, XmlNode r2, XmlNode r_sv)
        {
            string nzar1="НомЗапР1Аннулирующ";
            string nzur1="НомЗапР1Уточняющ";

            // Раздел2 links name their record numbers with Р2 attributes; every other form uses
            // the Р1 names.
            if (kf.getFormName() == "F402_R2D") 
            { 
              nzar1="НомЗапР2Аннулирующ";
              nzur1="НомЗапР2Уточняющ";
            }
            int n111 = 1;
            foreach (XmlNode rcd in r_sv.ChildNodes)
            {
                
                if (rcd != null)
                {
                    foreach (XmlNode rs in r1.ChildNodes)
                    {
                        if (rs!=null)
                        {
                                // If a link or record lacks РегнКОФил or the number attribute,
                                // this comparison throws, and the error ends the whole form build.
                                if(rcd.Attributes["РегнКОФил"].Value==rs.Attributes["РегнКОФил"].Value && rcd.Attributes[nzar1].Value==rs.Attributes["НомЗаписи"].Value)
                                {
                                    // Removing the record means the caller's later pass with code
                                    // 11 no longer sees it.
                                    r1.RemoveChild(rs);
                                    foreach (XmlNode rss in r2.ChildNodes)
                                    {
                                        try
                                        {
                                            if (rss != null)
                                            {
                                                // These four reads exist only to throw a labelled
                                                // error, 3-1 to 3-4, showing which attribute is
                                                // missing before the comparison below.
                                                try
                                                {
                                                   string ppp1 = rcd.Attributes["РегнКОФил"].Value;
                                                }
                                                   catch (Exception qw1)
                                                {
                                                   throw (new Exception("3-1\n" + qw1.Message));
                                                }

                                                try
                                                {
                                                   string ppp2 = rcd.Attributes[nzur1].Value;

                                                }
                                                   catch (Exception qw2)
                                                {
                                                   throw (new Exception("3-2\n" + kf.getFormName()+"_"+nzur1 + qw2.Message));
                                                }

                                                try
                                                {
                                                    string ppp3 = rss.Attributes["РегнКОФил"].Value;
                                                }
                                                catch (Exception qw3)
                                                {
                                                    throw (new Exception("3-3\n" + qw3.Message));
                                                }

                                                try
                                                {
                                                   string ppp4 = rss.Attributes["НомЗаписи"].Value;

                                                }
                                                catch (Exception qw4)
                                                {
                                                    throw (new Exception("3-4\n" + qw4.Message));
                                                }

                                                if (rcd.Attributes["РегнКОФил"].Value == rss.Attributes["РегнКОФил"].Value && rcd.Attributes[nzur1].Value == rss.Attributes["НомЗаписи"].Value)
                                                {
                                                    r2.RemoveChild(rss);

                                                    try
                                                    {
                                                        // The annulling line goes into the form before the
                                                        // correcting one, even though it carries the higher
                                                        // number.
                                                        f402dop_111_121(flds, kf, (XmlNode)rs, "111", (n111 + 0 + 1).ToString());
                                                    }
                                                    catch (Exception ksx)
                                                    {
                                                        throw (new Exception("1-1\n" + ksx.Message));
                                                    }

                                                    try { f402dop_111_121(flds, kf, (XmlNode)rss, "121", (n111 + 0).ToString()); }
                                                    catch (Exception ksx)
                                                    {
                                                        throw (new Exception("1-2\n" + ksx.Message));
                                                    }
                                                    n111++;
                                                    n111++;
                                                }
                                            }
                                        }
                                        catch (Exception qs)
                                        {
                                            // Any failure while handling one correcting candidate
                                            // is wrapped again with the label 2-1.
                                            throw (new Exception("2-1\n" + qs.Message));
                                        }

                                    }
                                }
                            
                        }
                    }


                }
                
            }
        }

    }
}
