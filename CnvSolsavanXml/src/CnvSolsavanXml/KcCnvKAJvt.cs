using System;
using System.Xml;
using System.Xml.Xsl;

namespace CnvSolsavanXml
{
    class KcCnvKAJvt : KcConverter
    {
        #region Преобразования "из XML в Solsavan" Для #13 УКАЗа: Для #14 реализовано в CnvSolsavanXml2.vt
        // Трансформация строки XML в SOLSAVAN(см csdll\Resources\FP1ToSolsavan.xslt)
        static XslCompiledTransform m_fup1ToSolsavanXslt;
        static XslCompiledTransform FUP1ToSolsavanXslt
        {
            get
            {
                {
                    if (KcCnvKAJvt.m_fup1ToSolsavanXslt == null)
                        KcCnvKAJvt.m_fup1ToSolsavanXslt = InitTransform(csdll.Properties.Resources.FUP1ToSolsavan);
                    return KcCnvKAJvt.m_fup1ToSolsavanXslt;
                }
            }
        }

        static XslCompiledTransform InitTransform(string str)
        {
            XsltSettings settings = new XsltSettings();
            settings.EnableScript = true; // включаем разрешение для обработки расширения на языке Script
            XslCompiledTransform xslt = new XslCompiledTransform();
            try
            {
                using (XmlReader xslReader = XmlReader.Create(new System.IO.StringReader(str)))
                {
                    xslt.Load(xslReader, settings, new XmlUrlResolver());
                }
            }
            catch { throw; }
            return xslt;
        }

        /// <summary>
        /// Преобразование из SOLSAVAN в XML в данном классе не выполняется
        /// (реализовано в CnvSolsavanXml2.dll)
        /// </summary>
        /// <param name="inl"></param>
        /// <param name="outl"></param>
        public override void ConvertToXmlLine(string[] inl, out string[] outl)
        {
            throw new ArgumentNullException("inl", "Преобразования из SOLSAVAN в XML реализовано в CnvSolsavanXml2.dll.");
        }
        /// <summary>
        /// Преобразование внутреннего XML в SOLSAVAN
        /// использует ресурсный XSLT csdll\Resources\FUP1ToSolsavan.xslt
        /// </summary>
        /// <param name="inl">XML (доменная область бизнес-данных целевой отчетно-статистической формы)</param>
        /// <param name="outl">SOLSAVAN-файл ОС</param>
        public override void ConvertFromXmlLine(string[] inl, out string[] outl)
        {
            // доменная область бизнес-данных
            string xmlIn = inl[0];
            if (String.IsNullOrEmpty(xmlIn))
                throw new ArgumentNullException("inl", "Пустая входная строка");

            string solsavanFileAsXml = string.Empty; // клико-файл в строковом представлении

            using (System.IO.StringReader sr = new System.IO.StringReader(xmlIn)) // доменная область бизнес-данных
            {
                using (System.IO.StringWriter sw = new System.IO.StringWriter()) // клико-файл
                {
                    using (XmlReader xr = XmlReader.Create(sr))
                    {
                        try
                        {
                            // Трансформация KлиkoXML -> SOLSAVAN - выполяется с ресурсным XSLT
                            KcCnvKAJvt.FUP1ToSolsavanXslt.Transform(xr, null, sw);

                            solsavanFileAsXml = win2dos(sw.ToString());
                        }
                        catch (XsltException) { throw; }
                    }
                }
            }

            outl = new string[1] { solsavanFileAsXml };
        }
        #endregion

    }
}
