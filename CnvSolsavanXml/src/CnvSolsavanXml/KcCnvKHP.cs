/*
 * Turns a SOLSAVAN text into one XML document per "C104" record, together with the "LST" lines
 * that follow it. ConvertToXmlLine gathers a C104 line and its LST lines into a group. On reaching
 * the next C104 line or the end of input, it hands the group to ProcessC104, which fills the
 * shared xml field with a C104 root and one Block child per LST line. SaveCurrentFile then stores
 * that document in the next free result slot and clears xml. Lines of other kinds are ignored, and
 * any field error stops the whole conversion.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;

// Преобразование  из форматов SOLSAVAN в формат XML

namespace CnvSolsavanXml
{
internal class KcCnvKHP : KcConverter
 {
  // Блок информации о получении файла обработки

  private int GetC104BlockCnt()
   {
    int r = 0;

    for(int i=0; i < SolsavanStrings.Length; i++)
     {
      if(SolsavanStrings[i].StartsWith("\"C104\",\"") ){r++;}
     }
    return r;
   }//GetC104BlockCnt

//*************************************************

  private void SaveCurrentFile(string[] ol)
   {
    if(xml == null){return;}

    int i=0;
    for(; i < ol.Length; i++)
     {
      if(ol[i]==""){break;}
     }
    ol[i] = SaveXmlToLine();
    ol[i] = removeXmlnsLine(ol[i]);

    xml = null;
   }//SaveCurrentFile

//*************************************************

  public override void ConvertToXmlLine(string[] inl, out string[] outl)
   {
    serr = "";
    GetSolsavanStrings(inl[0]);

    int cnt = GetC104BlockCnt();

    // No C104 record gives a null result.
    if(cnt <= 0)
     {
      outl = null;
      return;
     }


    string[] r = new string[cnt];

    for(int i=0; i < cnt; i++)
     {
      r[i] = "";
     }

    outl = r;//если не переключиться на файл со вторым результатом, то первый не сохранится
    xml = null;

    List<string> Cx;	//список заголовка и блоков

    Cx = new List<string>();
    int C104orLSTcount = 0;

    for(int i=0; i < SolsavanStrings.Length; i++)
     {
      // A new C104 line closes the group gathered so far. The Cx.Count test keeps the first C104
      // line from flushing an empty group.
      if(SolsavanStrings[i].StartsWith("\"C104\",\"") && Cx.Count > 0)
       {
        ProcessC104(Cx.ToArray());

        SaveCurrentFile(r);//завершаем обработку очередного файла

        Cx = new List<string>();
       }

      if(SolsavanStrings[i].StartsWith("\"C104\",\"") || SolsavanStrings[i].StartsWith("\"LST\",\""))
       {
        Cx.Add(SolsavanStrings[i]);
	C104orLSTcount++;
       }
     }//for(int i=0; i < SolsavanStrings.Length; i++)

    // The last group has no following C104 line to close it, so it is flushed here. For example,
    // lines C104, LST, LST, C104, LST give groups of three and two lines, saved into slots 0 and
    // 1.
    if(Cx.Count > 0) {ProcessC104(Cx.ToArray() ); SaveCurrentFile(r);}

    outl = r;
   }//ConvertToXmlLine

//*************************************************

  private void ProcessC104(string[] s)
   {
    string[] sEd = new string[]{	//Реквизиты исходного файла
					"C104",
					"EDNo",
					"EDDate",
					"EDAuthor",
					"EDReceiver",
					"EDFileName",
                                        "RegID",
                                        "INN",
                                        "ChangeDate"
				   };

    // Positions match the comma fields of an LST line, and an empty name marks a field that is not
    // read. Only fields 9, 10 and 11 become the PropsName, CurrentValue and NewValue attributes.
    string[] sFl = new string[]{	//реквизиты строки списка
  					"LST",
					"",
				        "",
					"",
					"",
					"",
					"",
					"",
					"",
					"PropsName",
					"CurrentValue",
					"NewValue"
    				       };

    // An empty group builds no document, so xml stays null and SaveCurrentFile stores nothing.
    if(s.Length == 0){return;}

    try{
       XmlElement root;

       //Реквизиты исходного файла
       xml = new XmlDocument();
       createRoot( "C104", "urn:cbr-ru:edo:v1.0" );
       root = xml.DocumentElement;

       for(int i=1; i < sEd.Length; i++)//первый элемент массива пропускаем
        {
         // Header attributes come from the group's first line, with comma field i giving attribute
         // sEd[i]. Both date fields pass through dd_mm_yyyy_to_yyyy_mm_dd.
         string Ed = getFieldComma(s[0], i);
         if(Ed=="" ){continue;}

         if(sEd[i]=="EDDate" || sEd[i]=="ChangeDate")
          {
           Ed = dd_mm_yyyy_to_yyyy_mm_dd(Ed);
          }

         root.SetAttribute(sEd[i], Ed);

         if(sEd[i]=="EDFileName")
          {
           addOutFileName(Ed);
          }
        }

       for(int i=1; i < s.Length; i++)
        {
         // Each line after the first becomes one Block, appended in input order. An LST line whose
         // three named fields are all empty still yields a Block with no attributes.
         XmlElement Block = xml.CreateElement("Block");
         for(int fi=1; fi < sFl.Length; fi++)
          {
           if(sFl[fi]==""){continue;}

           string Reg = getFieldComma(s[i], fi);
           if(Reg==""){continue;}

           Block.SetAttribute( sFl[fi], Reg);
          }

         root.AppendChild(Block);
        }//for(int i=1; i < s.Length; i++)
      }//try
     catch(Exception e)
      {
       serr += "\n" + e.Message;
      }


    // Because serr is not cleared per group, one failure throws here with all gathered messages
    // and ends the conversion.
    if(serr!=""){throw new Exception(serr);}
   }//ProcessC104
 }//KcCnvKHP
}//namespace
