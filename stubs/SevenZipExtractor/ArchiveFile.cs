// Stand-in for the SevenZipExtractor package, which no package registry serves:
// only the ArchiveFile members that part 001 calls, handing the work to SharpCompress.
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;

namespace SevenZipExtractor;

public class ArchiveFile(string archiveFilePath) : IDisposable
{
    private readonly SevenZipArchive archive = SevenZipArchive.Open(archiveFilePath);

    public void Extract(string outputFolder)
    {
        Directory.CreateDirectory(outputFolder);
        archive.WriteToDirectory(outputFolder, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
    }

    public void Dispose() => archive.Dispose();
}
