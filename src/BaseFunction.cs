/*
 * Provides shared report helpers. Connect2Proxy turns an OracleCommand's text and named parameters
 * into a proxy query and returns the resulting DataSet, and GetCommentsFromTXTIND builds such a
 * query to read text lines. The other helpers scale numeric columns, cut strings, and re-read text
 * bytes as GB2312.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Text;
using ReflectionStudio.Core.Events;
namespace WPFExcelReport
{
	public class BaseFunction
	{
		public Queue TableQueue = new Queue();
		public OracleCommand orlReadCommand;
		public OracleConnection OracleDB;
		public IntexReptServBLClient proxy;
		public DataSet setResult = new DataSet();
		public ExcelAgent exAgent;
		public BaseFunction()
		{
		}
		public BaseFunction(Dictionary<string,object> DicGlobalPara)
		{
			exAgent = new ExcelAgent();
		}
		/// <summary>
		/// Any exception is traced and yields an empty DataSet, so callers that loop over Tables
		/// see nothing rather than fail.
		/// </summary>
		public DataSet Connect2Proxy(OracleCommand orlCommand)
		{
			try
			{
				Dictionary<string,object> parameters = new Dictionary<string,object>();
				foreach(OracleParameter parameter in orlCommand.Parameters)
				{
					parameters[parameter.ParameterName] = parameter.Value;
				}
				return proxy.GetDataSet(orlCommand.CommandText, parameters);
			}
			catch(Exception ex)
			{
				Tracer.Error(ex.StackTrace,ex);
			}
			return new DataSet();
		}
		public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
		{
			//an empty table of the same name takes the columns and the rows
			dsTarget.Merge(dtSource);
			return dsTarget;
		}
		public void DivideBy10(DataTable dtSource, Queue ListFields)
		{
			DivideBy(dtSource, ListFields, 10);
		}
		public void DivideBy100(DataTable dtSource, Queue ListFields)
		{
			DivideBy(dtSource, ListFields, 100);
		}
		private void DivideBy(DataTable dtSource, Queue ListFields, decimal divisor)
		{
			// foreach reads a Queue without dequeuing, so the field list stays intact for reuse;
			// DBNull cells are skipped, and 1234 passed through DivideBy10 becomes 123.4.
			foreach(string strField in ListFields)
			{
				foreach(DataRow dr in dtSource.Rows)
				{
					if(dr[strField] != DBNull.Value)
					{
						dr[strField] = Convert.ToDecimal(dr[strField]) / divisor;
					}
				}
			}
		}
		public string GetCommentsFromTXTIND(string strType, string strKey)
		{
			OracleCommand orlCommand = OracleDB.CreateCommand();
			orlCommand.CommandText = "SELECT TXTITXT FROM INTEX.TXTIND WHERE TXTITYP=:TXTITYP AND TXTIKEY=:TXTIKEY ORDER BY TXTIPOS";
			orlCommand.Parameters.Add("TXTITYP",OracleType.NVarChar).Value = strType;
			orlCommand.Parameters.Add("TXTIKEY",OracleType.NVarChar).Value = strKey;
			string strComments = "";
			foreach(DataTable dt in Connect2Proxy(orlCommand).Tables)
			{
				foreach(DataRow dr in dt.Rows)
				{
					// Lines are trimmed and joined in TXTIPOS order with no separator, so "ab "
					// and " cd" give "abcd"; no rows give an empty string.
					strComments += Convert8859P1ToGB2312(dr["TXTITXT"].ToString().Trim());
				}
			}
			return strComments;
		}
		/// <summary>
		/// Left and Right throw ArgumentOutOfRangeException when length exceeds the string's
		/// length.
		/// </summary>
		public string Left(string strValue, int length)
		{
			return strValue.Substring(0, length);
		}
		public string Right(string strValue, int length)
		{
			return strValue.Substring(strValue.Length - length);
		}
		public string Convert8859P1ToGB2312(string strValue)
		{
			// ISO-8859-1 maps each char up to U+00FF back to one byte, which recovers the raw
			// bytes that are then decoded as GB2312.
			byte[] TempByteValue = Encoding.GetEncoding("ISO-8859-1").GetBytes(strValue);
			return Encoding.GetEncoding("gb2312").GetString(TempByteValue);
		}
	}
}
