// Замена библиотеки ZipStorer (Jaime Olivares): те её члены, что вызывает ZipCreator, поверх System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace CnvSolsavanXmlAdvanced.Services.ZipService
{
    internal sealed class ZipStorer : IDisposable
    {
        internal enum Compression : ushort { Store = 0, Deflate = 8 }

        private readonly ZipArchive archive;

        internal bool EncodeUTF8; // имена в архиве всегда в UTF-8

        private ZipStorer(string filename)
        {
            archive = ZipFile.Open(filename, ZipArchiveMode.Create);
        }

        /// <summary>
        /// This stub drops both comment arguments, unlike ZipStorer, which writes the archive
        /// comment and the entry comments into the zip.
        /// </summary>
        internal static ZipStorer Create(string filename, string comment)
        {
            return new ZipStorer(filename);
        }

        internal void AddFile(Compression method, string pathname, string filenameInZip, string comment)
        {
            archive.CreateEntryFromFile(pathname, filenameInZip,
                method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
