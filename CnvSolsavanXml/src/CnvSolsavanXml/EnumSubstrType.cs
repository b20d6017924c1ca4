/*
 * Two int-backed enums; SubstrTypeT shares five names with SubstrType but numbers four of them
 * differently, so an integer cast maps SubstrType.R4obesp (2) to SubstrTypeT.NeA.
 */
namespace CnvSolsavanXml
{
    public enum SubstrType: int
        {
            Empty = 0,
            Usl = 1,
            R4obesp = 2,
            NeA = 3,
            Pogshn = 4,
            Ist = 5,
            R1gv3 = 6,
            R2Obrem = 7,
            R10 = 8
    };

    public enum SubstrTypeT : int
    {
        Empty = 0,
        R4obesp = 1,
        NeA = 2,
        Pogshn = 3,
        Ist = 4
    };
}
