/*
 * Wraps another DocumentPaginator and adds a printed header and footer to each page it returns.
 * GetPage takes the wrapped page, nests its visual in a new container, and places the visuals from
 * DrawingHeader and DrawingFooter after it. Page count, validity, size and source are forwarded to
 * the wrapped paginator. Every drawing choice is read from the shared App.PrintPageInfo settings,
 * which must therefore be set before printing: whether to draw, text, font, alignment, distances
 * and heights.
 */
using System.Windows;
using System.Windows.Documents;
using System;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Xps;

namespace GarroRa
{
    public class PaginatorHeaderFooter : DocumentPaginator
    {
        private readonly DocumentPaginator m_paginator;

        public PaginatorHeaderFooter(DocumentPaginator paginator)
        {
            this.m_paginator = paginator;
        }

        public override void ComputePageCount()
        {
            base.ComputePageCount();
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            DocumentPage globalPage = this.m_paginator.GetPage(pageNumber);
            // The page visual is added first so that the header and footer, added after it, render
            // above it. The new page keeps the wrapped page's size, bleed box and content box.
            ContainerVisual newpage = new ContainerVisual();
            DrawingVisual drawingHeader = null, drawingFooter = null;
            drawingHeader = DrawingHeader(globalPage);//绘制页眉
            drawingFooter = DrawingFooter(globalPage, pageNumber);//绘制页脚
            ContainerVisual containerVisual1 = new ContainerVisual();
            containerVisual1.Children.Add((Visual)globalPage.Visual);
            newpage.Children.Add(containerVisual1);
            if (drawingHeader != null)
            {
                newpage.Children.Add(drawingHeader);
            }
            if (drawingFooter != null)
            {
                newpage.Children.Add(drawingFooter);
            }           
            return new DocumentPage(newpage, globalPage.Size, globalPage.BleedBox, globalPage.ContentBox);
        }

        private DrawingVisual DrawingFooter(DocumentPage page, int pageNumber)
        {
            // Returns no visual only when neither footer text nor a page number is wanted.
            if(!App.PrintPageInfo.ShouldPrintFooter && !App.PrintPageInfo.IsPrintNumber)
                return null;

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext ctx = drawingVisual.RenderOpen())
            {
                // dY starts at the page height minus the footer distance, converted from
                // millimetres to pixels and UI-scaled. It then moves upward as text is drawn.
                double dY = page.Size.Height - MyHelper.ScaleUIPixel(PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.FooterDistance));
                double dOldY = dY;
                if (App.PrintPageInfo.IsPrintNumber)//页脚绘制页码
                {
                    // The number text gets pageNumber + 1 because pageNumber is zero-based,
                    // together with the wrapped paginator's page count.
                    dY = DrawBottomText(page, ctx, 
                        App.PrintPageInfo.GetPageNumberText((pageNumber + 1), this.PageCount), 
                        App.PrintPageInfo.NumberPosIndex, dY);
                    // When the footer text shares the number's alignment, it is stacked above the
                    // number; otherwise both start from the same bottom line. Starting from 1080,
                    // a 16-pixel number sits at 1064, and shared-alignment text 16 high sits at
                    // 1048.
                    if(App.PrintPageInfo.FootPosIndex == App.PrintPageInfo.NumberPosIndex)
                    {
                        dOldY = dY;
                    }
                }
                if(App.PrintPageInfo.ShouldPrintFooter)
                {
                    dOldY = DrawBottomText(page, ctx, App.PrintPageInfo.FootContent, App.PrintPageInfo.FootPosIndex, dOldY);
                }
                // The rule is drawn at the top of the higher text block, across the content box.
                dY = Math.Min(dOldY, dY);
                ctx.DrawLine(new Pen(Brushes.Black, 0.5),
                    new Point(page.ContentBox.Left, dY),
                    new Point(page.ContentBox.Right, dY)
                    );
            }
            return drawingVisual;
        }

        /// <summary>
        /// 绘制页眉页脚文本
        /// </summary>
        /// <param name="page"></param>
        /// <param name="ctx"></param>
        /// <param name="strText"></param>
        /// <param name="nAlignment"></param>
        /// <param name="dY"></param>
        /// <returns></returns>
        private double DrawBottomText(DocumentPage page, DrawingContext ctx, string strText, int nAlignment, double dY)
        {           
            // Places the text so its bottom rests on dY and returns its top edge, letting the
            // caller stack another line above. Width is capped at the main view page width, with
            // word-ellipsis trimming.
            double dPixelSize = App.PrintPageInfo.FootHeight;           

            FormattedText ftText = ShareElement.GetFormattedText(strText, dPixelSize,
                                   App.PrintPageInfo.GetFontName(App.PrintPageInfo.FootFontIndex), FlowDirection.LeftToRight);

            ftText.MaxTextWidth = MyHelper.ScaleUIPixel(PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.MainViewPageWidth));
            ftText.Trimming = TextTrimming.WordEllipsis;

            double dTextX = GetTextPosX(nAlignment, page, ftText.WidthIncludingTrailingWhitespace);
            dY -= (ftText.Height);

            ctx.DrawText(ftText, new Point(dTextX, dY));

            return dY;
        }

        private DrawingVisual DrawingHeader(DocumentPage page)
        {
            // The title's top sits at the header distance from the page top, and the rule is drawn
            // directly beneath the title across the content box.
            if (!App.PrintPageInfo.ShouldPrintHeader) return null;

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext ctx = drawingVisual.RenderOpen())
            {
                double dPixelSize = App.PrintPageInfo.HeadHeight;
                FormattedText ftTitle = ShareElement.GetFormattedText(App.PrintPageInfo.HeadContent, dPixelSize,
                                       App.PrintPageInfo.GetFontName(App.PrintPageInfo.HeadFontIndex), FlowDirection.LeftToRight);
                ftTitle.MaxTextWidth = MyHelper.ScaleUIPixel(PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.MainViewPageWidth));
                ftTitle.Trimming = TextTrimming.WordEllipsis;
                double dTitleX = GetTextPosX(App.PrintPageInfo.HeadPosIndex, page, ftTitle.WidthIncludingTrailingWhitespace);
                double dTitleY = MyHelper.ScaleUIPixel(PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.HeaderDistance));

                ctx.DrawText(ftTitle, new Point(dTitleX, dTitleY));

                dTitleY = dTitleY + ftTitle.Height;
                ctx.DrawLine(new Pen(Brushes.Black, 0.5),
                    new Point(page.ContentBox.Left, dTitleY),
                    new Point(page.ContentBox.Right, dTitleY)
                    );
            }
            return drawingVisual;
        }

        public override bool IsPageCountValid
        {
            get
            {
                // Validity and page count come straight from the wrapped paginator.
                return this.m_paginator.IsPageCountValid;
            }
        }

        public override int PageCount
        {
            get
            {
                return this.m_paginator.PageCount;
            }
        }

        public override Size PageSize
        {
            get
            {
                return this.m_paginator.PageSize;
            }
            set
            {
                // Setting the size passes it on to the wrapped paginator.
                m_paginator.PageSize = value;
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get 
            {
                return this.m_paginator.Source; 
            }
        }

        private string GetFontFamilyName(int nIndex)
        {
            // Index 1 gives 黑体; 0 and any other value give 宋体.
            switch(nIndex)
            {
                case 1:
                    return "黑体";
                case 0:
                default:
                    return "宋体";
            }
        }

        private double GetTextPosX(int nPosIndex, DocumentPage page, double dTextWidth)
        {
            // 0 aligns to the content box's left edge, 2 right-aligns the text to its right edge,
            // and any other value centres it. For example, left 50, right 750 and width 100 give
            // 50 + 350 - 50 = 350.
            switch(nPosIndex)
            {
                case 0:
                    return page.ContentBox.Left;//靠左

                case 2:
                    return page.ContentBox.Right - dTextWidth;//靠右

                default:
                    return page.ContentBox.Left + (page.ContentBox.Right - page.ContentBox.Left)/2 - dTextWidth/2;
            }
        }        
    }
}
