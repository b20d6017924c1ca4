/*
 * Converts XML into SOLSAVAN text by running a stylesheet kept in the project's resources, and
 * always throws for the reverse direction. The compiled stylesheet sits in a static field that the
 * property fills on first access and every later conversion reuses. ConvertFromXmlLine transforms
 * only the first input string, passes the output through win2dos and returns it as a one-element
 * array.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.IO;

namespace CnvSolsavanXml
{
    class KcCnvKGL : KcConverter
    {
        static XslCompiledTransform m_fBICSWToSolsavanXslt;

        static XslCompiledTransform FBICSWToSolsavanXslt
        {
            get
            {
                // The stylesheet is compiled only on the first access; later calls return the same
                // instance.
                if (m_fBICSWToSolsavanXslt == null)
                {
                    m_fBICSWToSolsavanXslt = InitTransform(csdll.Properties.Resources.FBICSWToSolsavan);
                }
                return m_fBICSWToSolsavanXslt;
            }
        }

        static XslCompiledTransform InitTransform(string str)
        {
            // compile the stylesheet
            XsltSettings xsltSettingsTrustedXslt = new XsltSettings();
            // This lets the stylesheet contain embedded script blocks, which are rejected when the
            // setting is off.
            xsltSettingsTrustedXslt.EnableScript = true;
            XslCompiledTransform xslt = new XslCompiledTransform();
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(str)))
                {
                    // The resolver handles xsl:import and xsl:include references found while
                    // loading.
                    xslt.Load(reader, xsltSettingsTrustedXslt, new XmlUrlResolver());
                }
            }
            catch
            {
                throw;
            }
            return xslt;
        }

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            throw new ArgumentNullException("inl", "Преобразования из SOLSAVAN в XML реализовано в CnvSolsavanXml2.dll.");
        }

        public override void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            // Only the first element is read, and a null or empty string throws before any
            // transform runs.
            if (string.IsNullOrEmpty(inl[0])) throw new ArgumentNullException("inl", "Пустая входная строка");
            string strout = string.Empty;
            using (StringReader srin = new StringReader(inl[0]))
            {
                using (StringWriter swresult = new StringWriter())
                {
                    XmlReader xrin = XmlReader.Create(srin);

                    try
                    {
                        // A null argument list means the stylesheet receives no parameters.
                        FBICSWToSolsavanXslt.Transform(xrin, null, swresult);
                        strout = win2dos(swresult.ToString());
                    }
                    catch (XsltException)
                    {
                        throw;
                    }
                }
            }
            outl = new string[] {strout};
        }
    }
}
