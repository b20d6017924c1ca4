/*
 * Converts form XML to the line-based text by applying the embedded XSLT resource F401ToSolsavan
 * and passing the result through win2dos. The stylesheet is compiled on first use and kept in a
 * static field that all instances share. The opposite direction always throws and names another
 * library.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.IO;

namespace CnvSolsavanXml
{
    class KcCnvKDD : KcConverter
    {
        private static XslCompiledTransform m_f401ToSolsavanXslt;

        /// <summary>
        /// Compiles the stylesheet on first access and returns the cached instance after that.
        /// </summary>
        private static XslCompiledTransform F401ToSolsavanXslt
        {
            get
            {
                if (m_f401ToSolsavanXslt == null)
                {
                    m_f401ToSolsavanXslt = InitTransform(csdll.Properties.Resources.F401ToSolsavan);
                }
                return m_f401ToSolsavanXslt;
            }
        }

        private static XslCompiledTransform InitTransform(string str)
        {
            XsltSettings settings = new XsltSettings();
            // Script blocks in the stylesheet are allowed, and the XmlUrlResolver resolves any
            // imports or includes it references.
            settings.EnableScript = true;

            XslCompiledTransform transform = new XslCompiledTransform();

            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(str)))
                {
                    transform.Load(reader, settings, new XmlUrlResolver());
                }
            }
            catch { throw; }
            return transform;
        }

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // Always throws, whatever the input.
            throw new ArgumentNullException(
                "inl",
                "Преобразования из SOLSAVAN в XML реализовано в CnvSolsavanXml2.dll.");
        }

        public override void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            // A null or empty first element is rejected before any parsing starts.
            if (string.IsNullOrEmpty(inl[0])) { throw new ArgumentNullException("inl", "Пустая входная строка"); }
            string output = string.Empty;

            StringReader xmlSR = new StringReader(inl[0]);
            StringWriter outKl = new StringWriter();
            XmlReader xmlFile = XmlReader.Create(xmlSR);
            try
            {
                // No XSLT argument list is passed, and the whole result is buffered in memory
                // before win2dos converts it.
                F401ToSolsavanXslt.Transform(xmlFile, null, outKl);
                output = win2dos(outKl.ToString());
            }
            catch (XsltException) { throw; }
            finally
            {
                outKl.Dispose();
                xmlSR.Dispose();
            }

            outl = new string[] { output };
        }
    }
}
