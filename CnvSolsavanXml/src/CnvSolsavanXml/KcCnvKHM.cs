using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using csdll.Properties;

// Преобразование  из форматов SOLSAVAN в формат XML

namespace CnvSolsavanXml
{
internal class KcCnvKHM : KcConverter
 {
  /// <summary>
  /// Compiled once on first use and shared by all instances.
  /// </summary>
  private static XslCompiledTransform m_f257ToSolsavanXslt;

  private static XslCompiledTransform F257ToSolsavanXslt
   {
    // If the XslCompiledTransform object does not already exist, create
    // and load it from the XSLT resource.
    get {if (m_f257ToSolsavanXslt == null){m_f257ToSolsavanXslt = InitTransform(Resources.F257ToSolsavan);} return m_f257ToSolsavanXslt;}    
   }//F257ToSolsavanXslt

  // The InitTransform function creates an XslCompiledTransform
  // object, reads the XSLT text, and loads it in the transform.
  private static XslCompiledTransform InitTransform(string str)
   {
    XsltSettings s = new XsltSettings();
    // Lets script blocks in the stylesheet compile, and XmlUrlResolver resolves its external
    // references.
    s.EnableScript = true;
    XslCompiledTransform xslt = new XslCompiledTransform();

    try{
	using(XmlReader xr = XmlReader.Create(new StringReader(str)))
	 {
	  xslt.Load(xr, s, new XmlUrlResolver());
	 }
       }
    catch{throw;}
  
    return xslt;
   }//InitTransform

//********************************************************

  public override void ConvertToXmlLine(string[] inl, out string[] outl)
   {
    // Always throws; this class handles only the XML to SOLSAVAN direction.
    throw new ArgumentNullException("inl", "Преобразования из SOLSAVAN в XML реализовано в CnvSolsavanXml2.dll.");
   }//ConvertToXmlLine

//********************************************************

  public override void ConvertFromXmlLine(string[] inl, out string[] outl)
   {
    // Only inl[0] is read; other elements are ignored.
    if(String.IsNullOrEmpty(inl[0])){throw new ArgumentNullException("inl", "Пустая входная строка");}

    string sResult = string.Empty;
    using(StringReader sr = new StringReader(inl[0]))
     {
      using(StringWriter sw = new StringWriter())
       {
        using(XmlReader xr = XmlReader.Create(sr))
         {
          try{
	      F257ToSolsavanXslt.Transform(xr, null, sw);
	      // The transform output is passed through win2dos before it is returned.
	      sResult = win2dos(sw.ToString());
             }
	  catch(XsltException)
	   {
	    throw;
	   }
         }//using(XmlReader xr)
       }//using(StringWriter sw)
     }//using(StringReader sr)

    outl = new string[]{sResult};
   }//ConvertFromXmlLine
 }//KcCnvKHM
}//namespace
