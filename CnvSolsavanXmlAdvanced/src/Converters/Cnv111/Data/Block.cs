/*
 * Pairs a list of string-array lines with a size number, both stored as given in internal mutable
 * fields.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.Data
{
    internal sealed class Block
    {
        internal List<string[]> block;
        internal int blockSize;

        internal Block(List<string[]> block, int blockSize)
        {
            this.block = block;
            this.blockSize = blockSize;
        }
    }
}
