/*
 * Tests the spreadsheet writer, the zip writer, the unit converters and the byte-size formatter by
 * calling them and then reopening their output with the OpenXml SDK or System.IO.Compression to
 * check what was stored. Each xlsx test follows the order Create, SheetAdd, cell and row calls,
 * then SaveAndClose, and only then reads the saved file back. TempPath gives every file its own
 * random folder so runs never share a path.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using obriLix.bravaNix;
using obriLix.bravaNix.egOpenXmlFormat;
using Xunit;

namespace obriLix.Tests
{
    public class OpenXmlTests
    {
        /// <summary>
        /// Only builds a path and creates nothing on disk. Each call picks a new random folder, so
        /// two calls with the same name give different paths, which the zip test relies on.
        /// </summary>
        private static string TempPath(string name)
        {
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            return Path.Combine(directory, name);
        }

        [Fact]
        public void An_xlsx_is_written_with_sheets_values_styles_merges_row_heights_and_breaks()
        {
            string path = TempPath("book.xlsx");
            var xlsx = new egXlsx();
            xlsx.Create(path);
            xlsx.SheetAdd("Events", new List<double> { 20, 40 });
            uint boxed = xlsx.CellFormatCreate(egXlsx.enFont.Arial8, egXlsx.enBorder.Thin, egXlsx.enHorizontalAlignment.Center, egXlsx.enVerticalAlignment.Top, true);
            xlsx.CellValueSet(1, 1, "Title", boxed);
            xlsx.CellValueSet("B", 1, "From");
            // The named style is expected to land on B1 as style index 1.
            xlsx.CellFormatSet(2, 1, egXlsx.enCellStyle.Arial11Bold);
            // Repeated text reuses its shared-string entry: the table holds "Title" once and A2
            // points to it by index.
            xlsx.CellValueSet(1, 2, "Title");
            xlsx.CellsMerge("A3", "B3");
            xlsx.RowHeightSet_Millimetres(2, 10);
            // The height round-trips within six decimal places; the stored row height is checked
            // in points further down.
            Assert.Equal(10, xlsx.RowHeightGet_Millimetres(2), 6);
            xlsx.RowBreakCreate(2);
            xlsx.SheetAdd("Notes");
            // This overload names its sheet, so "Other" goes to Notes and becomes the third shared
            // string.
            xlsx.CellValueSet("Notes", "A", 1, "Other");
            xlsx.SaveAndClose();

            using (var document = SpreadsheetDocument.Open(path, false))
            {
                var workbook = document.WorkbookPart;
                Assert.Equal(new[] { "Events", "Notes" }, workbook.Workbook.Descendants<Sheet>().Select(s => s.Name.Value));
                var strings = workbook.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(i => i.InnerText).ToList();
                Assert.Equal(new[] { "Title", "From", "Other" }, strings);

                // The first sheet's Id is a relationship id, resolved here to its worksheet part.
                var sheet = ((WorksheetPart)workbook.GetPartById(workbook.Workbook.Descendants<Sheet>().First().Id)).Worksheet;
                var cells = sheet.Descendants<Cell>().ToDictionary(c => c.CellReference.Value);
                Assert.Equal("Title", strings[int.Parse(cells["A2"].CellValue.Text)]);
                Assert.Equal(3u, cells["A1"].StyleIndex.Value);
                Assert.Equal(1u, cells["B1"].StyleIndex.Value);
                var format = workbook.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>().ElementAt(3);
                Assert.Equal(new uint[] { 2, 1 }, new[] { format.FontId.Value, format.BorderId.Value });
                Assert.Equal(HorizontalAlignmentValues.Center, format.Alignment.Horizontal.Value);
                Assert.Equal("A3:B3", sheet.Descendants<MergeCell>().Single().Reference.Value);
                Assert.Equal(egUnits.Millimetres2Points(10), sheet.Descendants<Row>().Single(r => r.RowIndex == 2).Height.Value, 6);
                Assert.Equal(2u, sheet.Descendants<Break>().Single().Id.Value);
            }
        }

        [Fact]
        public void An_xlsx_by_plain_file_name_keeps_rows_sorted_and_reads_an_unset_height_as_zero()
        {
            // A bare file name resolves against the current directory, and the finally block
            // deletes it even when an assert fails.
            string name = Path.GetRandomFileName() + ".xlsx";
            try
            {
                var xlsx = new egXlsx();
                xlsx.Create(name);
                xlsx.SheetAdd("Rows");
                // Row 3 is written before row 1, and row 2 only gets a height, yet the saved rows
                // are expected as 1, 2, 3. The writer must keep rows in index order and include a
                // height-only row.
                xlsx.CellValueSet("A", 3, "third");
                xlsx.CellValueSet("A", 1, "first");
                xlsx.RowHeightSet_Points(2, 20);
                // Row 4 was never touched, so its height reads as zero.
                Assert.Equal(0, xlsx.RowHeightGet_Millimetres(4));
                xlsx.SaveAndClose();

                using (var document = SpreadsheetDocument.Open(name, false))
                {
                    var rows = document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>();
                    Assert.Equal(new uint[] { 1, 2, 3 }, rows.Select(r => r.RowIndex.Value));
                }
            }
            finally
            {
                System.IO.File.Delete(name);
            }
        }

        [Fact]
        public void Files_are_zipped_with_repeated_names_numbered_and_folders_kept()
        {
            string zipPath = TempPath("files.zip");
            string first = TempPath("a.txt");
            // Same file name as first but in a different random folder.
            string second = TempPath("a.txt");
            // These folders must be made by hand because TempPath creates nothing.
            Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
            Directory.CreateDirectory(Path.GetDirectoryName(first));
            Directory.CreateDirectory(Path.GetDirectoryName(second));
            System.IO.File.WriteAllText(first, "first");
            System.IO.File.WriteAllText(second, "second");

            var zip = new egZip();
            zip.Create(zipPath);
            zip.AddFile(first);
            zip.AddFile(second);
            // The second argument puts the entry under a folder, so "dir/a.txt" does not clash
            // with the root "a.txt".
            zip.AddFile(first, "dir");
            zip.SaveAndClose();

            using (var archive = ZipFile.OpenRead(zipPath))
            {
                // That entry is filtered out so only the added files are compared.
                var entries = archive.Entries.Where(e => e.FullName != "[Content_Types].xml")
                    .ToDictionary(e => e.FullName, e => new StreamReader(e.Open(), Encoding.UTF8).ReadToEnd());
                // The second "a.txt" is renamed "a_1.txt", with the number placed before the
                // extension.
                Assert.Equal(new Dictionary<string, string> { { "a.txt", "first" }, { "a_1.txt", "second" }, { "dir/a.txt", "first" } }, entries);
            }
        }

        [Fact]
        public void Units_and_sizes_convert()
        {
            // 25.4 mm is one inch, which is 72 points.
            Assert.Equal(72, egUnits.Millimetres2Points(25.4), 9);
            Assert.Equal(25.4, egUnits.Points2Millimetres(72), 9);
            Assert.Equal(1, egUnits.Points2Inches(72), 9);

            // The invariant culture makes "1.5" use a point as its decimal separator.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // 1536 / 1024 = 1.5.
            Assert.Equal("1.5 kB", meldaNix.BytesToString(1536));
            Assert.Equal("1 MB", meldaNix.BytesToString(meldaNix.megabyte));
            Assert.Equal("2 GB", meldaNix.BytesToString(2 * meldaNix.gigabyte));
            Assert.Equal("500 bytes", meldaNix.BytesToString(500));
            Assert.Equal("0 KB", meldaNix.BytesToString(0));
            Assert.Equal("2 kB", meldaNix.KilobytesToString(2));
            // 2047 bytes is just under 2 KB, yet the result is 1, so the conversion truncates
            // instead of rounding.
            Assert.Equal(1, meldaNix.BytesToKilobytes(2047));
        }
    }
}
