// Stand-in for Microsoft Excel driven through COM (Microsoft.Office.Interop.Excel), a plain stand-in,
// not the real product. It reports itself as an installed Excel 2016 ("16.0"), keeps the cells
// written into the active sheet, and SaveAs writes them as an Excel 97-2003 workbook (.xls) with
// NPOI (HSSFWorkbook). Nothing is shown on screen.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143
    }

    public enum XlSaveAsAccessMode
    {
        xlShared = 2
    }

    public enum XlSaveConflictResolution
    {
        xlLocalSessionChanges = 2
    }

    public class Application
    {
        public string Version { get { return "16.0"; } }

        public bool Visible { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public _Workbook Add(object Template)
        {
            return new _Workbook();
        }
    }

    public class _Workbook
    {
        public object ActiveSheet { get; } = new _Worksheet();

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            _Worksheet blatt = (_Worksheet)ActiveSheet;
            HSSFWorkbook mappe = new HSSFWorkbook();
            ISheet sheet = mappe.CreateSheet("Sheet1");
            foreach (KeyValuePair<Tuple<int, int>, object> zelle in blatt.Cells.Werte)
            {
                IRow row = sheet.GetRow(zelle.Key.Item1 - 1) ?? sheet.CreateRow(zelle.Key.Item1 - 1);
                ICell cell = row.CreateCell(zelle.Key.Item2 - 1);
                if (zelle.Value is string)
                    cell.SetCellValue((string)zelle.Value);
                else
                    cell.SetCellValue(Convert.ToDouble(zelle.Value));
            }
            using (FileStream fs = new FileStream((string)Filename, FileMode.Create, FileAccess.Write))
                mappe.Write(fs);
        }
    }

    public class _Worksheet
    {
        public Range Cells { get; } = new Range();
    }

    // The cells of a sheet, indexed 1-based by row and column as in Excel.
    public class Range
    {
        internal readonly Dictionary<Tuple<int, int>, object> Werte = new Dictionary<Tuple<int, int>, object>();

        public object this[object RowIndex, object ColumnIndex]
        {
            set { Werte[Tuple.Create(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex))] = value; }
        }
    }
}
