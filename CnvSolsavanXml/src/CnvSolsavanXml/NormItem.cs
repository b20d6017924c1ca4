/*
 * Builds a short index string from a code, a category text and a number, joined as number, then a
 * one-letter category code, then the code.
 */
using System;

namespace CnvSolsavanXml
{
    public class NormItem
    {
        private string fn_code;
        private string fn_cgy_tp;
        private string fn_tp_num;

        public NormItem(string fc, string ft, string fn)
        {
            fn_code = fc;
            fn_cgy_tp = ft;
            fn_tp_num = fn;
        }
        /// <summary>
        /// With all fields empty, the index is just "X".
        /// </summary>
        public NormItem()
        {
            fn_code = "";
            fn_cgy_tp = "";
            fn_tp_num = "";
        }

        /// <summary>
        /// For example, fn "12", ft "нко" and fc "345" give "12N345". Matching ignores case through
        /// ToUpper, any category text not listed yields "X", and a null ft throws.
        /// </summary>
        public static string getInd(string fc, string ft, string fn)
        {
            string fn_tp = "X";
            switch (ft.ToUpper())
            { 
            case "БАНКОВСКАЯ КО":
                fn_tp = "B";
                break;
            case "БАНК С БАЗОВОЙ ЛИЦЕНЗИЕЙ":
                fn_tp = "Z";
                break;
            case "НКО":
            case "РАСЧЕТНАЯ НКО":
                fn_tp = "N";
                break;
            case "ПЛАТЕЖНАЯ НКО":
                fn_tp = "P";
                break;
            }
            return fn + fn_tp + fc;
        }

        public string getInd()
        {
            // The fields are passed in the order code, category, number, which getInd then
            // rearranges into number, category letter, code.
            return getInd(fn_code, fn_cgy_tp, fn_tp_num);
        }
    }
}
