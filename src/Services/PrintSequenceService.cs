/*
 * Prints or previews a sequence's samples as a fixed WPF document laid out from stored page
 * settings. ShowPageSetupDialog edits those settings; Print seeds the print ticket from them and
 * copies the dialog's choices into a clone, while PrintPreview uses them as they are.
 * GenerateSequenceDocument sizes the page and picks a table layout, and BuildTableDoc walks the
 * samples, opening a page with header, footer and heading grid whenever the running vertical
 * position passes the content bottom. Row heights are tracked as 20 units at 96 per inch converted
 * into hundredths of an inch. PageRangePaginator narrows printing to a chosen page range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.Data;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using PageOrientation = System.Printing.PageOrientation;
using Window = System.Windows.Window;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [ExcludeFromCodeCoverage]
    [Export(typeof(IPrintSequenceService))]
    internal class PrintSequenceService : IPrintSequenceService
    {
        /// <summary>
        /// Gap, in page units, between the header and the table and between the table and the
        /// footer.
        /// </summary>
        private const int HeaderFooterSpacing = 10;

        private readonly ISequenceEditorViewModel _sequenceEditor;

        /// <summary>
        /// Starts with zero margins on every side, so header, table and footer positions depend
        /// only on the paper size until the setup dialog changes them.
        /// </summary>
        private PageSettings _pageSettings = new PageSettings
        {
            Margins = new System.Drawing.Printing.Margins {Bottom = 0, Top = 0, Right = 0, Left = 0}
        };

        /// <summary>
        /// Creates the service; the grid editor tells which columns are shown.
        /// </summary>
        [ImportingConstructor]
        public PrintSequenceService(ISequenceEditorViewModel sequenceEditor)
        {
            _sequenceEditor = sequenceEditor;
        }

        public void ShowPageSetupDialog()
        {
            var pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
            var defaultPrinterSettings = new System.Drawing.Printing.PrinterSettings();
            // Printer settings are replaced with the default printer's whenever they are missing
            // or name another printer, so the dialog always opens on the current default printer.
            if (_pageSettings.PrinterSettings == null)
            {
                _pageSettings.PrinterSettings = defaultPrinterSettings;
            }
            else
            {
                if (_pageSettings.PrinterSettings.PrinterName != defaultPrinterSettings.PrinterName)
                {
                    _pageSettings.PrinterSettings = defaultPrinterSettings;
                }
            }

            pageSetupDialog.PageSettings = _pageSettings;
            if (pageSetupDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Stored only on OK; Cancel keeps the previous settings.
                _pageSettings = pageSetupDialog.PageSettings;
            }
        }

        public void PrintPreview(ISequenceData sequence, PrintSequenceEnum.PrintOptions options)
        {
            FixedDocument document = GenerateSequenceDocument(sequence, options, _pageSettings);
            var viewer = new System.Windows.Controls.DocumentViewer {Document = document};

            // The preview is modal and owned by the main window, taking its title and icon when a
            // main window exists.
            var win = new Window
            {
                Owner = Application.Current.MainWindow, Title = Application.Current.MainWindow?.Title,
                Icon = Application.Current.MainWindow?.Icon, WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = viewer
            };
            win.ShowDialog();
        }


        public void Print(ISequenceData sequence, PrintSequenceEnum.PrintOptions options)
        {
            var printDialog = new System.Windows.Controls.PrintDialog();

            if (_pageSettings != null)
            {
                // The ticket is seeded from the stored settings so the dialog opens with their
                // orientation, paper size and paper source.
                printDialog.PrintTicket.PageOrientation = _pageSettings.Landscape
                    ? PageOrientation.Landscape
                    : PageOrientation.Portrait;
                printDialog.PrintTicket.PageMediaSize =
                    new PageMediaSize(_pageSettings.PaperSize.Kind.ToPageMediaSizeName());
                printDialog.PrintTicket.InputBin = _pageSettings.PaperSource.Kind.ToInputBin();
                printDialog.PageRangeSelection = PageRangeSelection.AllPages;
                // Range entry is allowed in the dialog; a chosen range is applied through
                // PageRangePaginator below.
                printDialog.UserPageRangeEnabled = true;
                if (printDialog.ShowDialog() == true)
                {
                    // Working on a clone keeps the dialog's orientation and size out of the stored
                    // settings used by later previews and prints.
                    var userPageSettings = (PageSettings) _pageSettings.Clone();
                    userPageSettings.Landscape =
                        printDialog.PrintTicket.PageOrientation == PageOrientation.Landscape;
                    // The ticket's paper size is used only when it reports both width and height;
                    // otherwise the clone keeps the stored size.
                    if (printDialog.PrintTicket.PageMediaSize.Width != null &&
                        printDialog.PrintTicket.PageMediaSize.Height != null)
                        userPageSettings.PaperSize =
                            new PaperSize(_pageSettings.PaperSize.PaperName,
                                (int) printDialog.PrintTicket.PageMediaSize.Width,
                                (int) printDialog.PrintTicket.PageMediaSize.Height);
                    
                    // The document is generated from the clone above.
                    FixedDocument document = GenerateSequenceDocument(sequence, options, userPageSettings);
                    DocumentPaginator paginator = document.DocumentPaginator;
                    // With UserPages only the chosen pages reach the printer; otherwise the whole
                    // document's paginator is used.
                    if (printDialog.PageRangeSelection == PageRangeSelection.UserPages)
                        paginator = new PageRangePaginator(paginator, printDialog.PageRange);
                    printDialog.PrintDocument(paginator, "A document.");
                }
            }
        }

        private FixedDocument GenerateSequenceDocument(ISequenceData sequence, PrintSequenceEnum.PrintOptions options,
            PageSettings pageSettings)
        {
            var doc = new FixedDocument();

            // In landscape, paper height becomes page width. Both dimensions come from the argument.
            if (pageSettings.Landscape)
                doc.DocumentPaginator.PageSize =
                    new Size(pageSettings.PaperSize.Height, pageSettings.PaperSize.Width);
            else
            {
                doc.DocumentPaginator.PageSize =
                    new Size(pageSettings.PaperSize.Width, pageSettings.PaperSize.Height);
            }

            if (!doc.DocumentPaginator.IsPageCountValid)
            {
                doc.DocumentPaginator.ComputePageCount();
            }

            // Any option outside these three yields a document with a page size but no pages.
            switch (options)
            {
                case PrintSequenceEnum.PrintOptions.VialPositionList:
                    BuildVialPositionListDoc(doc, sequence);
                    break;
                case PrintSequenceEnum.PrintOptions.AllColumns:
                    // AllColumns takes every column name of the item view model; DisplayedColumns
                    // takes the editor's current column list in its order.
                    BuildColumnsDoc(doc, sequence, SequenceItemViewModel.ColumnNames);
                    break;
                case PrintSequenceEnum.PrintOptions.DisplayedColumns:
                    BuildColumnsDoc(doc, sequence, _sequenceEditor.Columns);
                    break;
            }

            return doc;
        }

        private void BuildVialPositionListDoc(FixedDocument fixedDocument, ISequenceData sequence)
        {
            // The vial list pairs the fixed five-column heading of PrintHeading with AddDataRow,
            // which fills the same five columns in the same order.
            BuildTableDoc(fixedDocument, sequence, $"Vial List---{sequence.SequenceFileName}", PrintHeading, AddDataRow);
        }

        /// <summary>
        /// A table of the rows with the given columns; a cell shows the text the grid shows.
        /// </summary>
        private void BuildColumnsDoc(FixedDocument fixedDocument, ISequenceData sequence, IReadOnlyList<string> columns)
        {
            BuildTableDoc(fixedDocument, sequence, $"Sequence---{sequence.SequenceFileName}", () =>
            {
                var grid = new Grid();
                for (var column = 0; column < columns.Count; column++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
                }

                // Heading texts are looked up as resource names, falling back to the raw column
                // name when no resource exists.
                AddCells(grid, 0, columns.Select(column => SampleColumns.ResourceManager.GetString(column) ?? column).ToList(), true);
                return grid;
            }, (grid, currentPos, rowNum, sample) =>
            {
                // A sample is matched to the editor's row by reference; a sample not in the editor
                // gets a fresh view model so its cells still show values.
                var row = _sequenceEditor.Items.FirstOrDefault(item => ReferenceEquals(item.Sample, sample)) ?? new SequenceItemViewModel(sample);
                // Convert.ToString turns a null value into an empty cell.
                AddCells(grid, rowNum, columns.Select(column => Convert.ToString(row.GetValue(column))).ToList());
                // Same row advance as AddDataRow: 20/96*100, about 20.83 per row.
                return currentPos + 20.0 / 96 * 100;
            });
        }

        /// <summary>
        /// A table of the rows under <paramref name="title"/>: a grid a page, begun by
        /// <paramref name="heading"/>, with a row added by <paramref name="addRow"/> for each sample.
        /// </summary>
        private void BuildTableDoc(FixedDocument fixedDocument, ISequenceData sequence, string title, Func<Grid> heading,
            Func<Grid, double, int, SampleInformation, double> addRow)
        {
            var pageCount = 0;

            // -1 means no page yet, so the first sample always opens page 1; an empty sample list
            // produces no pages.
            var currentPos = -1D;
            var pageEnd = -1D;
            var pageStart = currentPos;
            Grid pageGrid = null!;
            var rowCount = 0;

            foreach (var vial in sequence.Samples)
            {
                // Tested before the row is added, so a row is placed whenever the position has not
                // yet passed pageEnd, and the row that passes it is the last on its page.
                if (currentPos < 0 || currentPos > pageEnd)
                {
                    pageCount++;
                    // Reset so data rows on each page number from 1, row 0 being the heading
                    // grid's own row.
                    rowCount = 0;
                    var (fixedPage, start, end) = NewPage(fixedDocument, pageCount, title);
                    pageGrid = heading();

                    pageStart = start;
                    pageEnd = end;
                    currentPos = pageStart;
                    // The heading grid sits at the content top returned for the page; its left
                    // edge uses the stored settings' margin.
                    FixedPage.SetTop(pageGrid, currentPos);
                    FixedPage.SetLeft(pageGrid, _pageSettings.Margins.Left);
                    fixedPage.Children.Add(pageGrid);

                    var pageContent = new PageContent();
                    ((IAddChild) pageContent).AddChild(fixedPage);
                    fixedDocument.Pages.Add(pageContent);
                }

                rowCount++;
                // addRow adds the row to the current page's grid and returns the advanced
                // position.
                currentPos = addRow(pageGrid, currentPos, rowCount, vial);
            }
        }

        /// <summary>
        /// Adds a row of bordered cells with the given texts to the grid.
        /// </summary>
        private void AddCells(Grid grid, int rowNum, IList<string> texts, bool bold = false)
        {
            // Each call adds one row definition, so rowNum must equal the number of rows already
            // in the grid; the heading adds row 0 and data rows pass 1, 2 and so on in order.
            grid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(20)});
            for (var column = 0; column < texts.Count; column++)
            {
                AddText(grid, rowNum, column, texts[column], bold);
                AddBorder(grid, rowNum, column);
            }
        }

        private double AddDataRow(Grid grid, double currentPos, int rowNum, ISampleInformation vial)
        {
            var newRowDefinition = new RowDefinition {Height = new GridLength(20)};
            // Converts the 20-unit row height at 96 per inch into hundredths of an inch:
            // 20/96*100, about 20.83.
            currentPos += 20.0 / 96 * 100;
            grid.RowDefinitions.Add(newRowDefinition);
            AddText(grid, rowNum, 0, vial.Vial);
            AddBorder(grid, rowNum, 0);
            AddText(grid, rowNum, 1, vial.SampleType.ToString());
            AddBorder(grid, rowNum, 1);
            AddText(grid, rowNum, 2, vial.CalibrationLevel);
            AddBorder(grid, rowNum, 2);
            AddText(grid, rowNum, 3, vial.SampleId);
            AddBorder(grid, rowNum, 3);
            AddText(grid, rowNum, 4, vial.SampleName);
            AddBorder(grid, rowNum, 4);

            return currentPos;
        }

        private void AddText(Grid grid, int rowNum, int columnNum, string text, bool bold = false)
        {
            var textBlock = new TextBlock {Text = text, FontSize = 12, FontWeight = FontWeights.Normal};
            if (bold)
                textBlock.FontWeight = FontWeights.Bold;
            textBlock.SetValue(Grid.RowProperty, rowNum);
            textBlock.SetValue(Grid.ColumnProperty, columnNum);
            textBlock.Margin = new Thickness(2);
            grid.Children.Add(textBlock);
        }

        private void AddBorder(Grid grid, int rowNum, int columnNum)
        {
            // The border has no background, so text added to the same cell beforehand stays
            // visible inside it.
            var border = new Border
                {BorderThickness = new Thickness(1), BorderBrush = Brushes.Black};
            border.SetValue(Grid.RowProperty, rowNum);
            border.SetValue(Grid.ColumnProperty, columnNum);
            grid.Children.Add(border);
        }

        private Tuple<FixedPage, double, double> NewPage(FixedDocument fixedDocument, int pageNo, string title)
        {
            var fixedPage = new FixedPage
            {
                Width = fixedDocument.DocumentPaginator.PageSize.Width,
                Height = fixedDocument.DocumentPaginator.PageSize.Height
            };

            var area = new Size(fixedDocument.DocumentPaginator.PageSize.Width,
                fixedDocument.DocumentPaginator.PageSize.Height);

            // Header and footer are placed on the page here; the returned pair bounds the area
            // left for the table.
            var (contentTop, contentBottom) = AddHeaderAndFooter(area, fixedDocument.DocumentPaginator, HeaderFooterSpacing, pageNo,
                fixedPage, title, _pageSettings);

            return new Tuple<FixedPage, double, double>(fixedPage, contentTop, contentBottom);
        }

        private Grid PrintHeading()
        {
            var grid = new Grid();
            var column1 = new ColumnDefinition {Width = GridLength.Auto};
            grid.ColumnDefinitions.Add(column1);
            var column2 = new ColumnDefinition {Width = GridLength.Auto};
            grid.ColumnDefinitions.Add(column2);
            var column3 = new ColumnDefinition {Width = GridLength.Auto};
            grid.ColumnDefinitions.Add(column3);
            var column4 = new ColumnDefinition {Width = GridLength.Auto};
            grid.ColumnDefinitions.Add(column4);
            var column5 = new ColumnDefinition {Width = GridLength.Auto};
            grid.ColumnDefinitions.Add(column5);
            var newRowDefinition = new RowDefinition {Height = new GridLength(20)};
            grid.RowDefinitions.Add(newRowDefinition);
            AddText(grid, 0, 0, "Position", true);
            AddBorder(grid, 0, 0);
            AddText(grid, 0, 1, "Sample Type", true);
            AddBorder(grid, 0, 1);
            AddText(grid, 0, 2, "Level", true);
            AddBorder(grid, 0, 2);
            AddText(grid, 0, 3, "Sample ID", true);
            AddBorder(grid, 0, 3);
            AddText(grid, 0, 4, "Sample Name", true);
            AddBorder(grid, 0, 4);

            return grid;
        }

        private Tuple<double, double> AddHeaderAndFooter(Size area, DocumentPaginator paginator,
            int headerFooterSpacing, int pageNo, FixedPage page, string title, PageSettings pageSettings)
        {
            var header = new TextBlock
            {
                Text = title, FontSize = 20, FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Center,
                Width = paginator.PageSize.Width - pageSettings.Margins.Right - pageSettings.Margins.Left
            };
            FixedPage.SetTop(header, pageSettings.Margins.Top);
            page.Children.Add(header);
            // Content starts below the header: with zero margins, 20/96*100 + 0 + 10 is about
            // 30.83.
            var beginScroll = header.FontSize / 96.0 * 100.0 + pageSettings.Margins.Top + headerFooterSpacing;


            var footer = new TextBlock
            {
                Text = "Page " + pageNo, FontSize = 10, TextAlignment = TextAlignment.Center,
                Width = paginator.PageSize.Width - pageSettings.Margins.Right - pageSettings.Margins.Left
            };
            // Footer top and content bottom: for a page 1100 high with zero margins, 1100 - 0 - 10
            // - 10/96*100 is about 1079.58.
            var endScroll = area.Height - pageSettings.Margins.Bottom - headerFooterSpacing -
                            footer.FontSize / 96.0 * 100.0;
            FixedPage.SetTop(footer, endScroll);
            page.Children.Add(footer);
            return new Tuple<double, double>(beginScroll, endScroll);
        }

        /// <summary>
        /// Hands on only the pages of the range chosen in the print dialog.
        /// </summary>
        private class PageRangePaginator : DocumentPaginator
        {
            private readonly DocumentPaginator _inner;
            private readonly int _first;
            private readonly int _count;

            public PageRangePaginator(DocumentPaginator inner, PageRange range)
            {
                _inner = inner;
                // The inner page count is computed first so the range can be capped by it.
                _inner.ComputePageCount();
                // PageFrom is 1-based and becomes a 0-based offset; a PageTo below PageFrom is
                // raised to PageFrom. For pages 2 to 4 of 10, _first is 1 and _count is 4 - 1 = 3;
                // a range starting past the end gives 0.
                _first = Math.Max(range.PageFrom, 1) - 1;
                _count = Math.Max(0, Math.Min(Math.Max(range.PageTo, range.PageFrom), _inner.PageCount) - _first);
            }

            /// <summary>
            /// Page numbers 0 to _count-1 map to inner pages _first to _first+_count-1.
            /// </summary>
            public override DocumentPage GetPage(int pageNumber) => _inner.GetPage(pageNumber + _first);

            public override bool IsPageCountValid => true;

            public override int PageCount => _count;

            public override Size PageSize
            {
                get => _inner.PageSize;
                set => _inner.PageSize = value;
            }

            public override IDocumentPaginatorSource Source => _inner.Source;
        }
    }
}
