/*
 * Turns a SOLSAVAN text into one XML document per "C103" record. ConvertToXmlLine splits the input
 * with GetSolsavanStrings and counts the C103 lines to size the result array. For each such line,
 * ProcessC103 builds a fresh C103 document in the shared xml field, and SaveCurrentFile then
 * writes it into the next free slot and clears xml. Any field error stops the whole conversion
 * with an exception.
 */
using System;
using System.Xml;
using System.Windows.Forms;

// Преобразование  из форматов SOLSAVAN в формат XML


namespace CnvSolsavanXml
{
internal class KcCnvKGP : KcConverter
 {
  // Блок информации о получении файла обработки

  private int GetC103BlockCnt()
   {
    int r = 0;

    for(int i=0; i < SolsavanStrings.Length; i++)
     {
      if(SolsavanStrings[i].StartsWith("\"C103\",\"") ){r++;}
     }
    return r;
   }//GetC103BlockCnt

//*************************************************

  private void SaveCurrentFile(string[] ol)
   {
    if(xml==null){return;}

    int i=0;

    for(; i < ol.Length; i++)
     {
      // Slots start as empty strings, so the first empty one is the next free slot. There is one
      // slot per C103 line and each save fills one, so three C103 lines are saved into slots 0, 1
      // and 2.
      if(ol[i]==""){break;}
     }
    ol[i] = SaveXmlToLine();
    ol[i] = removeXmlnsLine(ol[i]);

    // Cleared so that a later call with no new document returns at the null check and does not
    // save the same XML twice.
    xml = null;
   }//SaveCurrentFile

//*************************************************

  public override void ConvertToXmlLine(string[] inl, out string[] outl)
   {
    serr = "";

    GetSolsavanStrings(inl[0]);

    int cnt = GetC103BlockCnt();

    // With no C103 record the result is null rather than an empty array.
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

    for(int i=0; i < SolsavanStrings.Length; i++)
     {
      if(SolsavanStrings[i].StartsWith("\"C103\",\"") )
       {
        ProcessC103(SolsavanStrings[i]);

        SaveCurrentFile(r);//завершаем обработку очередного файла
       }
     }

    outl = r;
   }//ConvertToXmlLine

//*************************************************

  private void ProcessC103(string s)
   {
    string[] sEd = new string[]{	//Реквизиты исходного файла
					"C103",
					"EDNo",
					"EDDate",
					"EDAuthor",
					"EDReceiver",
					"EDFileName",
					"AssetNum",
					"ProcessType"
				   };

    try{
       xml = new XmlDocument();
       createRoot( "C103", "urn:cbr-ru:edo:v1.0" );
       XmlElement root = xml.DocumentElement;

       //Реквизиты исходного файла
       for(int i=1; i < sEd.Length; i++)//первый элемент массива пропускаем
        {
         // Field 0 holds the tag "C103", so sEd[i] names the attribute for comma field i. An empty
         // field adds no attribute.
         string Ed = getFieldComma(s, i);
         if(Ed=="" ){continue;}

         if(sEd[i]=="EDDate")
          {
           Ed = dd_mm_yyyy_to_yyyy_mm_dd(Ed);
          }

         root.SetAttribute(sEd[i], Ed);

         if(sEd[i]=="EDFileName")
          {
           addOutFileName(Ed);
          }
        }
      }//try
     catch(Exception e)
      {
       serr += "\n" + e.Message;
      }

    // serr is cleared only when ConvertToXmlLine starts, so one failure makes this throw with
    // every message gathered so far, and the remaining records are not converted.
    if(serr!=""){throw new Exception(serr);}
   }//ProcessC103
 }//KcCnvKGP
}//namespace
