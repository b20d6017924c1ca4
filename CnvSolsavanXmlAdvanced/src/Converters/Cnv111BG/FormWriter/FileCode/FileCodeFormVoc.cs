/*
 * Splits a file name into a known code prefix and the remainder, using a Paradox table loaded once
 * in the constructor. The provider is disposed right after loading, so later lookups run only
 * against the in-memory DataTable.
 */
using System;
using System.Data;
using System.Linq;
using CnvSolsavanXmlAdvanced.Services.ParadoxService;

namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.FileCode
{
    internal sealed class FileCodeFormVoc : IFileCode
    {
        #region Fields

        private readonly DataTable vocData;

        #endregion

        #region Constructor

        internal FileCodeFormVoc( string dbfTableName, string dataSourceLocation )
        {
            using ( IParadoxProvider paradoxProvider = new ParadoxProvider( dbfTableName, dataSourceLocation ) )
            {
                vocData = paradoxProvider.GetData();
            }
        }

        #endregion

        #region Implementation of IFileCode

        public string[] GetFileCode( string fileName )
        {
            // The first row wins, and only rows with a non-empty DOC_CD_2 count, even though that
            // column's value is never returned.
            DataRow rowIn = vocData.AsEnumerable().FirstOrDefault( x => fileName.StartsWith( x.Field<string>( "DOC_CD_1" ) )
                                                              && !String.IsNullOrEmpty( x.Field<string>( "DOC_CD_2" ) ) );
            if ( rowIn == null )
            {
                // With no matching prefix, the whole file name is returned in the second slot.
                return new[] { String.Empty, fileName };
            }

            string code = rowIn.Field<string>( "DOC_CD_1" ).ToString();

            // One character after the code is skipped as a separator. For example, code "AB" and
            // file name "AB_x" give { "AB", "x" }, while a file name exactly equal to the code
            // gives an empty second slot.
            return new[] { code, fileName.Length > code.Length ? fileName.Substring( code.Length + 1 ) : String.Empty };
        }

        #endregion
    }
}
