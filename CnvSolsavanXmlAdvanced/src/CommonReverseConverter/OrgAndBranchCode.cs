/*
 * Splits an organization code at its first slash into an organization part and a branch part. The
 * split is recomputed on every read of the property.
 */
using System;

namespace CnvSolsavanXmlAdvanced.CommonReverseConverter
{
    internal sealed class OrgAndBranchCode
    {
        internal Tuple<string, string> OrganizationAndBranchCode
        {
            get
            {
                var indexOfSlash = organizationCode.IndexOf('/');

                Tuple<string, string> result;
                // For example, "1234/56" gives ("1234", "56"), "1234/" gives ("1234", ""), and a
                // code without a slash is returned whole with an empty branch.
                if (indexOfSlash != -1)
                    result = new Tuple<string, string>(
                        organizationCode.Substring(0, indexOfSlash), organizationCode.Substring(indexOfSlash + 1));
                else
                    result = new Tuple<string, string>(organizationCode, "");

                return result;
            }
        }

        private readonly string organizationCode;

        internal OrgAndBranchCode(string organizationCode)
        {
            this.organizationCode = organizationCode;
        }
    }
}
