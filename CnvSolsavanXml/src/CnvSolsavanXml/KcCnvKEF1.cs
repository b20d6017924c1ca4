/*
 * Converts one XML line into output text by running it through a stylesheet loaded from a
 * resource. The stylesheet is compiled on first use and cached in a static field shared by all
 * instances. The reverse direction is not done here and always throws.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;

namespace CnvSolsavanXml
{
	internal class KcCnvKEF1 : KcConverter
	{
		private static XslCompiledTransform m_f801ToSolsavanXslt;
		private static XslCompiledTransform F801ToSolsavanXslt
		{
			get
			{
				// The transform is compiled on first access, and later calls reuse the same
				// compiled instance.
				if (m_f801ToSolsavanXslt == null)
				{
					m_f801ToSolsavanXslt = InitTransform(csdll.Properties.Resources.F801ToSolsavan);
				}
				return m_f801ToSolsavanXslt;
			}
		}

		private static XslCompiledTransform InitTransform(string str)
		{
			XsltSettings xsltSettings = new XsltSettings();
			// Lets the stylesheet's embedded script blocks be compiled and run.
			xsltSettings.EnableScript = true;

			XslCompiledTransform transform = new XslCompiledTransform();
			try
			{
				using (XmlReader stylesheetReader = XmlReader.Create(new StringReader(str)))
				{
					transform.Load(stylesheetReader, xsltSettings, new XmlUrlResolver());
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
			// Only the first element is read. A null or empty first entry is rejected before any
			// parsing, and an empty array fails on the index.
			if (string.IsNullOrEmpty(inl[0]))
			{
				throw new ArgumentNullException("inl", "Пустая входная строка");
			}
			
			string s = string.Empty;
			StringReader xmlSR = new StringReader(inl[0]);
			StringWriter txtSW = new StringWriter();
			XmlReader r = XmlReader.Create(xmlSR);
			try
			{
				// The stylesheet gets no arguments. Its text output collects in the writer and is
				// then passed through win2dos.
				F801ToSolsavanXslt.Transform(r, null, txtSW);
				s = win2dos(txtSW.ToString());
			}
			catch (XsltException)
			{
				throw;
			}
			finally
			{
				txtSW.Dispose();
				xmlSR.Dispose();
			}
			// The output is always a single-element array.
			outl = new string[] { s };
		}
	}
}
