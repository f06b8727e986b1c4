/*
 * A stand-in for Aspose.Words (paid licence, not used here): writes the node tree as a
 * WordprocessingML package.
 */
using System;

namespace Aspose.Words
{
    internal static class WordmlWriter
    {
        internal static void Write(Document doc, string path)
        {
            throw new NotImplementedException();
        }
    }
}
