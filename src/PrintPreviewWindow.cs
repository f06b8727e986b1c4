/*
 * SKELETON (lead): compile surface only; the reports issue fills it.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace GarroRa
{
    public class PrintPreviewWindow : Window
    {
        public PrintPreviewWindow(string documentXamlPath, List<ReportPageItem> pageItems, IDocumentRenderer renderer) { throw new NotImplementedException("skeleton"); }
    }
}
