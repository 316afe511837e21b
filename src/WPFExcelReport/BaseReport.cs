/*
 * Serves as the report base. It fills named cells of the ExcelAgent's sheet from queues of pairs,
 * turns INTEX text into GB2312 along the way, and looks up yarn colour descriptions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
namespace WPFExcelReport
{
    class BaseReport : BaseFunction
    {
        public DataSet dsSource;
        public BaseReport() { }
        public BaseReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
        }

        /// <summary>
        /// (cell name, value) pairs
        /// </summary>
        public void FillInCellbyQueue(Queue q)
        {
            // Each pass takes two items, so the queue is emptied; an odd count makes the last
            // Dequeue throw InvalidOperationException.
            while (q.Count > 0)
            {
                string CellName = q.Dequeue().ToString();
                exAgent.SetCellValue(CellName, q.Dequeue(), true);
            }
        }

        /// <summary>
        /// (cell name, column name) pairs, with the row's values; INTEX text is GB2312 read as ISO-8859-1
        /// </summary>
        public void FillInCellbyQueue(Queue q, DataRow dr)
        {
            while (q.Count > 0)
            {
                string CellName = q.Dequeue().ToString();
                object CellValue = dr[q.Dequeue().ToString()];
                // Only strings are re-decoded; numbers and DBNull go to SetCellValue as they are.
                if (CellValue is string)
                    CellValue = GetGB2312Value((string)CellValue);
                exAgent.SetCellValue(CellName, CellValue, true);
            }
        }

        public string GetGB2312Value(string strValue)
        {
            return Convert8859P1ToGB2312(strValue);
        }

        /// <summary>
        /// 纱线颜色描述: yarn is "article/variant/colour"
        /// </summary>
        public string GetYarnDes(DataTable dtGSCOLOR, string yarn)
        {
            // The yarn needs at least three parts or key[2] throws. "A/01/RED" matches GSCART A,
            // GSCVAR 01 and GSCFARBE RED. The first matching row wins, and "" is returned when
            // none matches.
            string[] key = yarn.Split('/');
            foreach (DataRow dr in dtGSCOLOR.Rows)
            {
                if (dr["GSCART"].ToString().Trim() == key[0] && dr["GSCVAR"].ToString().Trim() == key[1] && dr["GSCFARBE"].ToString().Trim() == key[2])
                    return GetGB2312Value(dr["GSCBEZ"].ToString().Trim());
            }
            return "";
        }
    }
}
