using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;

namespace CnvSolsavanXml
{
    class KcCnvKXM : KcConverter
    {

        #region Трансформация XSLT
        /// <summary>
        /// The stylesheet is compiled once, on first access to F258ToSolsavanXslt, and is then
        /// shared by all instances and calls.
        /// </summary>
        private static XslCompiledTransform m_f258ToSolsavanXslt;
        #region F258ToSolsavan
        private static XslCompiledTransform F258ToSolsavanXslt
        {
            get
            {
                if (m_f258ToSolsavanXslt == null)
                {
                    m_f258ToSolsavanXslt = InitTransform(csdll.Properties.Resources.F258ToSolsavan);
                }
                return m_f258ToSolsavanXslt;
            }
        }
        #endregion F258ToSolsavan
        /// <summary>
        /// Any load or compile error propagates to the caller. The cached field then stays null, so
        /// the next access tries again.
        /// </summary>
        private static XslCompiledTransform InitTransform(string str)
        {
            XsltSettings xsettings = new XsltSettings();
            // Script blocks in the stylesheet are allowed to compile and run.
            xsettings.EnableScript = true;
            XslCompiledTransform xslCompiledTransform = new XslCompiledTransform();
            try
            {
                using (XmlReader xreader = XmlReader.Create(new StringReader(str)))
                {
                    // The resolver serves any xsl:import or xsl:include in the embedded
                    // stylesheet.
                    xslCompiledTransform.Load(xreader, xsettings, new XmlUrlResolver());

                }
            }
            catch (Exception)
            {
                throw;
            }
            return xslCompiledTransform;
        }
        #endregion Трансформация XSLT

        /// <summary>
        /// Метод для конвертации кода SOLSAVAN в код XML файла.
        /// Пока не реализован.
        /// </summary>
        /// <param name="inl">
        /// Строка с содержимым файла в формате SOLSAVAN
        /// </param>
        /// <param name="outl">
        /// Строка с содержимым файла в формате XML
        /// </param>
        /// Был создан метод с такими параметрами, так как выходной файл 
        /// при конвертации в XML имеет кодировку UTF-8, поэтому было 
        /// невозможно записать его в выходной файл, так как все методы 
        /// записи строк в файл имет кодировку ANSI
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            // This class only handles the XML to SOLSAVAN direction; this method always throws.
            throw new ArgumentNullException("inl", "Преобразования из SOLSAVAN в XML реализовано в CnvSolsavanXml2.dll.");
        }

        /// <summary>
        /// Метод для конвертации кода XML в код SOLSAVAN файла.
        /// </summary>
        /// <param name="inl">
        /// Строка с содержимым файла в формате XML.
        /// </param>
        /// <param name="outl">
        /// Строка с содержимым файла в формате SOLSAVAN.
        /// </param>
        /// Был создан метод с такими параметрами, так как входной файл 
        /// при конвертации в SOLSAVAN имеет кодировку UTF-8, поэтому было 
        /// невозможно загрузить его как параметр, так как все методы для 
        /// загрузки файлов имеют кодировку ANSI.
        public override void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            // Only inl[0] is read, and a null or empty value is rejected before parsing.
            if (string.IsNullOrEmpty(inl[0]))
            {
                throw new ArgumentNullException("inl", "Пустая входная строка");
            }

            string xmlout = string.Empty;
            using (StringReader reader = new StringReader(inl[0]))
            using (StringWriter writer = new StringWriter())
            using (XmlReader xreader = XmlReader.Create(reader))
            {
                try
                {
                    // Трансформируем 
                    F258ToSolsavanXslt.Transform(xreader, null, writer);
                    // The stylesheet gets no arguments; its text output passes through win2dos
                    // before it is returned.
                    xmlout = win2dos(writer.ToString());
                }
                catch (XsltException)
                {
                    throw;
                }
            }

            // The output is always a single-element array.
            outl = new string[] { xmlout };
        }
    }
}
