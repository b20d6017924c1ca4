/*
 * Maps a file name to an array of file code strings.
 */
namespace CnvSolsavanXmlAdvanced.Converters.Cnv111BG.FormWriter.FileCode
{
    internal interface IFileCode
    {
        string[] GetFileCode(string fileName);
    }
}
