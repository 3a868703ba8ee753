/*
 * Builds a new .xlsx workbook with the Open XML SDK. Create makes the package, a fixed stylesheet
 * and an empty sheet list, and SheetAdd then appends worksheets, making each new one active. Cell,
 * row-height, merge and row-break calls work on the active worksheet or on a sheet found by name,
 * and they create missing rows and cells in order as they go. Every text value goes through one
 * shared string table, and cells choose a style by its index in the stylesheet's cellXfs list,
 * which the enums mirror and CellFormatCreate extends. Create must run first and Close last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace obriLix.bravaNix.egOpenXmlFormat
{
    /// <summary>
    /// Holds one open SpreadsheetDocument from Create until Close. Every other member reaches the
    /// workbook through spreadSheet, so Create has to run before any of them.
    /// </summary>
    public class egXlsx
    {
        /// <summary>
        /// Set only by Create; workbookPart and the other private properties read through it.
        /// </summary>
        private SpreadsheetDocument spreadSheet;

        /// <summary>
        /// Cast to int these give 0, 1 and 2, the positions of the three cell formats that
        /// StylesheetCreate writes into cellXfs, so the order of the values must stay in step with
        /// that list.
        /// </summary>
        public enum enCellStyle
        {
            Empty,
            Arial11Bold,
            WrapText
        }

        /// <summary>
        /// CellFormatCreate matches each name, ignoring case, to the same-named
        /// HorizontalAlignmentValues member; a name with no counterpart would make Enum.Parse
        /// throw.
        /// </summary>
        public enum enHorizontalAlignment
        {
            General,
            Left,
            Right,
            Center
        }

        /// <summary>
        /// Matched by name, ignoring case, to VerticalAlignmentValues in CellFormatCreate.
        /// </summary>
        public enum enVerticalAlignment
        {
            Top,
            Bottom,
            Center
        }

        /// <summary>
        /// The order matches the fonts appended in StylesheetCreate (Arial 11, Arial 11 bold, Arial
        /// 8), because FontGetId uses the enum value as the font id.
        /// </summary>
        public enum enFont
        {
            Arial11,
            Arial11Bold,
            Arial8
        }

        /// <summary>
        /// Value 0 is the border with no lines and 1 is the thin border on all four sides, in the
        /// order StylesheetCreate appends them.
        /// </summary>
        public enum enBorder
        {
            None,
            Thin
        }

        /// <summary>
        /// Default, like a null orientation, is written as OrientationValues.Default.
        /// </summary>
        public enum enPageOrientation
        {
            Default,
            Landscape,
            Portrait
        }

        /// <summary>
        /// Page margins held in inches, the unit that PageMargins is written in; SheetAdd copies
        /// them as they are.
        /// </summary>
        public struct stMargins
        {
            public double Left_Inches;
            public double Right_Inches;
            public double Top_Inches;
            public double Bottom_Inches;
            public double Header_Inches;
            public double Footer_Inches;

            /// <summary>
            /// Takes millimetres and converts each one with egUnits.Millimetres2Inches, so callers
            /// never supply inches.
            /// </summary>
            public stMargins(double left_Millimetres, double right_Millimetres, double top_Millimetres,
                double bottom_Millimetres, double header_Millimetres, double footer_Millimetres)
            {
                Left_Inches = egUnits.Millimetres2Inches(left_Millimetres);
                Right_Inches = egUnits.Millimetres2Inches(right_Millimetres);
                Top_Inches = egUnits.Millimetres2Inches(top_Millimetres);
                Bottom_Inches = egUnits.Millimetres2Inches(bottom_Millimetres);
                Header_Inches = egUnits.Millimetres2Inches(header_Millimetres);
                Footer_Inches = egUnits.Millimetres2Inches(footer_Millimetres);
            }
        }


        /// <summary>
        /// Must be called before any other member. It leaves a workbook with styles but no
        /// worksheet, so SheetAdd has to follow before any cell, row or merge call.
        /// </summary>
        public void Create(string newFilePath)
        {
            // The target directory is created if needed, so the file can be created under a new
            // folder. A plain file name resolves to the current directory.
            var di = Path.GetDirectoryName(Path.GetFullPath(newFilePath));
            if (!Directory.Exists(di))
            {
                Directory.CreateDirectory(di);
            }
            spreadSheet = SpreadsheetDocument.Create(newFilePath, SpreadsheetDocumentType.Workbook);
            var wbp = spreadSheet.AddWorkbookPart();
            wbp.Workbook = new Workbook();

            // The styles part is created here once; CellFormatCreate and every style index given
            // to a cell refer to the stylesheet it holds.
            var sp = wbp.AddNewPart<WorkbookStylesPart>();
            sp.Stylesheet = StylesheetCreate();
            sp.Stylesheet.Save();


            // SheetAdd appends one Sheet entry here per worksheet, and the sheets property finds
            // this element with GetFirstChild.
            spreadSheet.WorkbookPart.Workbook.AppendChild(new Sheets());
        }

        /// <summary>
        /// Builds one entry of the fonts list. Bold and Italic elements are added only when asked
        /// for, so leaving them out gives regular text.
        /// </summary>
        private static Font FontCreate(string name, double size, bool bold, bool italic)
        {
            var ft = new Font();
            {
                var fontname = new FontName
                {
                    Val = StringValue.FromString(name)
                };
                ft.FontName = fontname;

                var fontSize = new FontSize
                {
                    Val = new DoubleValue(size)
                };
                ft.FontSize = fontSize;
                if (bold)
                {
                    var b = new Bold();
                    ft.Append(b);
                }
                if (italic)
                {
                    var i = new Italic();
                    ft.Append(i);
                }
            }

            return ft;
        }

        /// <summary>
        /// For an enum, GetHashCode returns its underlying int value, so Arial11Bold gives 1, the
        /// position of the bold font in the fonts list.
        /// </summary>
        private static uint FontGetId(enFont font)
        {
            return (uint) font.GetHashCode();
        }

        /// <summary>
        /// As with fonts, the enum value is the border's index: None gives 0 and Thin gives 1.
        /// </summary>
        private static uint BorderGetId(enBorder border)
        {
            return (uint) border.GetHashCode();
        }


        /// <summary>
        /// Adds a new cell format and returns its cellXfs index, for passing as styleIndexId.
        /// Number format, fill and base format are always 0.
        /// </summary>
        public uint CellFormatCreate(enFont font, enBorder border, enHorizontalAlignment horizontalAlignment,
            enVerticalAlignment verticalAlignment, bool wrapText)
        {
            var fontId = FontGetId(font);
            var borderId = BorderGetId(border);
            var hvalue = (HorizontalAlignmentValues)Enum.Parse(typeof(HorizontalAlignmentValues),
                horizontalAlignment.ToString(), true);
            var vvalue = (VerticalAlignmentValues)Enum.Parse(typeof(VerticalAlignmentValues),
                verticalAlignment.ToString(), true);

            var cf = _cellFormatCreate(0, fontId, 0, borderId, 0, false, wrapText, hvalue, vvalue);
            // Single throws unless the stylesheet has exactly one cellXfs element, which
            // StylesheetCreate writes.
            var css = (CellFormats) workbookStylePart.Stylesheet.Elements().Single(e => e.LocalName == "cellXfs");
            css.Append(cf);
            // Count is rebuilt from the child count, and the new entry is the last one. Right
            // after Create, cellXfs holds 3 entries, so the first call brings the count to 4 and
            // returns 3.
            css.Count = UInt32Value.FromUInt32((uint) css.ChildElements.Count);
            return css.Count - 1;
        }

        /// <summary>
        /// Builds one cellXfs entry. An Alignment child, with ApplyAlignment set, is added only
        /// when wrapping or an alignment is asked for, so plain formats carry no alignment at all.
        /// </summary>
        private static CellFormat _cellFormatCreate(uint numberFormatId, uint fontId, uint fillId, uint borderId,
            uint formatId, bool applyNumberFormat, bool wrapText, HorizontalAlignmentValues? horizontalAlignment = null,
            VerticalAlignmentValues? verticalAlignment = null)
        {
            var cf = new CellFormat();
            {
                cf.NumberFormatId = numberFormatId;
                cf.FontId = fontId;
                cf.FillId = fillId;
                cf.BorderId = borderId;
                cf.FormatId = formatId;
                cf.ApplyNumberFormat = BooleanValue.FromBoolean(applyNumberFormat);

                if (wrapText || horizontalAlignment.HasValue || verticalAlignment.HasValue)
                {
                    var alignment = new Alignment();
                    {
                        alignment.WrapText = wrapText;
                        if (horizontalAlignment.HasValue)
                        {
                            alignment.Horizontal = horizontalAlignment.Value;
                        }
                        if (verticalAlignment.HasValue)
                        {
                            alignment.Vertical = verticalAlignment.Value;
                        }
                    }
                    cf.ApplyAlignment = true;
                    cf.Append(alignment);
                }
            }
            return cf;
        }

        /// <summary>
        /// Builds the fixed stylesheet. The positions of the fonts, fills, borders and cell formats
        /// in their lists are the ids that the enums and FontGetId, BorderGetId and enCellStyle
        /// rely on.
        /// </summary>
        private static Stylesheet StylesheetCreate()
        {
            var ss = new Stylesheet();
            {
                // Font ids 0, 1 and 2, matching enFont.
                var fts = new Fonts();
                {
                    fts.Append(FontCreate("Arial", 11.0, false, false));
                    fts.Append(FontCreate("Arial", 11.0, true, false));
                    fts.Append(FontCreate("Arial", 8.0, false, false));

                    // Every list's Count attribute is set from its number of children, as the
                    // schema expects the count to agree.
                    fts.Count = UInt32Value.FromUInt32((uint) fts.ChildElements.Count);
                }
                // Fill ids index this list; every cell format built in this file uses fill 0.
                var fills = new Fills();
                {
                    {
                        var fill = new Fill();
                        {
                            var patternFill = new PatternFill();
                            {
                                patternFill.PatternType = PatternValues.None;
                            }
                            fill.PatternFill = patternFill;
                        }
                        fills.Append(fill);
                    }
                    {
                        var fill = new Fill();
                        {
                            var patternFill = new PatternFill();
                            {
                                patternFill.PatternType = PatternValues.Gray125;
                            }
                            fill.PatternFill = patternFill;
                        }
                        fills.Append(fill);
                    }
                    {
                        var fill = new Fill();
                        {
                            var green = HexBinaryValue.FromString("556b2f");
                            var patternFill = new PatternFill();
                            {
                                patternFill.PatternType = PatternValues.Solid;
                                patternFill.ForegroundColor = new ForegroundColor();
                                patternFill.ForegroundColor.Rgb = green;
                                patternFill.BackgroundColor = new BackgroundColor();
                                // The background takes the foreground's value, so both colors of
                                // the solid fill are the same.
                                patternFill.BackgroundColor.Rgb = patternFill.ForegroundColor.Rgb;
                            }
                            fill.PatternFill = patternFill;
                        }
                        fills.Append(fill);
                    }


                    fills.Count = UInt32Value.FromUInt32((uint) fills.ChildElements.Count);
                }
                // Border 0 has empty edges and border 1 has thin left, right, top and bottom
                // edges; in both, the diagonal is empty.
                var borders = new Borders();
                {
                    {
                        var border = new Border();
                        {
                            border.LeftBorder = new LeftBorder();
                            border.RightBorder = new RightBorder();
                            border.TopBorder = new TopBorder();
                            border.BottomBorder = new BottomBorder();
                            border.DiagonalBorder = new DiagonalBorder();
                        }
                        borders.Append(border);
                    }
                    {
                        var border = new Border();
                        {
                            border.LeftBorder = new LeftBorder();
                            border.LeftBorder.Style = BorderStyleValues.Thin;
                            border.RightBorder = new RightBorder();
                            border.RightBorder.Style = BorderStyleValues.Thin;
                            border.TopBorder = new TopBorder();
                            border.TopBorder.Style = BorderStyleValues.Thin;
                            border.BottomBorder = new BottomBorder();
                            border.BottomBorder.Style = BorderStyleValues.Thin;
                            border.DiagonalBorder = new DiagonalBorder();
                        }
                        borders.Append(border);
                    }


                    borders.Count = UInt32Value.FromUInt32((uint) borders.ChildElements.Count);
                }
                // The single base format, id 0, which the FormatId of the cell formats and the
                // Normal cell style point to.
                var cf = new CellStyleFormats();
                {
                    var cf0 = new CellFormat();
                    {
                        cf0.NumberFormatId = 0;
                        cf0.FontId = 0;
                        cf0.FillId = 0;
                        cf0.BorderId = 0;
                    }
                    cf.Append(cf0);

                    cf.Count = UInt32Value.FromUInt32((uint) cf.ChildElements.Count);
                }
                // Number format ids below 164 are taken by built-in formats, so the custom ones
                // here get 164, 165, 166 and 167 in turn.
                uint iExcelIndex = 164;
                var nfs = new NumberingFormats();
                var cfs = new CellFormats();
                {
                    // cellXfs index 0, the default style that enCellStyle.Empty refers to.
                    var cf0 = new CellFormat();
                    {
                        cf0.NumberFormatId = 0;
                        cf0.FontId = 0;
                        cf0.FillId = 0;
                        cf0.BorderId = 0;
                        cf0.FormatId = 0;
                    }
                    cfs.Append(cf0);

                    var nf = new NumberingFormat();
                    {
                        nf.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
                        nf.FormatCode = StringValue.FromString("dd/mm/yyyy hh:mm:ss");
                    }
                    nfs.Append(nf);
                    // Kept so that the bold cell format below can use the date-time format's id,
                    // 164.
                    var nfDateTime = nf;

                    nf = new NumberingFormat();
                    {
                        nf.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
                        nf.FormatCode = StringValue.FromString("#,##0.0000");
                    }
                    nfs.Append(nf);

                    nf = new NumberingFormat();
                    {
                        nf.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
                        nf.FormatCode = StringValue.FromString("#,##0.00");
                    }
                    nfs.Append(nf);

                    nf = new NumberingFormat();
                    {
                        nf.NumberFormatId = UInt32Value.FromUInt32(iExcelIndex++);
                        nf.FormatCode = StringValue.FromString("@");
                    }
                    nfs.Append(nf);

                    /* bold and rest */
                    {
                        // cellXfs index 1, used by enCellStyle.Arial11Bold: bold Arial 11 with the
                        // date-time number format switched on through ApplyNumberFormat.
                        var cellFormat = new CellFormat();
                        cellFormat.NumberFormatId = nfDateTime.NumberFormatId;
                        cellFormat.FontId = FontGetId(enFont.Arial11Bold);
                        cellFormat.FillId = 0;
                        cellFormat.BorderId = 0;
                        cellFormat.FormatId = 0;
                        cellFormat.ApplyNumberFormat = BooleanValue.FromBoolean(true);

                        cfs.Append(cellFormat);
                    }


                    // cellXfs index 2, used by enCellStyle.WrapText: default font and border with
                    // text wrapping and no alignment set.
                    cfs.Append(_cellFormatCreate(0, 0, 0, 0, 0, false, true, null, null));


                    nfs.Count = UInt32Value.FromUInt32((uint) nfs.ChildElements.Count);
                    cfs.Count = UInt32Value.FromUInt32((uint) cfs.ChildElements.Count);
                }

                // The parts are appended in the order that the stylesheet schema lays its children
                // out: numFmts, fonts, fills, borders, cellStyleXfs, cellXfs, cellStyles, dxfs,
                // tableStyles.
                ss.Append(nfs);
                ss.Append(fts);
                ss.Append(fills);

                ss.Append(borders);
                ss.Append(cf);
                ss.Append(cfs);

                // The one named cell style, Normal, tied to base format 0.
                var css = new CellStyles();
                {
                    var cs = new CellStyle();
                    {
                        cs.Name = StringValue.FromString("Normal");
                        cs.FormatId = 0;
                        cs.BuiltinId = 0;
                    }
                    css.Append(cs);

                    css.Count = UInt32Value.FromUInt32((uint) css.ChildElements.Count);
                }
                ss.Append(css);
                // The differential formats and table styles are written empty, with only default
                // table and pivot style names.
                var dfs = new DifferentialFormats();
                {
                    dfs.Count = 0;
                }
                ss.Append(dfs);
                var tss = new TableStyles();
                {
                    tss.Count = 0;
                    tss.DefaultTableStyle = StringValue.FromString("TableStyleMedium9");
                    tss.DefaultPivotStyle = StringValue.FromString("PivotStyleLight16");
                }
                ss.Append(tss);
            }

            return ss;
        }


        /// <summary>
        /// Returns the workbook's shared string part and adds one on first use, so after the first
        /// call each access returns that same part.
        /// </summary>
        private SharedStringTablePart sharedStringPart
        {
            get
            {
                SharedStringTablePart sp;
                if (spreadSheet.WorkbookPart.GetPartsOfType<SharedStringTablePart>().Count() > 0)
                {
                    sp = spreadSheet.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
                }
                else
                {
                    sp = spreadSheet.WorkbookPart.AddNewPart<SharedStringTablePart>();
                }

                return sp;
            }
        }

        /// <summary>
        /// Backing field for WorksheetPartActive; SheetAdd and SheetSetActive set it.
        /// </summary>
        private WorksheetPart _worksheetPartActive;

        /// <summary>
        /// When nothing has been made active yet, the getter falls back to the first worksheet
        /// part. First throws if the workbook has no worksheet, so SheetAdd must have run.
        /// </summary>
        private WorksheetPart WorksheetPartActive
        {
            get
            {
                if (_worksheetPartActive == null)
                {
                    _worksheetPartActive = workbookPart.WorksheetParts.First();
                }
                return _worksheetPartActive;
            }
            set
            {
                _worksheetPartActive = value;
            }
        }


        private Worksheet WorksheetActive
        {
            get { return WorksheetPartActive.Worksheet; }
        }

        /// <summary>
        /// The name is looked up through SheetGet. An unknown name returns null there, and
        /// WorksheetPartGet then throws on its Id.
        /// </summary>
        public void SheetSetActive(string sheetName)
        {
            WorksheetPartActive = WorksheetPartGet(sheetName);
        }

        /// <summary>
        /// Writes to the active sheet; the cell and its row are created if missing.
        /// </summary>
        public void CellValueSet(string columnName, uint rowIndex, string cellValue)
        {
            CellValueSet(WorksheetPartActive, columnName, rowIndex, cellValue);
        }

        /// <summary>
        /// Takes the first run of letters, so "AB12" gives "AB".
        /// </summary>
        private static string cellName2ColumnName(string cellName)
        {
            // Create a regular expression to match the column name portion of the cell name.
            var regex = new Regex("[A-Za-z]+");
            var match = regex.Match(cellName);
            return match.Value;
        }

        /// <summary>
        /// Takes the first run of digits, so "AB12" gives 12; a name with no digits makes
        /// uint.Parse throw.
        /// </summary>
        private static uint cellName2RowIndex(string cellName)
        {
            // Create a regular expression to match the row index portion of the cell name.
            var regex = new Regex(@"\d+");
            var match = regex.Match(cellName);
            return uint.Parse(match.Value);
        }

        private static string columnIndex2columnName(uint i)
        {
            var ret = "";
            // 1 to 26 give A to Z, 27 gives AA, 28 gives "AB" and 53 gives "BA". Index 0 gets no
            // column letters.
            while (i > 0)
            {
                // Decrementing first makes the letters a base-26 count with no zero digit. For 28,
                // i becomes 27, 27 % 26 = 1 gives B, and 27 / 26 = 1; that 1 becomes 0 and gives
                // A, which makes "AB".
                i--;
                ret = (char)('A' + i % 26) + ret;
                i /= 26;
            }
            return ret;
        }

        /// <summary>
        /// Column indexes start at 1, so 1 is column A.
        /// </summary>
        public void CellValueSet(uint columnIndex, uint rowIndex, string cellValue)
        {
            CellValueSet(WorksheetPartActive, columnIndex2columnName(columnIndex), rowIndex, cellValue);
        }

        /// <summary>
        /// The value is written first, and that creates the cell and its row; the style is then set
        /// on the same cell of the active sheet.
        /// </summary>
        public void CellValueSet(uint columnIndex, uint rowIndex, string cellValue, uint styleIndexId)
        {
            CellValueSet(columnIndex, rowIndex, cellValue);
            CellFormatSet(columnIndex, rowIndex, styleIndexId);
        }

        /// <summary>
        /// Writes to the named sheet without changing which sheet is active.
        /// </summary>
        public void CellValueSet(string sheetName, string columnName, uint rowIndex, string cellValue)
        {
            var wsp = WorksheetPartGet(sheetName);
            CellValueSet(wsp, columnName, rowIndex, cellValue);
        }

        /// <summary>
        /// The cell stores the shared string index, not the text, and DataType SharedString tells
        /// readers to look it up. A number is therefore stored as text: the first distinct string
        /// in the table gives the value "0".
        /// </summary>
        private void CellValueSet(WorksheetPart worksheetPart, string columnName, uint rowIndex, string cellValue)
        {
            var iSharedStringItem = InsertSharedStringItem(cellValue);
            var cell = CellGet(columnName, rowIndex, worksheetPart);
            cell.CellValue = new CellValue(iSharedStringItem.ToString());
            cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
        }

        /// <summary>
        /// The enum's int value (0, 1 or 2) is used as the cellXfs index of one of the three
        /// formats built by StylesheetCreate.
        /// </summary>
        public void CellFormatSet(uint colIndex, uint rowIndex, enCellStyle style)
        {
            CellFormatSet(WorksheetPartActive, columnIndex2columnName(colIndex), rowIndex, (uint) style.GetHashCode());
        }

        /// <summary>
        /// styleIndexId is a cellXfs index, such as one returned by CellFormatCreate.
        /// </summary>
        public void CellFormatSet(uint colIndex, uint rowIndex, uint styleIndexId)
        {
            CellFormatSet(WorksheetPartActive, columnIndex2columnName(colIndex), rowIndex, styleIndexId);
        }

        public void CellFormatSet(string sheetName, string columnName, uint rowIndex, enCellStyle style)
        {
            CellFormatSet(sheetName, columnName, rowIndex, (uint) style.GetHashCode());
        }

        public void CellFormatSet(string sheetName, string columnName, uint rowIndex, uint styleIndex)
        {
            CellFormatSet(WorksheetPartGet(sheetName), columnName, rowIndex, styleIndex);
        }

        /// <summary>
        /// CellGet creates the cell if it is missing, so a style can be set on an empty cell before
        /// any value is.
        /// </summary>
        private void CellFormatSet(WorksheetPart worksheetPart, string columnName, uint rowIndex, uint styleIndex)
        {
            var cell = CellGet(columnName, rowIndex, worksheetPart);

            cell.StyleIndex = styleIndex;
        }


        /// <summary>
        /// Returns the index of text in the shared string table, adding the text only if no item
        /// has the same InnerText, so repeated values share one entry.
        /// </summary>
        private int InsertSharedStringItem(string text)
        {
            if (sharedStringPart.SharedStringTable == null)
            {
                sharedStringPart.SharedStringTable = new SharedStringTable();
            }
            var i = 0;

            // A linear scan, so each call costs time in proportion to the table's size. If the
            // table holds "a" and "b", the text "b" returns 1.
            foreach (var item in sharedStringPart.SharedStringTable.Elements<SharedStringItem>())
            {
                if (item.InnerText == text)
                {
                    return i;
                }

                i++;
            }

            // On a miss, i has counted every item, so the appended text's index equals the old
            // count: adding "c" after "a" and "b" returns 2. The table is saved after each
            // addition.
            sharedStringPart.SharedStringTable.AppendChild(new SharedStringItem(new Text(text)));
            sharedStringPart.SharedStringTable.Save();

            return i;
        }

        /// <summary>
        /// Splits a name such as "C7" into "C" and 7 before the lookup.
        /// </summary>
        private Cell CellGet(string cellName, Worksheet worksheet)
        {
            var columnName = cellName2ColumnName(cellName);
            var rowIndex = cellName2RowIndex(cellName);

            return CellGet(columnName, rowIndex, worksheet);
        }

        private Cell CellGet(string columnName, uint rowIndex, WorksheetPart worksheetPart)
        {
            return CellGet(columnName, rowIndex, worksheetPart.Worksheet);
        }

        /// <summary>
        /// Returns the cell with this reference, creating its row and the cell when missing. A new
        /// cell goes in front of the first cell that sorts after it.
        /// </summary>
        private Cell CellGet(string columnName, uint rowIndex, Worksheet worksheet)
        {
            var cellReference = columnName + rowIndex;

            // RowGet finds the row, or adds it in RowIndex order.
            var rw = RowGet(worksheet, rowIndex);

            // Existing cells are matched by their exact reference text, so a reference written in
            // lower case would not match.
            if (rw.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).Count() > 0)
            {
                return rw.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).First();
            }

            Cell refCell = null;
            foreach (var cell in rw.Elements<Cell>())
            {
                // The existing reference is left-padded with spaces to the new one's length, and
                // the comparison ignores case. For B5 and C5 with B5 missing, "C5" sorts after
                // "B5", so B5 goes in front of C5. Adding AA5 beside B5 compares " B5" with "AA5":
                // the space sorts first, so AA5 goes after B5.
                if (
                    (string.Compare(cell.CellReference.Value.PadLeft(cellReference.Length), cellReference, true) > 0))
                {
                    refCell = cell;
                    break;
                }
            }

            var newCell = new Cell
            {
                CellReference = cellReference
            };
            // If refCell is still null, InsertBefore appends the cell at the end of the row.
            return rw.InsertBefore(newCell, refCell);
        }

        /// <summary>
        /// egUnits converts the millimetres to points, the unit that row heights are stored in.
        /// </summary>
        public void RowHeightSet_Millimetres(uint rowIndex, double millimetres)
        {
            _rowHeightSet_Points(WorksheetActive, rowIndex, egUnits.Millimetres2Points(millimetres));
        }

        public void RowHeightSet_Points(uint rowIndex, double points)
        {
            _rowHeightSet_Points(WorksheetActive, rowIndex, points);
        }

        /// <summary>
        /// CustomHeight is set so the stored height is used rather than a height fitted to the
        /// contents. The row is created if missing.
        /// </summary>
        private void _rowHeightSet_Points(Worksheet worksheet, uint rowIndex, double points)
        {
            var row = RowGet(worksheet, rowIndex);
            row.CustomHeight = BooleanValue.FromBoolean(true);
            row.Height = points;
        }

        /// <summary>
        /// A row that is missing, or whose height was never set, gives 0 points and so 0
        /// millimetres.
        /// </summary>
        public double RowHeightGet_Millimetres(uint rowIndex)
        {
            return egUnits.Points2Millimetres(_rowHeightGet_Points(WorksheetActive, rowIndex));
        }

        private double _rowHeightGet_Points(Worksheet worksheet, uint rowIndex)
        {
            // A missing row, or one whose height was never set, gives 0 and is not added.
            var row = worksheet.GetFirstChild<SheetData>().Elements<Row>().FirstOrDefault(r => r.RowIndex == rowIndex);
            return row != null && row.Height != null ? row.Height.Value : 0;
        }

        /// <summary>
        /// A missing row is created and inserted in RowIndex order, so setting a cell or a height
        /// adds the row.
        /// </summary>
        private Row RowGet(Worksheet worksheet, uint rowIndex)
        {
            var sheetData = worksheet.GetFirstChild<SheetData>();
            Row row;
            if (sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).Count() != 0)
            {
                row = sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).First();
            }
            else
            {
                row = new Row
                {
                    RowIndex = rowIndex
                };
                // The new row goes in front of the first row with a higher index, or at the end
                // when there is none, so rows stay sorted. With rows 2 and 5, row 3 goes in front
                // of row 5.
                sheetData.InsertBefore(row, sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex > rowIndex));
            }
            return row;
        }

        /// <summary>
        /// Names are cell references such as "A1" and "C1", and they are merged on the active
        /// sheet.
        /// </summary>
        public void CellsMerge(string cell1Name, string cell2Name)
        {
            CellsMerge(WorksheetPartActive.Worksheet, cell1Name, cell2Name);
        }

        /// <summary>
        /// Both corner cells are created first, so the merged range has real cells at its ends.
        /// </summary>
        private void CellsMerge(Worksheet worksheet, string cell1Name, string cell2Name)
        {
            CellGet(cell1Name, worksheet);
            CellGet(cell2Name, worksheet);
            MergeCells mergeCells;
            // A worksheet keeps one mergeCells element, and each merge adds a child to it.
            if (worksheet.Elements<MergeCells>().Count() > 0)
            {
                mergeCells = worksheet.Elements<MergeCells>().First();
            }
            else
            {
                mergeCells = new MergeCells();

                // A new mergeCells goes after the first of these elements found, checking the one
                // that comes latest in the worksheet schema first, and after sheetData when none
                // is found. In a sheet from SheetAdd this places it after sheetData and in front
                // of pageMargins.
                if (worksheet.Elements<CustomSheetView>().Count() > 0)
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<CustomSheetView>().First());
                }
                else if (worksheet.Elements<DataConsolidate>().Count() > 0)
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<DataConsolidate>().First());
                }
                else if (worksheet.Elements<SortState>().Count() > 0)
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<SortState>().First());
                }
                else if (worksheet.Elements<AutoFilter>().Count() > 0)
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<AutoFilter>().First());
                }
                else if (worksheet.Elements<Scenarios>().Count() > 0)
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<Scenarios>().First());
                }
                else if (worksheet.Elements<ProtectedRanges>().Count() > 0)
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<ProtectedRanges>().First());
                }
                else if (worksheet.Elements<SheetProtection>().Count() > 0)
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<SheetProtection>().First());
                }
                else if (worksheet.Elements<SheetCalculationProperties>().Count() > 0)
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<SheetCalculationProperties>().First());
                }
                else
                {
                    worksheet.InsertAfter(mergeCells, worksheet.Elements<SheetData>().First());
                }
            }

            // The reference is the two names joined by a colon, such as "A1:C1".
            var mergeCell = new MergeCell()
            {
                Reference = new StringValue(cell1Name + ":" + cell2Name)
            };
            mergeCells.Append(mergeCell);
        }

        /// <summary>
        /// Resolves the sheet's relationship id to its worksheet part; an unknown name throws
        /// because SheetGet returns null.
        /// </summary>
        private WorksheetPart WorksheetPartGet(string sheetName)
        {
            var s = SheetGet(sheetName);
            return (WorksheetPart) workbookPart.GetPartById(s.Id);
        }

        private Sheet SheetGet(string sheetName)
        {
            // SingleOrDefault returns null for an unknown name and throws if two sheets share the
            // name.
            return sheets.Elements<Sheet>().SingleOrDefault(s => s.Name == sheetName);
        }

        private Sheets sheets
        {
            get
            {
                return workbookPart.Workbook.GetFirstChild<Sheets>();
            }
        }


        /// <summary>
        /// Null, and any value other than Landscape or Portrait, leaves OrientationValues.Default.
        /// </summary>
        private OrientationValues _pageOrientation2OrientationValues(enPageOrientation? pageOrientation)
        {
            var ov = OrientationValues.Default;
            if (pageOrientation.HasValue)
            {
                switch (pageOrientation.Value)
                {
                    case enPageOrientation.Landscape:
                        ov = OrientationValues.Landscape;
                        break;

                    case enPageOrientation.Portrait:
                        ov = OrientationValues.Portrait;
                        break;
                }
            }
            return ov;
        }

        /// <summary>
        /// Copies the inch values as they are; the millimetre conversion already happened in the
        /// stMargins constructor.
        /// </summary>
        private PageMargins _margins2PageMargins(stMargins from)
        {
            return new PageMargins
            {
                Left = from.Left_Inches,
                Right = from.Right_Inches,
                Top = from.Top_Inches,
                Bottom = from.Bottom_Inches,
                Header = from.Header_Inches,
                Footer = from.Footer_Inches
            };
        }

        public void SheetAdd(string name)
        {
            // Adds a sheet with default column widths, margins and page setup.
            SheetAdd(name, null);
        }

        public void SheetAdd(string name, List<double> columnWidth)
        {
            SheetAdd(name, columnWidth, null, null);
        }

        /// <summary>
        /// Adds a worksheet, registers it in the workbook's sheet list, makes it the active sheet
        /// and saves the workbook. The children are appended in worksheet schema order: cols,
        /// sheetData, pageMargins, pageSetup, rowBreaks.
        /// </summary>
        public void SheetAdd(string name, List<double> columnWidth, enPageOrientation? pageOrientation, stMargins? margins)
        {

            var ws = new Worksheet();
            {
                // Each width gets its own column element: list index 0 sets column 1, index 1 sets
                // column 2, and so on.
                if (columnWidth != null && columnWidth.Count > 0)
                {
                    var cs = new Columns();
                    {
                        uint icol = 1;
                        foreach (var width in columnWidth)
                        {
                            cs.Append(ColumnCreate(icol, icol, width));
                            icol++;
                        }
                    }
                    ws.Append(cs);
                }
                {
                    var sd = new SheetData();
                    ws.Append(sd);
                }
                // PageMargins and PageSetup are written only when their arguments have values.
                if (margins.HasValue)
                {
                    var pm = _margins2PageMargins(margins.Value);
                    ws.Append(pm);
                }
                if (pageOrientation.HasValue)
                {
                    var ps = new PageSetup();
                    {
                        ps.PaperSize = 9;
                        ps.Orientation = _pageOrientation2OrientationValues(pageOrientation);
                    }
                    ws.Append(ps);
                }
                {
                    // An empty rowBreaks element is always written, because RowBreakCreate expects
                    // to find exactly one.
                    var rebs = new RowBreaks();
                    rebs.Count = 0;
                    rebs.ManualBreakCount = 0;
                    ws.Append(rebs);
                }
            }


            var wspp = workbookPart.AddNewPart<WorksheetPart>();
            wspp.Worksheet = ws;

            wspp.Worksheet.Save();

            // The relationship id links the Sheet entry to this worksheet part, and
            // WorksheetPartGet follows it back.
            var relationshipId = workbookPart.GetIdOfPart(wspp);

            // The new sheet id is one more than the highest existing id, so the first sheet gets 1
            // and ids 1 and 3 lead to 4.
            uint sId = 1;
            if (sheets.Elements<Sheet>().Count() > 0)
            {
                sId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
            }

            var sheet = new Sheet()
            {
                Id = relationshipId,
                SheetId = sId,
                Name = name
            };
            sheets.Append(sheet);



            // The new sheet becomes active, so cell calls made straight after SheetAdd go to it.
            WorksheetPartActive = wspp;

            Save();
        }

        /// <summary>
        /// Adds a manual page break at rowIndex on the active sheet. It reads the backing field
        /// directly, so a sheet must have been added or made active, and that sheet must have the
        /// rowBreaks element that SheetAdd writes.
        /// </summary>
        public void RowBreakCreate(uint rowIndex)
        {
            var rebb = new Break();
            {
                rebb.Id = rowIndex;
                rebb.Max = 16383;
                rebb.ManualPageBreak = true;
            }
            var rebs = (RowBreaks) _worksheetPartActive.Worksheet.Elements().Single(e => e.LocalName == "rowBreaks");
            rebs.Append(rebb);
            // Both counters go up by one per break, so Count and ManualBreakCount stay equal to
            // the number of breaks.
            rebs.Count = UInt32Value.FromUInt32(rebs.Count + 1);
            rebs.ManualBreakCount = UInt32Value.FromUInt32(rebs.ManualBreakCount + 1);
        }

        /// <summary>
        /// Min and Max equal the same index when called from SheetAdd, so each column element
        /// covers one column. CustomWidth marks the width as set by hand.
        /// </summary>
        private static Column ColumnCreate(uint startColumnIndex, uint endColumnIndex, double columnWidth)
        {
            return new Column
            {
                Min = startColumnIndex,
                Max = endColumnIndex,
                Width = columnWidth,
                CustomWidth = true
            };
        }


        private WorkbookPart workbookPart
        {
            get { return spreadSheet.WorkbookPart; }
        }

        private WorkbookStylesPart workbookStylePart
        {
            get { return workbookPart.WorkbookStylesPart; }
        }

        private Workbook workbook
        {
            get { return workbookPart.Workbook; }
        }

        /// <summary>
        /// Writes the workbook part's XML. SheetAdd calls it after registering each sheet.
        /// </summary>
        public void Save()
        {
            workbook.Save();
        }

        /// <summary>
        /// Closes the package; no member can be used afterwards until Create runs again.
        /// </summary>
        public void Close()
        {
            spreadSheet.Close();
        }

        /// <summary>
        /// Saves the workbook part before closing the package.
        /// </summary>
        public void SaveAndClose()
        {
            this.Save();
            this.Close();
        }
    }
}
