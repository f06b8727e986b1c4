/*
 * A stand-in for Aspose.Words (paid licence, not used here): reads a WordprocessingML package
 * into the node tree.
 */
using System;

namespace Aspose.Words
{
    internal static class WordmlReader
    {
        internal static void Read(Document doc, string path)
        {
            throw new NotImplementedException();
        }
    }
}
