// Small working replacement for the spreadsheet library SmartXLS: not the library. A work book is a
// grid of cells; a data table is imported into it and it is written as CSV, or read and written as
// xlsx through ClosedXML.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace SmartXLS
{
    public class WorkBook : IDisposable
    {
        readonly SortedDictionary<(int row, int col), string> cells = new SortedDictionary<(int row, int col), string>();

        public void readXLSX(string path)
        {
            cells.Clear();
            using (XLWorkbook book = new XLWorkbook(path))
            {
                foreach (IXLCell cell in book.Worksheet(1).CellsUsed())
                {
                    cells[(cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1)] = cell.GetFormattedString();
                }
            }
        }

        /// <summary>
        /// Puts the table's rows (at most maxRows, -1 for all) and first maxCols columns at the given
        /// zero-based row and column, under a header row when headers is set.
        /// </summary>
        public void ImportDataTable(DataTable table, bool headers, int firstRow, int firstCol, int maxRows, int maxCols)
        {
            int row = firstRow;
            int cols = Math.Min(maxCols, table.Columns.Count);
            if (headers)
            {
                for (int c = 0; c < cols; c++)
                {
                    cells[(row, firstCol + c)] = table.Columns[c].ColumnName;
                }
                row++;
            }
            foreach (DataRow dataRow in table.Rows.Cast<DataRow>().Take(maxRows < 0 ? int.MaxValue : maxRows))
            {
                for (int c = 0; c < cols; c++)
                {
                    cells[(row, firstCol + c)] = Convert.ToString(dataRow[c]);
                }
                row++;
            }
        }

        public void writeCSV(string path)
        {
            int cols = cells.Count == 0 ? 0 : cells.Keys.Max(k => k.col) + 1;
            IEnumerable<string> lines = cells.Keys.Select(k => k.row).Distinct().Select(r => string.Join(",", Enumerable.Range(0, cols).Select(c => Quote(cells.TryGetValue((r, c), out string v) ? v : string.Empty))));
            File.WriteAllLines(path, lines);
        }

        public void writeXLSX(string path)
        {
            using (XLWorkbook book = new XLWorkbook())
            {
                IXLWorksheet sheet = book.AddWorksheet("Sheet1");
                foreach (KeyValuePair<(int row, int col), string> cell in cells)
                {
                    sheet.Cell(cell.Key.row + 1, cell.Key.col + 1).Value = cell.Value;
                }
                book.SaveAs(path);
            }
        }

        static string Quote(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        public void Dispose()
        {
            cells.Clear();
        }
    }
}
