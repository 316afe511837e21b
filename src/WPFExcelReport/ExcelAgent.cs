/*
 * Open loads a template workbook, and CreateNewSheet clones one of its sheets as the working sheet
 * and records the output file. The cell, hide and insert calls then act on that sheet, and Save
 * writes the workbook out. Open must come before CreateNewSheet, and both before any cell call,
 * since together they set the workbook and sheet fields. Rows and columns are counted from 1
 * outside and turned into NPOI's zero-based indices inside.
 */
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
namespace WPFExcelReport
{
    /// <summary>
    /// Writes the reports into .xls workbooks made from a template, through NPOI
    /// </summary>
    public class ExcelAgent
    {
        public string Company;
        public string strExcelFile;
        public string FileName;
        private HSSFWorkbook workbook;
        private ISheet sheet;

        public void Open(string template)
        {
            using (FileStream fs = File.OpenRead(template))
            {
                workbook = new HSSFWorkbook(fs);
            }
        }

        /// <summary>
        /// The report goes to file, on a copy of the template sheet named newSheet
        /// </summary>
        public void CreateNewSheet(string file, string templateSheet, string newSheet, string password, string option)
        {
            FileName = file;
            // The clone is appended to the workbook, so its index is looked up before it is
            // renamed and made the active, selected tab.
            sheet = workbook.CloneSheet(workbook.GetSheetIndex(templateSheet));
            int index = workbook.GetSheetIndex(sheet);
            workbook.SetSheetName(index, newSheet);
            workbook.SetActiveSheet(index);
            workbook.SetSelectedTab(index);
        }

        /// <summary>
        /// Writes into the cell that the template's defined name points to
        /// </summary>
        public void SetCellValue(string name, object value, bool blSet)
        {
            // A name referring to Sheet1!$B$3 gives Row 2 and Col 1 from zero, which are passed on
            // as 3 and 2. Only the cell position is used, and the value lands in the working
            // sheet.
            CellReference cr = new CellReference(workbook.GetName(name).RefersToFormula);
            SetCellValue(cr.Row + 1, cr.Col + 1, value, blSet);
        }

        /// <summary>
        /// row and column as Excel counts them, from 1
        /// </summary>
        public void SetCellValue(int row, int column, object value, bool blSet)
        {
            ICell cell = GetCell(row, column);
            // Numeric types become doubles so Excel stores them as numbers; anything else is
            // written as its ToString text.
            if (value is int || value is short || value is long || value is double || value is decimal)
                cell.SetCellValue(Convert.ToDouble(value));
            else
                cell.SetCellValue(value.ToString());
        }

        public object GetCellValue(int row, int column)
        {
            IRow r = sheet.GetRow(row - 1);
            ICell cell = r == null ? null : r.GetCell(column - 1);
            return cell == null ? "" : cell.ToString();
        }

        /// <summary>
        /// The number of cells in the range that hold a value
        /// </summary>
        public object GetRangeValue(int rowBegin, int rowEnd, int colBegin, int colEnd)
        {
            int count = 0;
            // Bounds are inclusive, and a cell holding an empty string counts as empty; rows 1–2
            // by columns 1–3 with four filled cells give "4".
            for (int r = rowBegin; r <= rowEnd; r++)
                for (int c = colBegin; c <= colEnd; c++)
                    if ((string)GetCellValue(r, c) != "")
                        count++;
            return count.ToString();
        }

        public void HideRows(int rowBegin, int colBegin, int rowEnd, int colEnd)
        {
            for (int r = rowBegin; r <= rowEnd; r++)
                GetCell(r, colBegin).Row.ZeroHeight = true;
        }

        public void InsertRows(int row, int count)
        {
            // Rows from row down to the last move down by count, so InsertRows(5, 2) leaves rows 5
            // and 6 empty.
            sheet.ShiftRows(row - 1, sheet.LastRowNum, count);
        }

        public void Save(string file)
        {
            // An empty file argument reuses the name given to CreateNewSheet; File.Create
            // overwrites an existing file.
            using (FileStream fs = File.Create(file == "" ? FileName : file))
            {
                workbook.Write(fs);
            }
        }

        public void Close()
        {
            workbook.Close();
            workbook = null;
        }

        private ICell GetCell(int row, int column)
        {
            // Missing rows and cells are created, so writes and HideRows always get a cell.
            IRow r = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            return r.GetCell(column - 1) ?? r.CreateCell(column - 1);
        }
    }
}
