/*
 * A stand-in for Aspose.Words (paid licence, not used here): copies nodes from one document into
 * another. Formatting travels with the nodes; a table style the destination lacks is copied
 * over under the same name.
 */
using System.Linq;
using Aspose.Words.Tables;

namespace Aspose.Words
{
    public class NodeImporter
    {
        private readonly DocumentBase _src;
        private readonly DocumentBase _dst;

        public NodeImporter(DocumentBase src, DocumentBase dst, ImportFormatMode m)
        {
            _src = src;
            _dst = dst;
        }

        public Node ImportNode(Node n, bool deep)
        {
            Node copy = n.Clone(deep);
            copy.SetDocument(_dst);
            Document dstDoc = _dst as Document;
            if (null == dstDoc)
                return copy;
            foreach (Table t in (new[] { copy }).Concat(copy is CompositeNode ? ((CompositeNode)copy).Descendants() : new Node[0]).OfType<Table>())
            {
                if (null == t._style || dstDoc._styles._items.Contains(t._style))
                    continue;
                Style mapped = dstDoc._styles.FindByName(t._style.Name);
                if (null == mapped)
                {
                    mapped = dstDoc._styles.AddCopy(t._style);
                    mapped.Name = t._style.Name;
                }
                t._style = mapped;
            }
            return copy;
        }
    }
}
