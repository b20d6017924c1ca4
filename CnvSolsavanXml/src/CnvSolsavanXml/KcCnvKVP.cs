/*
 * Converts XML back to Solsavan text with an XSLT stylesheet stored in the resources. The
 * stylesheet is compiled on first use and cached in a static field shared by all instances.
 * ConvertFromXmlLine transforms the first input string and passes the result through win2dos. The
 * Solsavan-to-XML direction always throws.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Windows.Forms;
using csdll.Properties;

namespace CnvSolsavanXml
{
    /// <summary>
    /// xml to solsavan.
    /// </summary>
    internal class KcCnvKVP : KcConverter
    {

        /// <summary>
        /// Хранилище загруженной xslt-таблицы, для пересчета Xml-файла. 
        /// </summary>
        private static XslCompiledTransform m_f025ToSolsavanXslt;

        /// <summary>
        /// Свойство, возвращающее xslt таблицу пересчета кода xml-файла в CN-формат. 
        /// </summary>
        private static XslCompiledTransform 
        F025ToSolsavanXslt
        {
            get
            {
                // Compiles the stylesheet on first access; later calls reuse the cached transform.
                if (m_f025ToSolsavanXslt == null)
                {
                    m_f025ToSolsavanXslt = InitTransform(Resources.F025ToSolsavan);
                }
                return m_f025ToSolsavanXslt;
            }
        }

        /// <summary>
        /// Parses the string as XML and compiles it with scripts enabled; the XmlUrlResolver
        /// resolves stylesheet imports and includes. The reader is closed whether or not Load
        /// fails, and any exception propagates.
        /// </summary>
        private static XslCompiledTransform InitTransform(string str)
        {
            XsltSettings outputXsltSettings = new XsltSettings();
            outputXsltSettings.EnableScript = true;
            XslCompiledTransform tf = new XslCompiledTransform();
            XmlReader rd = null;
            try
            {
                rd = XmlReader.Create(new StringReader(str));
                tf.Load(rd, outputXsltSettings, new XmlUrlResolver());
            }
            catch
            {
                throw;
            }
            finally
            {
                if (rd != null)
                    rd.Close();
            }
            return tf;
        }

      

        /// <summary>
        /// XML из кода Solsavan
        /// </summary>
        /// <param name="inl"> Solsavan код</param>
        /// <param name="outl"> XML код</param>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // Always throws; the message names the library that does this conversion.
            throw new ArgumentNullException("inl", "Преобразования из SOLSAVAN в XML реализовано в CnvSolsavanXml2.dll.");
        }

        /// <summary>
        /// КОд solsavan из XML
        /// </summary>
        /// <param name="inl"> XML код</param>
        /// <param name="outl">Solsavan код</param>
        public override void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            // Only inl[0] is used; a null or empty string is rejected before any parsing.
            if (string.IsNullOrEmpty(inl[0]))
                throw new ArgumentNullException("inl", "Пустая входная строка");

            string result = string.Empty;
            
            using (StringReader inStrReader = new StringReader(inl[0]))
            using (StringWriter outStrWriter = new StringWriter())
            using (XmlReader xmlRd = XmlReader.Create(inStrReader))
            {
                try
                {
                    // Runs with no XSLT arguments. An XsltException is rethrown unchanged, and the
                    // using blocks still dispose the readers and writer.
                    F025ToSolsavanXslt.Transform(xmlRd, null, outStrWriter);
                    result = win2dos(outStrWriter.ToString());
                }
                catch (XsltException)
                {
                    throw;
                }
            }
            // The result is always a single-element array.
            outl = new string[] { result };
        }
    }
}
