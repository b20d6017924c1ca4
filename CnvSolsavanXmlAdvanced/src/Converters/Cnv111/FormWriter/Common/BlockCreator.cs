/*
 * Turns repeated child elements of an XML node into rows of string cells, then aligns several such
 * row lists to one length. CreateBlock and CreateNestedBlock each return a Block.
 * ConcatAndFillBlocks asks Pad to bring every Block's list to the largest row count, using one
 * empty row of that Block's blockSize, and returns those same lists. A caller can then write row i
 * of every Block on one output line.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111.FormWriter.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using CnvSolsavanXmlAdvanced.CommonData;
    using CnvSolsavanXmlAdvanced.Converters.Cnv111.Data;
    using CnvSolsavanXmlAdvanced.Extensions;

    internal sealed class BlockCreator
    {
        internal List<List<string[]>> ConcatAndFillBlocks(params Block[] blocks)
        {
            var result = new List<List<string[]>>();

            // Enumerable.Max throws on an empty params array, so at least one Block is required.
            // When no Block has rows the result is an empty list, which callers test before
            // indexing.
            int maxRequiredCount = blocks.Max(x => x.block.Count);

            if (maxRequiredCount > 0)
            {
                foreach (var block in blocks)
                {
                    block.block.Pad(maxRequiredCount, new string[block.blockSize]);
                    result.Add(block.block);
                }
            }

            return result;
        }

        internal Block CreateBlock(XElement sourceNode, BlockCreationInfo blockCreationInfo, Predicate<string> condition)
        {
            var resultAttr = new List<string[]>();

            if (sourceNode != null)
            {
                // The first matching child is skipped, so only the second and later matches become
                // rows. A null sourceNode gives an empty Block that still carries CountIfEmpty.
                var dates = sourceNode.Elements().Where(x => condition.Invoke(x.Name.LocalName)).Skip(1);
                foreach (var date in dates)
                {
                    resultAttr.Add(date.GetAttrValuesLeft(blockCreationInfo.Attributes, blockCreationInfo.CountIfEmpty, blockCreationInfo.SolsavanAttributeInfo));
                }
            }

            return new Block(resultAttr, blockCreationInfo.CountIfEmpty);
        }

        internal Block CreateNestedBlock(XElement sourceNode, BlockCreationInfo mainBlockCreationInfo, BlockCreationInfo nestedBlockCreationInfo, Predicate<string> condition)
        {
            var resultAttr = new List<string[]>();

            if (sourceNode != null)
            {
                var dates = sourceNode.Elements().Where(x => condition.Invoke(x.Name.LocalName)).Skip(1);
                foreach (var date in dates)
                {
                    // Each row is the main attributes of a matching child followed by those of
                    // that child's first element. The Block's count is the sum of both counts,
                    // e.g. 2 + 3 = 5 for vo19 dates when addingSpace is 0.
                    var firstRowData = date.GetAttrValuesLeft(mainBlockCreationInfo.Attributes, mainBlockCreationInfo.CountIfEmpty, mainBlockCreationInfo.SolsavanAttributeInfo).ToList();
                    firstRowData.AddRange(date.Elements().FirstOrDefault().GetAttrValuesLeft(nestedBlockCreationInfo.Attributes, nestedBlockCreationInfo.CountIfEmpty, nestedBlockCreationInfo.SolsavanAttributeInfo));
                    resultAttr.Add(firstRowData.ToArray());
                }
            }

            return new Block(resultAttr, mainBlockCreationInfo.CountIfEmpty + nestedBlockCreationInfo.CountIfEmpty);
        }
    }
}
