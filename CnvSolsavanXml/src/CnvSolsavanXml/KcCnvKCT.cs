using System;



using System.Windows.Forms;


using System.Xml;

using System.Xml.Schema;





namespace CnvSolsavanXml

{
  class KcCnvKCT : KcConverter

  {



    /// <summary>
    /// GetSolsavanStrings has to run first because every make* method below reads SolsavanStrings.
    /// The result is returned as a one-element array holding the whole XML text.
    /// </summary>
    public override void ConvertToXmlLine(string[] inl, out string[] outl)

    {

      string[] sL = new string[] { "" };

      sL[0] = string.Empty;

      // outl is bound to sL at the start, so the string stored later in sL[0] is what the caller
      // receives.
      outl = sL;

      GetSolsavanStrings(inl[0]);

      xml = new XmlDocument();

      createRoot("Ф0409713", vermeta == "urn:cbr-ru:rep0409713:v2.0.4.5" ? vermeta : "urn:cbr-ru:rep0409713:v0.1.4.5");



      servRekvLine();



      XmlElement el0 = xml.DocumentElement;

      el0.SetAttribute("ВидОЭС", "Отчетность КО");

      el0.SetAttribute("КодФормы", "0409713");

      el0.SetAttribute("ОКУД", "0409713");

      el0.SetAttribute("Периодичность", "полугодовая");

      el0.SetAttribute("ВидОтчета", "КО");



      el0.SetAttribute("ДатаВремяФормирования", getHeaderMakeDateLine());

      // Any ГлавБух node under Составитель is removed; when there is none the document is left
      // unchanged.
      XmlNode node_Sost = el0["Составитель"];

      XmlNode node_Fiz = node_Sost["ГлавБух"];

      if (node_Fiz != null)

        node_Sost.RemoveChild(node_Fiz);



      // The data goes after the root attributes and before the protocol and InfPC parts, so the
      // elements appear in that order.
      makeDataF713();



      makeXmlProtocolLine();

      makeXmlInfPCLine();

      sL[0] = SaveXmlToLine();

      // The document is serialised to one string, then namespace declarations are stripped from
      // that string.
      sL[0] = removeXmlnsLine(sL[0]);

      outl = sL;

    }



    public override string GetXmlCode(string sXml)

    {

      string fd = "Ф0409713";

      return fd;

    }



    /// <summary>
    /// A non-empty field 0 on the last F713_02 line marks the report as having no data: only
    /// НетДанных with that code is written and no sections are built. Otherwise ДанныеОтчета (Ид=1)
    /// gets Лицензия, СаморегОрг, Раздел_1 and Раздел_2 in that fixed order.
    /// </summary>
    private void makeDataF713()

    {

      XmlElement root = xml.DocumentElement;



      XmlElement el1 = xml.CreateElement("ДанныеОтчета");

      string sNoInfo = getDataF713_02(0);

      if (string.IsNullOrEmpty(sNoInfo))

      {

        el1.SetAttribute("Ид", "1");

        root.AppendChild(el1);



        string[] aDescr = new string[] {  "Лицензия", "СаморегОрг", "Раздел_1", "Раздел_2" };

        if (vermeta == "urn:cbr-ru:rep0409713:v2.0.4.5")

        {

          foreach (string sDescr in aDescr)

          {

            XmlElement el = xml.CreateElement(sDescr);

            el1.AppendChild(el);

            switch (sDescr)

            {

              case "Раздел_1": makeDataF713_1_v2(el); break;

              case "Раздел_2": makeDataF713_2(el); break;

            }

            RemoveIfEmptyXmlElement(el1, sDescr);

          }

        }

        else

        {

          foreach (string sDescr in aDescr)

          {

            XmlElement el = xml.CreateElement(sDescr);

            el1.AppendChild(el);

            switch (sDescr)

            {

              case "Лицензия": makeDataF713_0(el, 0); break;

              case "СаморегОрг": makeDataF713_0(el, 1); break;

              case "Раздел_1": makeDataF713_1(el); break;

              case "Раздел_2": makeDataF713_2(el); break;

            }

            RemoveIfEmptyXmlElement(el1, sDescr);

          }

        }

      }

      else

      {

        XmlElement el = xml.CreateElement("НетДанных");

        el.SetAttribute("КодНепредставления", sNoInfo);

        root.AppendChild(el);

      }



      // Пояснение is appended in either branch, after ДанныеОтчета or НетДанных, whenever FTX
      // yields any text.
      string sFTXText = getDataF713_FTX();

      if (!string.IsNullOrEmpty(sFTXText))

      {

        XmlElement el = xml.CreateElement("Пояснение");

        el.InnerText = sFTXText;

        root.AppendChild(el);

      }



    }





    /// <summary>
    /// Each FTX line up to the end of the form becomes its own Пояснение element, with field 0 as
    /// an attribute. getDataF713_FTX, by contrast, joins all lines into one text.
    /// </summary>
    private void makeDataF713_xpl(XmlElement r)

    {

      int j = seekFormLine("FTX");

      for (int i = j; i < SolsavanStrings.Length; i++)

      {

        string f = get_s(i); if (isEndForm(f)) break;

        XmlElement el = xml.CreateElement("Пояснение"); r.AppendChild(el);

        el.SetAttribute("Пояснение", get_i(f, 0));

      }

    }



    /// <summary>
    /// m picks the row kind from F713_01 by field 6. With m=0, "L" rows give НомЛиц from field 1
    /// and Номер_ПП from field 0. With m=1, "S" rows give Номер_ПП from field 3, the date from
    /// field 4 and Наименование from field 5. Rows of the other kind are skipped. These positions
    /// match what add_F713_01 writes.
    /// </summary>
    private void makeDataF713_0(XmlElement r, int m)

    {

      int j = seekFormLine("F713_01");

      for (int i = j; i < SolsavanStrings.Length; i++)

      {

        string f = get_s(i); if (isEndForm(f)) break;

        if (m == 0 && get_i(f, 6) == "L")

        {

          XmlElement el = xml.CreateElement("Номера_лицензий");

          r.AppendChild(el);

          el.SetAttribute("НомЛиц", get_i(f, 1));

          el.SetAttribute("Номер_ПП", get_i(f, 0));

        }

        else if (m == 1 && get_i(f, 6) == "S")

        {

          XmlElement el = xml.CreateElement("СаморегулируемыеОрганизации");

          r.AppendChild(el);

          el.SetAttribute("Номер_ПП", get_i(f, 3));

          el.SetAttribute("Наименование", get_i(f, 5));

          el.SetAttribute("ДатаВступления", CnvStrDateToDisDate(get_i(f, 4)));

        }

      }



    }

	

	/// <summary>
	/// Counts the lines of a form from its first line up to the end marker, or up to the end of
	/// SolsavanStrings.
	/// </summary>
	private int get_cnt_FormLine(string frm)

	{

	  int cnt = 0;

	  int j = seekFormLine(frm);

      for (int i = j; i < SolsavanStrings.Length; i++)

	  {

	    string f = get_s(i); if (isEndForm(f)) break;

		cnt++;

	  }



      return cnt;

	}


    /// <summary>
    /// Reading stops at the end of the form or at the first line whose field 0 is empty. Each
    /// remaining line becomes one Строки_1 element with 22 attributes.
    /// </summary>
    private void makeDataF713_1_v2(XmlElement r)
    {
      int j = seekFormLine("F713_1");

      for (int i = j; i < SolsavanStrings.Length; i++)

      {

        string f = get_s(i);

        if (isEndForm(f)) break;

        if (string.IsNullOrEmpty(get_i(f, 0))) break;



        XmlElement el = xml.CreateElement("Строки_1");

        r.AppendChild(el);



        string[] aS_Record1 = new string[] { "Номер_ПП", "Приз_ИНН", "Причина_невыплаты", "Дата_отказа", "Дата_перевода", 

		                                     "Код_валюты_ЦБ", "Ном_стоимость", "ISIN", "Рег_номер_ЦБ", "ИНН_ТИН_эмитента", 

                                             "Код_страны_эмитента", "ОГРН_эмитента", "Наимен_эмитента", "Тип_ЦБ", "Приз_ном_держ",

                                             "ИНН_ТИН_держателя", "Счет_депо", "Код_страны_держателя", "ОГРН_держателя", "Наимен_держателя",

                                             "Сумма_передачи", "КодВалютыСуммы" };

        // aI_Record1[k] is the 1-based field number for aS_Record1[k]. For example, Номер_ПП is
        // field 1, Сумма_передачи is field 2, Приз_ИНН is field 21 and КодВалютыСуммы is field 22.
        // This is exactly the order in which add_F713_1 writes a line.
        int[] aI_Record1 = new int[] { 1, 21, 20, 19, 18, 17, 16, 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 22 };

        for (int k = 0; k < aS_Record1.Length; k++)

        {

          string val = get_i(f, aI_Record1[k] - 1);

          if (!string.IsNullOrEmpty(val))

          {

            // For Дата_отказа and Дата_перевода the characters at positions 2 and 5 are dropped,
            // so dd.mm.yyyy becomes ddmmyyyy; add_pnt reverses this. Non-empty values need at
            // least six characters.
            if (k == 3 || k == 4) { val = val.Substring(0, 2) + val.Substring(3, 2) + val.Substring(6); }

            SetAtr(el, aS_Record1[k], val);

          }

        }

      }

    }

	

    /// <summary>
    /// Does the same as makeDataF713_1_v2 over 21 fields, without КодВалютыСуммы.
    /// </summary>
    private void makeDataF713_1(XmlElement r)

    {

      int j = seekFormLine("F713_1");

      for (int i = j; i < SolsavanStrings.Length; i++)

      {

        string f = get_s(i);

        if (isEndForm(f)) break;

        if (string.IsNullOrEmpty(get_i(f, 0))) break;



        XmlElement el = xml.CreateElement("Строки_1");

        r.AppendChild(el);



        string[] aS_Record1 = new string[] { "Номер_ПП", "Приз_ИНН", "Причина_невыплаты", "Дата_отказа", "Дата_перевода", 

		                                     "Код_валюты_ЦБ", "Ном_стоимость", "ISIN", "Рег_номер_ЦБ", "ИНН_ТИН_эмитента", 

                                             "Код_страны_эмитента", "ОГРН_эмитента", "Наимен_эмитента", "Тип_ЦБ", "Приз_ном_держ",

                                             "ИНН_ТИН_держателя", "Счет_депо", "Код_страны_держателя", "ОГРН_держателя", "Наимен_держателя",

                                             "Сумма_передачи"};

        int[] aI_Record1 = new int[] { 1, 21, 20, 19, 18, 17, 16, 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

        for (int k = 0; k < aS_Record1.Length; k++)

        {

          string val = get_i(f, aI_Record1[k] - 1);

          if (!string.IsNullOrEmpty(val))

          {

            if (k == 3 || k == 4) { val = val.Substring(0, 2) + val.Substring(3, 2) + val.Substring(6); }

            SetAtr(el, aS_Record1[k], val);

          }

        }

      }

    }



    /// <summary>
    /// Unlike section 1, an empty field 0 does not stop reading here. Every line up to the end of
    /// the form produces a Строки_2 element.
    /// </summary>
    private void makeDataF713_2(XmlElement r)

    {

      int j = seekFormLine("F713_2");

      for (int i = j; i < SolsavanStrings.Length; i++)

      {

        string f = get_s(i); if (isEndForm(f)) break;



        XmlElement el = xml.CreateElement("Строки_2");

        r.AppendChild(el);



        string[] aS_Record1 = new string[] {  "Номер_ПП", "Код_валюты_ЦБ", "Ном_стоимость", "ISIN", "Рег_номер_ЦБ", 

		                                      "Приз_ИНН", "ИНН_ТИН_эмитента", "Код_страны_эмитента", "ОГРН_эмитента", "Наимен_эмитента",

                                              "Тип_ЦБ", "Приз_ном_держ", "ИНН_ТИН_держателя", "Счет_депо", "Код_страны_держателя", 

                                              "ОГРН_держателя", "Наимен_держателя", "Дата_ответа", "Причина_неисполнения", 

                                              "Способ_направления", "Дата_направления_запроса", "Дата_поступления_запроса",

                                              "Основание", "Дата_Списка", "Колич_ЦБ"};

        // Same 1-based scheme as section 1. For example, Колич_ЦБ is field 2, Дата_Списка is field
        // 18, Дата_ответа is field 24 and Приз_ИНН is field 25, matching the order add_F713_2
        // writes.
        int[] aI_Record1 = new int[] { 1, 17, 16, 15, 14, 25, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 24, 23, 22, 21, 20, 19, 18, 2 };

        for (int k = 0; k < aS_Record1.Length; k++)

        {

          string val = get_i(f, aI_Record1[k] - 1);

          if (!string.IsNullOrEmpty(val))

          {

            // "нет данных" in any letter case is stored as "-"; add_F713_2 turns "-" back into
            // lowercase "нет данных".
            if (aS_Record1[k] == "Причина_неисполнения" && val.ToUpper() == "НЕТ ДАННЫХ") { val = "-"; }

            // These k values are Дата_ответа, Дата_направления_запроса, Дата_поступления_запроса
            // and Дата_Списка. The dots are removed as in section 1.
            if (k == 17 || k == 20 || k == 21 || k == 23)

            { val = val.Substring(0, 2) + val.Substring(3, 2) + val.Substring(6); }

            SetAtr(el, aS_Record1[k], val);

          }

        }

      }

    }

	

    /// <summary>
    /// Each line overwrites s_ret, so the result is field n of the last F713_02 line. It is empty
    /// when the form has no lines.
    /// </summary>
    private string getDataF713_02(int n)

    {

      string s_ret = string.Empty;

      int j = seekFormLine("F713_02");

      for (int i = j; i < SolsavanStrings.Length; i++)

      {

        string f = get_s(i); if (isEndForm(f)) break;

        s_ret = get_i(f, n);

      }

      return s_ret;

    }





    /// <summary>
    /// Each FTX line loses its first and last character and is appended after a space. For example,
    /// lines "[ab]" and "[cd]" give " ab cd", so any non-empty result begins with a space. Each
    /// line needs at least two characters.
    /// </summary>
    private string getDataF713_FTX()

    {

      string s_ret = string.Empty;

      int j = seekFormLine("FTX");

      for (int i = j; i < SolsavanStrings.Length; i++)

      {

        string f = get_s(i); if (isEndForm(f)) break;

        s_ret += " " + f.Substring(1, f.Length - 2);

      }

      return s_ret;

    }



    public override string GetSolsavanCode(string sXml)
    {

      string fd = "KCT";

      return fd;

    }



    /// <summary>
    /// Builds forms in the order F713_01, F713_02, F713_1, F713_2. Any exception is rethrown as a
    /// new Exception carrying only the original message after a fixed prefix.
    /// </summary>
    public override void makeSolsavanForm()

    {

      string[] aForms = new string[] { "F713_01", "F713_02", "F713_1", "F713_2" };

      try

      {

        XmlNode dat = xml.GetElementsByTagName("ДанныеОтчета")[0];

        // With no ДанныеОтчета, a single F713_02 form holding the НетДанных code is produced and
        // nothing else.
        if (dat == null)

        {

          // нет данных: код непредставления в F713_02

          SolsavanForm dat02 = new SolsavanForm("F713_02");

          dat02.addLine(new SolsavanLine(nvl(xml.GetElementsByTagName("НетДанных")[0], "КодНепредставления")));

          rep.AddForm(dat02);

          return;

        }

        // An ДанныеОтчета with no children yields no forms at all.
        if (dat.ChildNodes.Count == 0) return;

        if (vermeta == "urn:cbr-ru:rep0409713:v2.0.4.5")

        {

          // F713_01 has no case in this switch, so an F713_01 form with no lines is still added.
          // The F713_02 line starts with an empty field, and the НетДанных code is appended only
          // when that element exists.
          foreach (string sForm in aForms)

          {

            SolsavanForm dat713 = new SolsavanForm(sForm);

            switch (sForm)

            {

              case "F713_02":

                {

                  string sNoData = string.Empty;

                  XmlNode datNeD = xml.GetElementsByTagName("НетДанных")[0];

                  if (datNeD != null) sNoData = nvl(datNeD, "КодНепредставления");

                  SolsavanLine lines02 = new SolsavanLine(""); if (!string.IsNullOrEmpty(sNoData)) lines02.Add(sNoData);

                  dat713.addLine(lines02); break;

                }

              case "F713_1": add_F713_1(dat713, dat); break;

              case "F713_2": add_F713_2(dat713, dat); break;

            }



            rep.AddForm(dat713);

          }

        }

        else

        {

          foreach (string sForm in aForms)

          {

            SolsavanForm dat713 = new SolsavanForm(sForm);

            switch (sForm)

            {

              case "F713_01": add_F713_01(dat713, dat); break;

              case "F713_02":

                {

                  // Field 0 comes from a КодНепредставления attribute on ДанныеОтчета itself. The
                  // НетДанных code, if that element exists, follows as field 1.
                  string[] sTMP = new string[] { string.Empty, string.Empty };

                  sTMP[0] = nvl(dat, "КодНепредставления");

                  XmlNode datNeD = xml.GetElementsByTagName("НетДанных")[0];

                  if (datNeD != null) sTMP[1] = nvl(datNeD, "КодНепредставления");

                  SolsavanLine lines02 = new SolsavanLine(sTMP[0]); if (!string.IsNullOrEmpty(sTMP[1])) lines02.Add(sTMP[1]);

                  dat713.addLine(lines02); break;

                }

              case "F713_1": add_F713_1(dat713, dat); break;

              case "F713_2": add_F713_2(dat713, dat); break;

            }



            rep.AddForm(dat713);

          }

        }

      }

      catch (Exception er)

      {

        throw new Exception("Ошибка формирования отчета Solsavan : \n" + er.Message);

      }

    }



    /// <summary>
    /// Writes ten-field lines whose positions makeDataF713_0 reads back. A licence line is
    /// Номер_ПП, НомЛиц, three empties, two more empties, "L", "1", "1", empty. A СаморегОрг line
    /// is three empties, Номер_ПП, date, Наименование, "S", "2", "1", empty.
    /// </summary>
    private void add_F713_01(SolsavanForm dat713, XmlNode dat)

    {

      XmlNode datLic = dat["Лицензия"];

      for (int i = 0; datLic != null && i < datLic.ChildNodes.Count; i++)

      {

        XmlNode n = datLic.ChildNodes[i];

        string[] aS = new string[] { "Номер_ПП", "НомЛиц" };

        string[] aV = new string[aS.Length];

        for (int k = 0; k < aS.Length; k++)

        {

          aV[k] = nvl(n, aS[k]);

          if (k == 2) aV[k] = CnvDisDateToStrDate(aV[k]);

        }

        SolsavanLine lines01 = new SolsavanLine(aV[0], aV[1], string.Empty); line_ap_add_empty(lines01, 3);

        line_ap_add_3(lines01, "L", "1", "1");

        lines01.Add(string.Empty);

        dat713.addLine(lines01);

      }



      datLic = null;

      datLic = dat["СаморегОрг"];

      for (int i = 0; datLic != null && i < datLic.ChildNodes.Count; i++)

      {

        XmlNode n = datLic.ChildNodes[i];

        string[] aS = new string[] { "Номер_ПП", "Наименование", "ДатаВступления" };

        string[] aV = new string[aS.Length];

        for (int k = 0; k < aS.Length; k++)

        {

          aV[k] = nvl(n, aS[k]);

          // In this loop k==2 is ДатаВступления, so the date is converted back to the Solsavan
          // form.
          if (k == 2) aV[k] = CnvDisDateToStrDate(aV[k]);

        }

        SolsavanLine lines01 = new SolsavanLine(string.Empty, string.Empty, string.Empty);

        line_ap_add_3(lines01, aV[0], aV[2], aV[1]); line_ap_add_3(lines01, "S", "2", "1");

        lines01.Add(string.Empty);

        dat713.addLine(lines01);

      }



    }





    private void add_F713_1(SolsavanForm dat713, XmlNode dat)

    {

      string[] aS = new string[] { "Номер_ПП", "Сумма_передачи", "Наимен_держателя", "ОГРН_держателя", "Код_страны_держателя", 

      "Счет_депо", "ИНН_ТИН_держателя", "Приз_ном_держ", "Тип_ЦБ", "Наимен_эмитента", "ОГРН_эмитента", "Код_страны_эмитента", 

      "ИНН_ТИН_эмитента", "Рег_номер_ЦБ", "ISIN", "Ном_стоимость", "Код_валюты_ЦБ", "Дата_перевода", "Дата_отказа", "Причина_невыплаты", 

      "Приз_ИНН" };

      if (vermeta == "urn:cbr-ru:rep0409713:v2.0.4.5")

      {

        aS = new string[] { "Номер_ПП", "Сумма_передачи", "Наимен_держателя", "ОГРН_держателя", "Код_страны_держателя", 

      "Счет_депо", "ИНН_ТИН_держателя", "Приз_ном_держ", "Тип_ЦБ", "Наимен_эмитента", "ОГРН_эмитента", "Код_страны_эмитента", 

      "ИНН_ТИН_эмитента", "Рег_номер_ЦБ", "ISIN", "Ном_стоимость", "Код_валюты_ЦБ", "Дата_перевода", "Дата_отказа", "Причина_невыплаты", 

      "Приз_ИНН" , "КодВалютыСуммы"};

      }

      string[] aV = new string[aS.Length];

      XmlNode dat712 = dat["Раздел_1"];

      if (dat712 != null)

      {

        for (int i = 0; i < dat712.ChildNodes.Count; i++)

        {

          XmlNode n = dat712.ChildNodes[i];

          SolsavanLine lines01 = new SolsavanLine();

          for (int k = 0; k < aS.Length; k++)

          {

            aV[k] = nvl(n, aS[k]);

            // Positions 17 and 18 are Дата_перевода and Дата_отказа. Non-empty values get their
            // dots back through add_pnt.
            if (k == 17 || k == 18)

            {

              if (!string.IsNullOrEmpty(aV[k])) aV[k] = add_pnt(aV[k]);

            }



            lines01.Add(aV[k]);

          }

          dat713.addLine(lines01);

        }

      }

    }



    /// <summary>
    /// Inserts dots after the second and fourth characters, so ddmmyyyy becomes dd.mm.yyyy. The
    /// input needs at least four characters.
    /// </summary>
    private string add_pnt(string d)

    {

      string ret;

      string d0, d1, d2;

      d0 = d.Substring(0, 2);

      d1 = d.Substring(2, 2);

      d2 = d.Substring(4);

      ret = d0 + "." + d1 + "." + d2;

      return ret;

    }





    /// <summary>
    /// Writes 25 fields in Solsavan order. Dates sit at 17 (Дата_Списка), 19, 20 and 23
    /// (Дата_ответа).
    /// </summary>
    private void add_F713_2(SolsavanForm dat713, XmlNode dat)

    {

      string[] aS = new string[] { "Номер_ПП", "Колич_ЦБ", "Наимен_держателя", "ОГРН_держателя", "Код_страны_держателя", 

      "Счет_депо", "ИНН_ТИН_держателя", "Приз_ном_держ", "Тип_ЦБ", "Наимен_эмитента", "ОГРН_эмитента", "Код_страны_эмитента", 

      "ИНН_ТИН_эмитента", "Рег_номер_ЦБ", "ISIN", "Ном_стоимость", "Код_валюты_ЦБ", "Дата_Списка", "Основание", 

      "Дата_поступления_запроса", "Дата_направления_запроса", "Способ_направления", "Причина_неисполнения", "Дата_ответа", "Приз_ИНН" };

      string[] aV = new string[aS.Length];

      XmlNode dat712 = dat["Раздел_2"];

      if (dat712 != null)

      {

        for (int i = 0; i < dat712.ChildNodes.Count; i++)

        {

          XmlNode n = dat712.ChildNodes[i];

          SolsavanLine lines01 = new SolsavanLine();

          for (int k = 0; k < aS.Length; k++)

          {

            aV[k] = nvl(n, aS[k]);

            // Restores the "-" placeholder written by makeDataF713_2 to its text form.
            if ((aS[k] == "Причина_неисполнения") && (aV[k] == "-")) { aV[k] = "нет данных"; }

            if (k == 17 || k == 19 || k == 20 || k == 23)

            {

              if (!string.IsNullOrEmpty(aV[k])) aV[k] = add_pnt(aV[k]);

            }

            lines01.Add(aV[k]);

          }

          dat713.addLine(lines01);

        }

      }



    }





    private void line_ap_add_empty(SolsavanLine line_ap, int cnt)

    {

      for (int i = 0; i < cnt; i++) line_ap.Add(string.Empty);

    }



    private void line_ap_add_3(SolsavanLine line_ap, string s0, string s1, string s2)

    {

      line_ap.Add(s0); line_ap.Add(s1); line_ap.Add(s2);

    }



    /// <summary>
    /// An index outside SolsavanStrings yields an empty string instead of an exception, so the
    /// reading loops see an overrun as an empty line.
    /// </summary>
    private string get_s(int i)

    {

      string f;

      try

      {

        f = SolsavanStrings[i];

      }

      catch

      {

        f = string.Empty;

      }

      return f;

    }



    /// <summary>
    /// Any failure in getFieldComma, such as a missing field, yields an empty string. SetAtr then
    /// omits the attribute.
    /// </summary>
    private string get_i(string s, int i)

    {

      string v;

      try

      {

        v = getFieldComma(s, i);

      }

      catch

      {

        v = string.Empty;

      }



      return v;

    }



    /// <summary>
    /// An attribute is written only when both its name and value are non-empty, so empty fields
    /// leave no trace in the XML.
    /// </summary>
    private void SetAtr(XmlElement el, string Name, string Val)

    {

      if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Val)) el.SetAttribute(Name, Val);

    }



  }

}
