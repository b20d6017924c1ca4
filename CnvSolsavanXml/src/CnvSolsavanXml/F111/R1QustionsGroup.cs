/*
 * Mutable holder that pairs a name with settings, an XML node and a string callback; the
 * constructor sets only the name.
 */
using System.Windows.Forms;
using System.Xml;

namespace CnvSolsavanXml.F111
{
    public class R1QustionsGroup
    {
        public string EdiName;
        public string QuestionNumbers;
        public bool Mandatory;
        public System.Xml.XmlNode Extension;
        public int TypePosition;
        public ReadExtension extMethod;

        public R1QustionsGroup(string ediName)
        {
            EdiName = ediName;
            // Starts empty rather than null.
            QuestionNumbers = "";
        }
    }
}
