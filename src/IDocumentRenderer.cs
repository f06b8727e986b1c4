/*
 * Defines a contract for filling a WPF FlowDocument from arbitrary data.
 */
using System.Windows.Documents;

namespace GarroRa
{
    public interface IDocumentRenderer
    {
        void Render(FlowDocument doc, object data);
    }
}
