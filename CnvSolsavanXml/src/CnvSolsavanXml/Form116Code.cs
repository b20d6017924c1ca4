/*
 * Internal enum of four codes numbered 1 to 4, with None as zero default.
 */
namespace CnvSolsavanXml
{
    internal enum Form116Code
    {
        None = 0,
        KDL = 1,
        KJI = 2,
        KMJ = 3,
        KVJ = 4
    }
}
