/*
 * Converts XML input into SOLSAVAN text by running an XSLT stylesheet, taken from the project
 * resources, over the first input string and passing the result through win2dos. The reverse
 * direction is not handled here, since ConvertToXmlLine always throws. The compiled stylesheet
 * sits in one static field shared by every instance and is built on first use.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using csdll.Properties;

namespace CnvSolsavanXml
{
    class KcCnvKRX : KcConverter
    {
        static XslCompiledTransform m_f410ToSolsavanXslt = null;

        /// <summary>
        /// Compiles the stylesheet on first access and returns the cached instance after that.
        /// </summary>
        static XslCompiledTransform F410ToSolsavanXslt
        {
            get
            {
                if (m_f410ToSolsavanXslt == null)
                {
                    m_f410ToSolsavanXslt = InitTransform(Resources.F410ToSolsavan);
                }
                return m_f410ToSolsavanXslt;
            }
        }

        private static XslCompiledTransform InitTransform(string str)
        {
            XsltSettings settings = new XsltSettings();
            // Lets msxsl:script blocks in the stylesheet be compiled and run.
            settings.EnableScript = true;

            XslCompiledTransform transform = new XslCompiledTransform();
            try
            {
                using (XmlReader xreader = XmlReader.Create(new StringReader(str)))
                {
                    transform.Load(xreader, settings, new XmlUrlResolver());
                }
            }
            catch
            {
                throw;
            }

            return transform;
        }

        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            throw new ArgumentNullException("inl", "Преобразования из SOLSAVAN в XML реализовано в CnvSolsavanXml2.dll.");
        }

        public override void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            // Only the first element of inl is used, and a null or empty value is rejected before
            // any parsing.
            if (string.IsNullOrEmpty(inl[0]))
            {
                throw new ArgumentNullException("inl", "Пустая входная строка");
            }
            string result = string.Empty;
            StringReader reader = new StringReader(inl[0]);
            StringWriter writer = new StringWriter();
            XmlReader xr = XmlReader.Create(reader);
            try 
            {
                // The whole first string is read as one XML document, and no XSLT arguments are
                // passed.
                F410ToSolsavanXslt.Transform(xr, null, writer);
                result = win2dos(writer.ToString());
            }
            catch (XsltException)
            {
                throw;
            }
            finally
            {
                writer.Dispose();
                reader.Dispose();
            }
            // The output is a single-element array.
            outl = new string[] { result };
        }
    }
}
