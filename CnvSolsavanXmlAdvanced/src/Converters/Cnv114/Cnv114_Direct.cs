/*
 * Sets up the direct conversion for form 114 by registering a parser for each form name. Names
 * listed together, such as F114_R21 and F114_R22, share one parser instance through the array
 * overload of Add. CompleteDataElement then strips the attributes of DataForm.
 */
using CnvSolsavanXmlAdvanced.Converters.Cnv114.FormParser;
using CnvSolsavanXmlAdvanced.CommonData;
using CnvSolsavanXmlAdvanced.Extensions;
using CnvSolsavanXmlAdvanced.Services.LogService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv114
{
    internal sealed class Cnv114_Direct : ConverterDirect
    {
        public Cnv114_Direct(string outPutXmlFileName, string inputPutSolsavanFileName, ILog log)
        : base(outPutXmlFileName, inputPutSolsavanFileName, log)
        {

        }
        public override void CreateSpecialFormParsers()
        {
            FormParsers.Add("F114_R1", new F114_R1(CommonService));
            // Dictionary.Add throws on a repeated name, so each form name may be registered only
            // once.
            FormParsers.Add(new string[] { "F114_R21", "F114_R22" }, new F114_R2(CommonService));
            FormParsers.Add(new string[] { "F114_R31", "F114_R32", "F114_R33" }, new F114_R3(CommonService));
            FormParsers.Add("F114_R4", new F114_R4(CommonService));
            FormParsers.Add(new string[] { "F114_R51", "F114_R52" }, new F114_R5(CommonService));
            FormParsers.Add("F114_R6", new F114_R6(CommonService));
            FormParsers.Add("F114_SPR", new F114_SPR(CommonService));
        }
        internal override void CompleteDataElement()
        {
            DataForm.RemoveAttributes();
        }

    }
}
