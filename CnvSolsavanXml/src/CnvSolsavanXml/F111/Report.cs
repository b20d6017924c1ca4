/*
 * The constructor keeps the converter, sets dataRoot via SetUniqueNode under Root, then creates r1
 * with this report; ProcessR1Line forwards each line to r1.
 */
using System.Windows.Forms;
using System.Xml;
using CnvSolsavanXml.vConvUtils;

namespace CnvSolsavanXml.F111
{
        public class Report : mpsoReport
    {
        private KcConverter _cnv;
        private XmlNode dataRoot;
        private R1 r1;

        public XmlNode DataRoot
        {
            get { return this.dataRoot; }
        }
 
        public Report(ref XmlDocument xml, KcConverter cnv)
            : base(ref xml)
        {
            _cnv = cnv;
            dataRoot = SetUniqueNode(Root, "Данные111");
            r1 = new R1(this);
        }

        public bool processDocuments()
        {
            // Always returns false.
            return false;
        }

        /// <summary>
        /// The form name argument is not used.
        /// </summary>
        public void ProcessR1Line(string aLine, string solsavanFormName)
        {
           r1.ProcessLine(aLine);
        }
    }
}
