/*
 * Builds the tabular data for one question as a list of column blocks, where each block is a list
 * of rows and each row is a string array. Create finds the question in UsingData by NВопроса, then
 * adds blocks in a fixed order: question info, documents, an empty separator, risk explanations
 * (only in 1_17 mode), one block per node from TreeNodes, and finally row codes. At the end every
 * block is padded to MaxRowsInQuestion rows so the blocks line up side by side. The same list
 * object is returned on every call and cleared by the next Create, and QuestionNumber must be set
 * beforehand because the row codes use it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.Data.Reverse.Part1;
using CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part2;
using CnvSolsavanXmlAdvanced.Extensions;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.Part1
{
    internal sealed class BlocksCreator
    {
        #region Fields

        /// <summary>
        /// This is also the returned value, so a caller keeping the result sees it emptied and
        /// refilled by the next Create.
        /// </summary>
        private readonly List<List<string[]>> blocksForQuestion = new List<List<string[]>>();
        /// <summary>
        /// Scratch list for the node currently being processed. Its blocks are copied into
        /// blocksForQuestion once the node is done.
        /// </summary>
        private List<List<string[]>> subBlocks = new List<List<string[]>>();

        private readonly Part1Provider part1Provider;
        private readonly IProducable riskProducer;
        private readonly bool isPart1_17;
        /// <summary>
        /// Keyed by node element names and by "ПояснРиск". Each value lists the question numbers
        /// that set WasExplainToQuestion.
        /// </summary>
        private readonly Dictionary<string, List<string>> specialQuestions;

        #endregion

        #region Internal properties

        internal XElement UsingData { get; set; }

        /// <summary>
        /// Computed after all data blocks are added but before the row-codes block, which is then
        /// padded to this count.
        /// </summary>
        internal int MaxRowsInQuestion { get; private set; } //максимальное количество строк в блоке вопроса

        /// <summary>
        /// Kept separate from the string question number passed to Create, and used only in the
        /// row-codes block.
        /// </summary>
        internal int QuestionNumber { get; set; }

        /// <summary>
        /// Reset by each Create and set when the question appears in any specialQuestions list that
        /// is consulted.
        /// </summary>
        internal bool WasExplainToQuestion { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The mode flag selects both the specialQuestions set here and the TreeNodes set in
        /// InitSimilarBlocks. UsingData must be non-null before Create runs.
        /// </summary>
        internal BlocksCreator( XElement usingData = null, bool isPart1_17 = false )
        {
            UsingData = usingData;
            this.isPart1_17 = isPart1_17;
            riskProducer = new RiskProducer();
            part1Provider = new Part1Provider();
            if ( isPart1_17 )
                specialQuestions = SpecialQuestionNumberPart1.specialQuestions1_17;
            else
                specialQuestions = SpecialQuestionNumberPart1.specialQuestions15_16;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Creates all blocks for question 1-5.
        /// </summary>
        /// <param name="numberQuestion">Question number.</param>
        /// <returns></returns>
        internal List<List<string[]>> Create( string numberQuestion )
        {
            blocksForQuestion.Clear();
            WasExplainToQuestion = false;
            // When no question matches, nothing is added and an empty list is returned.
            XElement question = UsingData.Elements().FirstOrDefault( x => x.GetAttrValue( "NВопроса" ) == numberQuestion );
            if ( question != null )
            {
                blocksForQuestion.Add( new List<string[]> { GetQuestionInfo( question ) } );
                // One row per child document. A question without children still gets a single row
                // of six nulls, so the block has a row and a column width.
                blocksForQuestion.Add( question.HasElements ? question.Elements().Select( x => GetDocumentInfo( x ) ).ToList() : new List<string[]> { GetDocumentInfo( null ) } );
                // A one-column separator block holding a single empty string.
                blocksForQuestion.Add( new List<string[]> { new[] { "" } } );
                if ( isPart1_17 )
                {
                    blocksForQuestion.Add( GetExplainRiskInfo( numberQuestion ) );
                }
                InitSimilarBlocks( numberQuestion );
                // Every data block has at least one row at this point, so Max is well defined.
                MaxRowsInQuestion = blocksForQuestion.Max( x => x.Count );
                AddRowCodesBlocks();
                AddEmptyRowsInBlocks();
            }

            return blocksForQuestion;
        }

        #endregion

        #region Private methods

        private string[] GetQuestionInfo( XElement question )
        {
            return new[]
              {
                question.GetAttrValue( "NВопроса" ),
                question.GetAttrValue( "Ответ" ),
                "",
                question.GetAttrValue( "ПояснКОтвет" )
              };
        }

        private string[] GetDocumentInfo( XElement document )
        {
            string[] info = document?.GetAttrValues( "NТехнДок", "NГлавы", "NРаздела", "NСтр", "NПункта", "Другое" );
            return info ?? new string[ 6 ];
        }

        // ReSharper disable once InconsistentNaming
        private List<string[]> GetExplainRiskInfo( string numberQuestion )
        {
            // The "ПояснРиск" key must exist in both specialQuestions sets, since this indexer
            // throws on a missing key.
            if ( specialQuestions[ "ПояснРиск" ].Contains( numberQuestion ) )
            {
                WasExplainToQuestion = true;
            }
            // Picks the ПояснРиск entry for this question. A missing section or entry gives null
            // and leads to the fallback below.
            XElement risks = UsingData.Element( ConverterReverse.Ns + "ПояснРиск" )?.Elements().FirstOrDefault( x => x.GetAttrValue( "NВопроса" ) == numberQuestion );
            // Each risk element's text is its code, and the name is resolved from Раздел2/ПР2.2 by
            // RiskProducer. Without risks, the block is one row of two nulls.
            return risks?.Elements().Select( risk => new[] { risk.Value, riskProducer.ProduceName( risk.Value ) } ).ToList() ?? new List<string[]>
            {
                new string[2], // номер риска и его название
            };
        }

        private void InitSimilarBlocks( string numberQuestion )
        {
            // Every key in the chosen TreeNodes set must also be a key in specialQuestions, or the
            // lookup below throws.
            Dictionary<string, List<NodeInfo>> currentTreeNodes = isPart1_17 ? TreeNodes.treeNodes1_17 : TreeNodes.treeNodes15_16;
            foreach ( string nodeElement in currentTreeNodes.Keys ) //пробегает по всем элементам участвующих в текущем вопросе Part1
            {
                if ( specialQuestions[ nodeElement ].Contains( numberQuestion ) )
                {
                    WasExplainToQuestion = true;
                }
                foreach ( NodeInfo node in currentTreeNodes[ nodeElement ] ) //пробегает по основным нодам(информацию извлекает 1-que, 2-doc, 5-покупатель и т.д)
                {
                    // Path: the element named nodeElement, then its first child for this question,
                    // then that child's children named node.Name.
                    var xmlNodes = UsingData.Element( ConverterReverse.Ns + nodeElement )?.Elements().FirstOrDefault( x => x.GetAttrValue( "NВопроса" ) == numberQuestion )
                      ?.Elements().Where( x => x.Name == ConverterReverse.Ns + node.Name ); // 1 или более нод, представляющие структуру каждой строки блока для конкретного вопроса
                    if ( xmlNodes == null || xmlNodes.Count() == 0 )
                    {
                        // subBlocks is reset first because AddBlockForEmptyNode adds to it, so the
                        // previous node's blocks would otherwise be copied again.
                        subBlocks = new List<List<string[]>>();
                        AddBlockForEmptyNode( node );
                    }
                    else
                    {
                        CreateNotEmptyBlocks( xmlNodes, node );
                    }
                }
            }
        }

        /// <summary>
        /// Adds empty block for Empty node(questions 2, 4, 5).
        /// </summary>
        /// <param name="node">Current node.</param>
        private void AddBlockForEmptyNode( NodeInfo node )
        {
            // A single row of nulls as wide as the node's attribute list.
            subBlocks.Add( new List<string[]> { new string[ node.Attributes.Length ] } );
            if ( node.ChildNodes.Count != 0 ) //question 3, например
            {
                // In the empty case, all child node types share one null block whose width is
                // their attribute counts added together.
                subBlocks.Add( new List<string[]> { new string[ node.ChildNodes.Sum( x => x.Attributes.Length ) ] } );
            }
            blocksForQuestion.AddRange( subBlocks );
        }

        private void CreateNotEmptyBlocks( IEnumerable<XElement> xmlNodes, NodeInfo node )
        {
            subBlocks = new List<List<string[]>>();
            foreach ( XElement xmlNode in xmlNodes ) //каждая нода из списка xmlNodes цепляется к шапке соответствующего блока
            {
                // The first block holds the node's own attribute values, and each child node type
                // then gets one block of its own.
                List<List<string[]>> blocksForElementNode = new List<List<string[]>>
                {
                    new List<string[]> { part1Provider.Provide( xmlNode, node.Attributes ) }
                };  //если у ноды есть дети, то добавляется еще блок в лист, который хранит csv для данной ноды node
                foreach ( NodeInfo childNode in node.ChildNodes )
                {
                    var xmlChildNodes = xmlNode.Elements().Where( x => x.Name == ConverterReverse.Ns + childNode.Name );
                    if ( xmlChildNodes == null || xmlChildNodes.Count() == 0 )
                    {
                        // A child type with no elements still gets one null row, so the block
                        // count is the same for every xmlNode.
                        blocksForElementNode.Add( new List<string[]> { new string[ childNode.Attributes.Length ] } );
                    }
                    else
                    {
                        List<string[]> tempBlock = new List<string[]>();
                        foreach ( XElement xmlChildNode in xmlChildNodes )
                        {
                            tempBlock.Add( part1Provider.Provide( xmlChildNode, childNode.Attributes ) );
                        }
                        blocksForElementNode.Add( tempBlock );
                    }

                }
                // All blocks of this xmlNode are made the same height. For example, a node with
                // three children of one type yields blocks of 1 and 3 rows, which become 3 and 3.
                blocksForElementNode = AppendEmptyDataForBlock( blocksForElementNode );
                // Repeated xml nodes stack vertically. If node A yields blocks of 3 rows and node
                // B yields blocks of 1 row, each merged block has 4 rows.
                AddToSubBlocks( blocksForElementNode );
            }
            blocksForQuestion.AddRange( subBlocks );
        }

        private List<List<string[]>> AppendEmptyDataForBlock( List<List<string[]>> blocksForElementNode )
        {
            var maxLength = blocksForElementNode.Max( x => x.Count );
            for ( int i = 0; i < blocksForElementNode.Count; i++ )
            {
                // The filler row is as wide as the block's first row, so columns stay aligned.
                blocksForElementNode[ i ] = blocksForElementNode[ i ].Pad( maxLength, new string[ blocksForElementNode[ i ][ 0 ].Length ] );
            }
            return blocksForElementNode;
        }

        private void AddToSubBlocks( List<List<string[]>> blocksForElementNode )
        {
            // The first xmlNode defines the blocks, and later ones are appended row-wise by index.
            // This relies on each xmlNode producing the same block count, which holds because they
            // share node.ChildNodes.
            if ( subBlocks.Count == 0 )
            {
                subBlocks.AddRange( blocksForElementNode );
            }
            else
            {
                for ( int i = 0; i < subBlocks.Count; i++ )
                {
                    subBlocks[ i ].AddRange( blocksForElementNode[ i ] );
                }
            }
        }

        private void AddRowCodesBlocks()
        {
            // The first row is { "1", "1", Q, "" }, and the filler rows are { "2", "1", "0", Q }.
            // For QuestionNumber 3 and three rows, this gives [1,1,3,""], [2,1,0,3], [2,1,0,3].
            blocksForQuestion.Add( new List<string[]> { new[] { "1", "1", QuestionNumber.ToString(), "" } }.Pad( MaxRowsInQuestion, new[] { "2", "1", "0", QuestionNumber.ToString() } ) );
        }

        private void AddEmptyRowsInBlocks()
        {
            for ( int i = 0; i < blocksForQuestion.Count; i++ )
            {
                // Each block's first row sets the filler width, and every block has at least one
                // row by construction.
                blocksForQuestion[ i ] = blocksForQuestion[ i ].Pad( MaxRowsInQuestion, new string[ blocksForQuestion[ i ][ 0 ].Length ] );
            }
        }

        #endregion
    }
}
