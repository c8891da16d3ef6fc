// Plain stand-in for a shadow copy of a volume (Windows' Volume Shadow Copy service, which does
// not exist here). It lets the code run: the "shadow copy" is the live volume, and a file is
// handed out opened for shared reading, so a file another program writes can still be read.
using System;
using System.IO;

namespace AlphaVss
{
    public class VssBackup : IDisposable
    {
        public void Setup(string volume)
        {
        }

        public Stream GetStream(string path)
        {
            return new FileStream(Microsoft.Experimental.IO.LongPathDirectory.Native(path), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        public void Dispose()
        {
        }
    }
}
