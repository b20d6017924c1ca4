/*
 * Declares a callback type that takes one string and returns nothing.
 */
using Teldara.OutPut;
using CnvSolsavanXml.vConvUtils;
using Teldara.vCnvUtil.CodeString;
using CnvSolsavanXml.vConvUtils.DebugMessages;
using Teldara.vCnvUtil;


namespace CnvSolsavanXml.F111
{
    public delegate void ReadExtension(string s);

}
