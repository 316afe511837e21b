/*
 * Builds report data for one production order position by reading Oracle tables through the
 * inherited Connect2Proxy call and packing the results into ADO.NET DataSets. Each Get method
 * takes a DataRow, binds key columns from it as named parameters, runs one query (two for the
 * selvage lookup), renames the first result table and merges it into a fresh DataSet.
 * BuildProductionOrderData calls most of those methods in turn with the same ABPOS-style row, then
 * uses the first ABAUFM row it received to drive three more lookups. LoadTableStructure is
 * separate: it fetches empty, schema-only tables into a caller's DataSet. All methods share the
 * inherited orlReadCommand and setResult fields, so each call overwrites the command left by the
 * previous one.
 */
using System;
using System.Data.OracleClient;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ReflectionStudio.Core.Events;
namespace WPFExcelReport
{
	/// <summary>
	/// Every query method swallows its own exceptions, logs them through Tracer.Error and returns
	/// whatever DataSet it has built so far, which is empty if the failure came before the merge.
	/// </summary>
	public class AB45Data :BaseFunction
	{
		public AB45Data()
		{
		}		
		/// <summary>
		/// Adds column layouts for nine tables to dsTarget without loading any rows, and returns
		/// dsTarget, possibly with only some tables added if an error stopped the loop.
		/// </summary>
		public DataSet LoadTableStructure(DataSet dsTarget)
		{
			try
			{
				// Entries go onto TableQueue in pairs, table name first and its SQL second; the
				// loop below relies on that order.
				TableQueue.Enqueue("WAFARBEN");
				// RowNum<1 makes Oracle return no rows, so only the column names and types come
				// back.
				TableQueue.Enqueue("SELECT WAFART as ArtNum,"+
				"\tWAFVAR as ArtVar,"+
				"\t WAFZUSATZ as ArtColor,"+
				"WAFBEZ as ColorDescription "+
				" FROM INTEX.WAFARBEN WHERE RowNum<1");
				
				
			
				TableQueue.Enqueue("BSSATZ");
				TableQueue.Enqueue("SELECT  BSKART,BSFDZ,BSSRFNR,BSFAKTOR FROM INTEX.BSSATZ WHERE RowNum<1");
				
				TableQueue.Enqueue("BASTKE");
				TableQueue.Enqueue("SELECT BAKART,BAKVAR,BAKFARBE,BAKKART,BAKKVAR,BAKKFARBE,BAKPATT,BAKPOS,BAKANZ,BAKABF FROM INTEX.BASTKE WHERE RowNum<1");
				
				TableQueue.Enqueue("BSFARB");
				TableQueue.Enqueue("SELECT  BSFKART,BSFKVAR,BSFKFARBE ,BSFBEZ FROM INTEX.BSFARB WHERE RowNum<1");
				
				TableQueue.Enqueue("BASTGA");
				TableQueue.Enqueue("SELECT BAGFDZ,BAGART,BAGVAR,BAGFARBE,BAGPOS,BAGGART,BAGGVAR,BAGGFARBE,BAGFDZ,BAGKGNET,BAGKGBRUT FROM INTEX.BASTGA WHERE RowNum<1");
				
				TableQueue.Enqueue("WASTGA");
				TableQueue.Enqueue("SELECT  WAGART,WAGVAR,WAGWCOL,WAGPSA,WAGPOS,WAGGART,WAGGVAR,WAGGFARBE,WAGFDZ,WAGKGNET,WAGKGBRUT,WAGEAFAKTOR,WAGBEM FROM INTEX.WASTGA WHERE RowNum<1");
				
				TableQueue.Enqueue("GSDAT");
				TableQueue.Enqueue("SELECT  GSART ,GSVAR ,GSMAT ,GSNUMART ,GSGARNNR ,GSFACH ,GSRECHNUM ,GSRECHNR FROM INTEX.GSDAT WHERE RowNum<1");
				
				TableQueue.Enqueue("GASTGA");
				TableQueue.Enqueue("SELECT GAGART,GAGVAR,GAGFARBE,GAGPOS,GAGGART,GAGGVAR,GAGGFARBE,GAGKGNET,GAGKGBRUT FROM INTEX.GASTGA Where RowNum<1");
				
				TableQueue.Enqueue("GSCOLOR");
				TableQueue.Enqueue("SELECT GSCART,GSCVAR,GSCFARBE,GSCBEZ FROM INTEX.GSCOLOR WHERE RowNum<1");
				// Each pass takes two entries, so the queue must always hold an even number of
				// items.
				while(TableQueue.Count>0)
				{
					string strTableName=TableQueue.Dequeue() as string;
					string strSQL=TableQueue.Dequeue() as string;
					// A table that dsTarget already holds is skipped, but its SQL is still
					// dequeued, so repeated calls do not fetch the same structure twice.
					if(!dsTarget.Tables.Contains(strTableName))
					{
						orlReadCommand = OracleDB.CreateCommand();	
						orlReadCommand.CommandText=strSQL;
						setResult=this.Connect2Proxy(orlReadCommand);
						if (setResult.Tables.Count>0)
						{
							// Only the first returned table gets the queued name; any further
							// tables keep the names Connect2Proxy gave them.
							setResult.Tables[0].TableName=strTableName;
						}
						foreach(DataTable dt in setResult.Tables)
						{
							dsTarget=ImportDataTable(dsTarget,dt);
						}
					}
				}
			}
			catch(Exception ex)
			{
				
				// After a failure the remaining queued pairs are not processed, and dsTarget is
				// returned with the tables added up to that point.
				Tracer.Error(ex.StackTrace,ex);
			}
			return dsTarget;
		}
		
		
		/// <summary>
		/// Passes the dictionary straight to the BaseFunction constructor and does no work of its
		/// own.
		/// </summary>
		public AB45Data(Dictionary<string,object> DicGlobalPara):base(DicGlobalPara)
		{
		}
		/// <summary>
		/// Reads the BABST rows for the order key in dwABPOS and returns them in a table named
		/// BABST.
		/// </summary>
		public DataSet GetBABST(DataRow dwABPOS)
		{
			string strTableName="BABST";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				orlReadCommand.CommandText="SELECT BMBAUMKRS,BMBAUMLFD,BMKETTTYP,BMSOLLLG "+
				" FROM INTEX.BABST "+
				"WHERE BMAUFKRS = :BMAUFKRS "+
				"AND BMAUFLFD=:BMAUFLFD "+
				"AND BMAUFPOS=:BMAUFPOS";
				// The three key parts come from the ABPAUFKRS, ABPAUFLFD and ABPAUFPOS columns of
				// the row and are bound as text, so the row must contain those columns.
				orlReadCommand.Parameters.Add("BMAUFKRS",OracleType.NVarChar).Value =dwABPOS["ABPAUFKRS"].ToString();
				orlReadCommand.Parameters.Add("BMAUFLFD",OracleType.NVarChar).Value =dwABPOS["ABPAUFLFD"].ToString();
				orlReadCommand.Parameters.Add("BMAUFPOS",OracleType.NVarChar).Value =dwABPOS["ABPAUFPOS"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
					Queue ListFields=new Queue();
					ListFields.Enqueue("BMSOLLLG");
					// BMSOLLLG is the only column handed to DivideBy10, through a Queue of column
					// names.
					DivideBy10(setBulkResult.Tables[strTableName],ListFields);
					// AcceptChanges runs after the DivideBy10 call, so any rows it changed are no
					// longer flagged as modified when merged.
					setBulkResult.AcceptChanges();
				}
				// Merging into a new DataSet returns a set that is separate from the one
				// Connect2Proxy produced; if no table came back, the result is an empty DataSet.
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		/// <summary>
		/// Reads GAAUF rows for the order key, joined with GSDAT, GSCOLOR, ZUTEI and GPDAT, and
		/// returns them as table GAAUF.
		/// </summary>
		public DataSet GetGAAUF(DataRow dwABPOS)
		{
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			string strTableName="GAAUF";
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				// LOLBLP and LSNAME1 are returned as empty string literals, not read from any
				// table, and DISTINCT drops duplicate rows that the left joins can produce.
				orlReadCommand.CommandText="SELECT DISTINCT GSHANDLNR AS Composition,GAART, GAVAR,GAFARBE,GAKG1,GAKG3,'' as LOLBLP,GPSPPART,GPFBPART,GPZWPART,GASPUL,'' as LSNAME1,GSCBEZ,GAPOS"+ //Composition
				" FROM INTEX.GAAUF LEFT JOIN INTEX.GSDAT ON GAART=GSART AND GAVAR=GSVAR LEFT JOIN GSCOLOR ON GSCART = GAART AND GSCVAR = GAVAR AND GSCFARBE = GAFARBE "+
				"LEFT JOIN ZUTEI ON ZUAUFKRS=GAAUFKRS AND ZUAUFLFD=GAAUFLFD AND ZUAUFPOS=GAAUFPOS "+
				"LEFT JOIN GPDAT ON GPPARTIE=ZUPARTIE WHERE "+
				"GAAUFKRS = :GAAUFKRS "+
				"AND GAAUFLFD=:GAAUFLFD "+
				"AND GAAUFPOS=:GAAUFPOS";
				orlReadCommand.Parameters.Add("GAAUFKRS",OracleType.NVarChar).Value =dwABPOS["ABPAUFKRS"].ToString();
				orlReadCommand.Parameters.Add("GAAUFLFD",OracleType.NVarChar).Value =dwABPOS["ABPAUFLFD"].ToString();
				orlReadCommand.Parameters.Add("GAAUFPOS",OracleType.NVarChar).Value =dwABPOS["ABPAUFPOS"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
					Queue ListFields=new Queue();
					ListFields.Enqueue("GAKG1");
					ListFields.Enqueue("GAKG3");
					// GAKG1 and GAKG3 are passed together to DivideBy100 before AcceptChanges
					// runs.
					DivideBy100(setBulkResult.Tables[strTableName],ListFields);
					setBulkResult.AcceptChanges();
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		/// <summary>
		/// Reads the ABFOLGE rows for the order key, joined to LIEFDAT by supplier number, and
		/// re-encodes every value as text.
		/// </summary>
		public DataSet GetABFOLGE(DataRow dwABPOS)
		{
			string strTableName="ABFOLGE";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				orlReadCommand.CommandText="SELECT ABFAFOLGE,ABFKSTKRS,ABFKST,ABFSPLPOS,ABFLIEFNR,LSNAME1,ABFAGANG,ABFBZAGANG,ABFMTYP,ABFSOLLSTART,ABFSOLLDAT "+
				" FROM INTEX.LIEFDAT,INTEX."+strTableName+
				" WHERE  LSLIEFNR=ABFLIEFNR AND "+
				" ABFAUFKRS = :ABFAUFKRS "+
				"AND ABFAUFLFD=:ABFAUFLFD "+
				"AND ABFAUFPOS=:ABFAUFPOS";
				orlReadCommand.Parameters.Add("ABFAUFKRS",OracleType.NVarChar).Value =dwABPOS["ABPAUFKRS"].ToString();
				orlReadCommand.Parameters.Add("ABFAUFLFD",OracleType.NVarChar).Value =dwABPOS["ABPAUFLFD"].ToString();
				orlReadCommand.Parameters.Add("ABFAUFPOS",OracleType.NVarChar).Value =dwABPOS["ABPAUFPOS"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
					// AcceptChanges runs before the re-encoding loop, so the values rewritten
					// below leave their rows in the Modified state.
					setBulkResult.AcceptChanges();
					foreach (DataRow td in setBulkResult.Tables[strTableName].Rows)
					{
					    foreach (DataColumn clm in setBulkResult.Tables[strTableName].Columns)
					    {
						// Each value is trimmed, turned back into bytes as ISO-8859-1, and those
						// bytes are decoded as GB2312, so text read byte by byte as Latin-1 comes
						// out as GB2312 characters; columns that are not text are converted
						// through ToString first.
						byte[] TempByteValue=System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(td[clm.ColumnName].ToString().Trim());
						string strNewValue = System.Text.Encoding.GetEncoding("gb2312").GetString(TempByteValue);
						td[clm.ColumnName]=strNewValue;
					    }
				  }
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		/// <summary>
		/// Reads all columns of ABPR for the order key and returns them as table ABPR.
		/// </summary>
		public DataSet GetABPR(DataRow dwABPOS)
		{
			string strTableName="ABPR";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				orlReadCommand.CommandText="SELECT *  FROM ABPR  "+
				"WHERE ARAUFKRS = :ARAUFKRS "+
				"AND ARAUFLFD=:ARAUFLFD "+
				"AND ARAUFPOS=:ARAUFPOS";
				orlReadCommand.Parameters.Add("ARAUFKRS",OracleType.NVarChar).Value =dwABPOS["ABPAUFKRS"].ToString();
				orlReadCommand.Parameters.Add("ARAUFLFD",OracleType.NVarChar).Value =dwABPOS["ABPAUFLFD"].ToString();
				orlReadCommand.Parameters.Add("ARAUFPOS",OracleType.NVarChar).Value =dwABPOS["ABPAUFPOS"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
					setBulkResult.AcceptChanges();
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		
		/// <summary>
		/// Reads the ABPOS row for the order key, joined to BSSATZ on the article, and fills two
		/// text columns per row from TXTIND comments.
		/// </summary>
		public DataSet GetABPOS(DataRow dwABPOS)
		{
			string strTableName="ABPOS";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				// COMMENTS and BSFCOMM start as literals ('x' and an empty string) and are
				// overwritten in the loop below.
				orlReadCommand.CommandText="SELECT ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS,ABPART,ABPVAR,ABPFARBE,ABPSTARTDAT,ABPENDDAT,BSFDZ,'x' as COMMENTS,'' AS BSFCOMM,ABPSOLLMENGE1 "+
				"  FROM INTEX.BSSATZ,INTEX."+strTableName+" WHERE  "+
				"BSKART=ABPART AND ABPAUFKRS = :ABPAUFKRS "+
				"AND ABPAUFLFD=:ABPAUFLFD "+
				"AND ABPAUFPOS=:ABPAUFPOS";
				orlReadCommand.Parameters.Add("ABPAUFKRS",OracleType.NVarChar).Value =dwABPOS["ABPAUFKRS"].ToString();
				orlReadCommand.Parameters.Add("ABPAUFLFD",OracleType.NVarChar).Value =dwABPOS["ABPAUFLFD"].ToString();
				orlReadCommand.Parameters.Add("ABPAUFPOS",OracleType.NVarChar).Value =dwABPOS["ABPAUFPOS"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
				}
				foreach(DataTable dt in setBulkResult.Tables)
				{
					foreach(DataRow dr in dt.Rows)
					{
						// The comment key is the three order key parts joined with no separator,
						// looked up under the ABP prefix.
						string QID=dr["ABPAUFKRS"].ToString()+dr["ABPAUFLFD"].ToString()+dr["ABPAUFPOS"].ToString();
						dr["COMMENTS"]=GetCommentsFromTXTIND("ABP",QID);
						// Only the variant part is trimmed before the three article parts are
						// joined.
						string strArtVarCol=dr["ABPART"].ToString()+dr["ABPVAR"].ToString().Trim()+dr["ABPFARBE"].ToString();
						// The joined text gets a long run of spaces appended before Left is called
						// with 60, so the BSF lookup key is built from a string longer than 60
						// characters even when the three parts are short.
						strArtVarCol=Left(strArtVarCol+"                                                                                          ",60);
						dr["BSFCOMM"]=GetCommentsFromTXTIND("BSF",strArtVarCol);
					}
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		/// <summary>
		/// Reads BASTGA rows for the article, variant and colour of dwABPOS, joined to GSDAT and
		/// GSCOLOR, and returns them sorted by BAGPOS.
		/// </summary>
		public DataSet GetBASTGA(DataRow dwABPOS)
		{
			
			string strTableName="BASTGA";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				orlReadCommand.CommandText="SELECT  DISTINCT BAGPOS,GSHANDLNR AS Composition, BAGGART,BAGGVAR,BAGGFARBE,GSCBEZ,BAGFDZ "+  //Composition
				" FROM  INTEX.GSDAT,INTEX.BASTGA "+
				" LEFT JOIN GSCOLOR ON GSCART = BAGGART AND GSCVAR = BAGGVAR AND GSCFARBE = BAGGFARBE WHERE  "+
				"GSART=BAGGART AND GSVAR=BAGGVAR AND BAGART=:BAGART "+
				"AND BAGVAR = :BAGVAR "+
				"AND BAGFARBE=:BAGFARBE ORDER BY BAGPOS";
				orlReadCommand.Parameters.Add("BAGART",OracleType.NVarChar).Value =dwABPOS["ABPART"].ToString();
				// Only the first two characters of ABPVAR are bound; a variant shorter than two
				// characters makes Substring throw, the catch logs it, and the method returns an
				// empty DataSet.
				orlReadCommand.Parameters.Add("BAGVAR",OracleType.NVarChar).Value =dwABPOS["ABPVAR"].ToString().Substring(0,2);
				orlReadCommand.Parameters.Add("BAGFARBE",OracleType.NVarChar).Value =dwABPOS["ABPFARBE"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		
		/// <summary>
		/// Reads the ABAUFM rows for the order key; BuildProductionOrderData later uses the first
		/// of these rows as input to the WASTGA, WTGEW and selvage lookups.
		/// </summary>
		public DataSet GetABAUFM(DataRow dwABPOS)
		{
			string strTableName="ABAUFM";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				// The three ABAVK key parts are joined into ReserveWeaveOrder; TotalSelvageEnds
				// starts as the literal '0' and is replaced in BuildProductionOrderData; only rows
				// with ABAAPOS above '0001' in string order and an ABFOLGE step marked 'RP' are
				// kept.
				orlReadCommand.CommandText="SELECT ABAVKAUFKRS||ABAVKAUFLFD||ABAVKAUFPOS as ReserveWeaveOrder,ABPART,ABPVAR,ABPFARBE,LSNAME1,'0' as TotalSelvageEnds "+
				" FROM  INTEX.ABFOLGE LEFT JOIN LIEFDAT ON  LSLIEFNR=ABFLIEFNR, INTEX.ABPOS,INTEX.ABAUFM "+
				"WHERE  ABAAPOS>'0001' "+
				"   AND ABAVKAUFKRS=ABPAUFKRS AND ABAVKAUFLFD=ABPAUFLFD AND ABAVKAUFPOS=ABPAUFPOS "+
				"AND ABFAUFKRS=ABPAUFKRS AND ABFAUFLFD=ABPAUFLFD AND ABFAUFPOS=ABPAUFPOS "+
				"AND ABFKENNUNG='RP'AND "+
				" ABAAUFKRS = :ABAAUFKRS "+
				"AND ABAAUFLFD=:ABAAUFLFD "+
				"AND ABAAUFPOS=:ABAAUFPOS";
				orlReadCommand.Parameters.Add("ABAAUFKRS",OracleType.NVarChar).Value =dwABPOS["ABPAUFKRS"].ToString();
				orlReadCommand.Parameters.Add("ABAAUFLFD",OracleType.NVarChar).Value =dwABPOS["ABPAUFLFD"].ToString();
				orlReadCommand.Parameters.Add("ABAAUFPOS",OracleType.NVarChar).Value =dwABPOS["ABPAUFPOS"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		
		/// <summary>
		/// Reads the VKPOS rows reached by following ABAUFM links three levels out from the order
		/// key in dwABPOS.
		/// </summary>
		public DataSet GetVKPOS(DataRow dwABPOS)
		{
			string strTableName="VKPOS";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				// The innermost query finds the ABAVK keys linked to the given order, and each
				// outer level treats those keys as ABA keys and takes their ABAVK keys again;
				// every level drops keys whose ABAVKAUFLFD is '000000', and keys are compared as
				// concatenated strings.
				orlReadCommand.CommandText="SELECT * FROM VKPOS "+
				"WHERE VKPAUFKRS||VKPAUFLFD||VKPAUFPOS IN "+
				"( "+
				"SELECT abaVKaufkrs||ABAVKAUFLFD||ABAVKAUFPOS FROM ABAUFM WHERE ABAAUFKRS||ABAAUFLFD||ABAAUFPOS IN"+
				"(SELECT abaVKaufkrs||ABAVKAUFLFD||ABAVKAUFPOS FROM ABAUFM WHERE ABAAUFKRS||ABAAUFLFD||ABAAUFPOS IN"+
				"(select abaVKaufkrs||ABAVKAUFLFD||ABAVKAUFPOS from abaufm where ABAAUFKRS=:ABAAUFKRS And ABAAUFLFD=:ABAAUFLFD AND ABAAUFPOS=:ABAAUFPOS AND ABAVKAUFLFD<>'000000')AND ABAVKAUFLFD<>'000000')AND ABAVKAUFLFD<>'000000')";
				orlReadCommand.Parameters.Add("ABAAUFKRS",OracleType.NVarChar).Value =dwABPOS["ABPAUFKRS"].ToString();
				orlReadCommand.Parameters.Add("ABAAUFLFD",OracleType.NVarChar).Value =dwABPOS["ABPAUFLFD"].ToString();
				orlReadCommand.Parameters.Add("ABAAUFPOS",OracleType.NVarChar).Value =dwABPOS["ABPAUFPOS"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		
		/// <summary>
		/// Reads WASTGA rows for the article, variant and colour in the row, keeping only rows with
		/// WAGPSA 1 and WAGPOS '01'.
		/// </summary>
		public DataSet GetWASTGA(DataRow dwABAUFM)
		{
			string strTableName="WASTGA";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				// The variant is trimmed on both sides of the comparison, so padding in either the
				// stored value or the row does not block a match.
				orlReadCommand.CommandText="SELECT WAGGART,WAGGVAR,WAGGFARBE,WAGFDZ,WAGKGBRUT,GSHANDLNR AS Composition,GSCBEZ FROM GSDAT,WASTGA "+ //Composition
				"LEFT JOIN GSCOLOR ON GSCART = WAGGART AND GSCVAR = WAGGVAR AND GSCFARBE = WAGGFARBE WHERE "+
				"GSART=WAGGART AND GSVAR=WAGGVAR AND WAGPSA=1 AND WAGPOS='01' "+
				"AND  WAGART=:WAGART AND  Trim(WAGVAR)=:WAGVAR AND WAGWCOL=:WAGWCOL";
				orlReadCommand.Parameters.Add("WAGART",OracleType.NVarChar).Value =dwABAUFM["ABPART"].ToString();
				orlReadCommand.Parameters.Add("WAGVAR",OracleType.NVarChar).Value =dwABAUFM["ABPVAR"].ToString().Trim();
				orlReadCommand.Parameters.Add("WAGWCOL",OracleType.NVarChar).Value =dwABAUFM["ABPFARBE"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
				}
				set.Merge(setBulkResult);   
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		
		/// <summary>
		/// Reads all WTGEW columns for the article and trimmed variant of the row; colour is not
		/// part of the filter.
		/// </summary>
		public DataSet GetWTGEW(DataRow dwABAUFM)
		{
			string strTableName="WTGEW";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				orlReadCommand.CommandText="SELECT * FROM WTGEW "+
				"WHERE WTGART=:WTGART AND  Trim(WTGVAR)=:WTGVAR";
				orlReadCommand.Parameters.Add("WTGART",OracleType.NVarChar).Value =dwABAUFM["ABPART"].ToString();
				orlReadCommand.Parameters.Add("WTGVAR",OracleType.NVarChar).Value =dwABAUFM["ABPVAR"].ToString().Trim();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		
		//TotalSelvageEnds
		public DataSet GetSELVAGEENDS(DataRow dwABAUFM)
		{
			// Both queries below write into a table named WASTKE, and Merge appends rows from the
			// second to the first, so the result holds the WTLFDZ values from both joins.
			string strTableName="WASTKE";
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				orlReadCommand.CommandText="SELECT WTLFDZ FROM INTEX.WASTKE,INTEX.WTLEIST "+
				"  WHERE WAKLLEIST=WTLLEIST  AND WAKART=:WAKART AND Trim(WAKVAR)=:WAKVAR AND WAKWCOL=:WAKWCOL";
				orlReadCommand.Parameters.Add("WAKART",OracleType.NVarChar).Value =dwABAUFM["ABPART"].ToString();
				orlReadCommand.Parameters.Add("WAKVAR",OracleType.NVarChar).Value =dwABAUFM["ABPVAR"].ToString().Trim();
				orlReadCommand.Parameters.Add("WAKWCOL",OracleType.NVarChar).Value =dwABAUFM["ABPFARBE"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
				}
				set.Merge(setBulkResult);
				// The second query is the same as the first except that it joins on WAKRLEIST
				// instead of WAKLLEIST; a new command is created so the parameters from the first
				// query are not reused.
				orlReadCommand = OracleDB.CreateCommand();
				orlReadCommand.CommandText="SELECT WTLFDZ "+
				" FROM INTEX.WASTKE,INTEX.WTLEIST  "+
				" WHERE WAKRLEIST=WTLLEIST  AND WAKART=:WAKART AND Trim(WAKVAR)=:WAKVAR AND WAKWCOL=:WAKWCOL";
				orlReadCommand.Parameters.Add("WAKART",OracleType.NVarChar).Value =dwABAUFM["ABPART"].ToString();
				orlReadCommand.Parameters.Add("WAKVAR",OracleType.NVarChar).Value =dwABAUFM["ABPVAR"].ToString().Trim();
				orlReadCommand.Parameters.Add("WAKWCOL",OracleType.NVarChar).Value =dwABAUFM["ABPFARBE"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		
		/// <summary>
		/// Reads order header data joined to HRSTAMM by ABKARTSB; only two key parts are bound, so
		/// every position of the same order gets the same result.
		/// </summary>
		public DataSet GetABKOPF(DataRow dwABPOS)
		{
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			string strTableName="ABKOPF";
			try
			{
				orlReadCommand = OracleDB.CreateCommand();
				orlReadCommand.CommandText="SELECT DISTINCT HRNNAME,HRDTELH,HRDFAX,ABKKDAUFTNR,ABKAEDAT,ABKAUFTTXT1,ABKAUFTTXT2 "+
				" FROM INTEX.HRSTAMM, INTEX."+strTableName+
				" WHERE  HRBENID=ABKARTSB AND ABKAUFKRS = :ABKAUFKRS "+
				"AND ABKAUFLFD=:ABKAUFLFD";
				// No position parameter is bound here, unlike the other lookups, because the
				// filter uses only ABKAUFKRS and ABKAUFLFD.
				orlReadCommand.Parameters.Add("ABKAUFKRS",OracleType.NVarChar).Value =dwABPOS["ABPAUFKRS"].ToString();
				orlReadCommand.Parameters.Add("ABKAUFLFD",OracleType.NVarChar).Value =dwABPOS["ABPAUFLFD"].ToString();
				setBulkResult=this.Connect2Proxy(orlReadCommand);
				if (setBulkResult.Tables.Count>0)
				{
					setBulkResult.Tables[0].TableName=strTableName;
					setBulkResult.AcceptChanges();
				}
				set.Merge(setBulkResult);
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		/// <summary>
		/// Combines the results of the lookup methods for one order position into a single DataSet,
		/// then adds the WASTGA, WTGEW and selvage data that depend on the ABAUFM result.
		/// </summary>
		public DataSet BuildProductionOrderData(DataRow dwABPOS)
		{
			//add table to DataSet
			DataSet setBulkResult=new DataSet();
			DataSet set=new DataSet();
			try
			{
				// Each lookup logs its own errors and returns a possibly empty set, so a failing
				// table does not stop the ones after it from being merged.
				setBulkResult=GetABKOPF(dwABPOS);
				set.Merge(setBulkResult);
				setBulkResult=GetABPOS(dwABPOS);
				set.Merge(setBulkResult);
				setBulkResult=GetABAUFM(dwABPOS);
				set.Merge(setBulkResult);
				setBulkResult=GetGAAUF(dwABPOS);
				set.Merge(setBulkResult);
				setBulkResult=GetBABST(dwABPOS);
				set.Merge(setBulkResult);
				setBulkResult=GetABFOLGE(dwABPOS);
				set.Merge(setBulkResult);
				setBulkResult=GetABPR(dwABPOS);
				set.Merge(setBulkResult);
				setBulkResult=GetBASTGA(dwABPOS);
				set.Merge(setBulkResult);
				setBulkResult=GetVKPOS(dwABPOS);
				set.Merge(setBulkResult);
				// The three dependent lookups run only when ABAUFM was returned with at least one
				// row; later ABAUFM rows are not used.
				if(set.Tables.Contains("ABAUFM"))
				{
					if(set.Tables["ABAUFM"].Rows.Count>0)
					{
						// dr belongs to the merged set's ABAUFM table, so writing TotalSelvageEnds
						// below changes the data this method returns.
						DataRow dr=set.Tables["ABAUFM"].Rows[0];
						setBulkResult=GetWASTGA(dr);
						set.Merge(setBulkResult);
						setBulkResult=GetWTGEW(dr);
						set.Merge(setBulkResult);
						setBulkResult=GetSELVAGEENDS(dr);
						int TotalSelvageEnds=0;
						// Sums WTLFDZ over the rows from both selvage queries; for example, rows
						// with values 4 and 6 give a TotalSelvageEnds of 10.
						foreach(DataRow r in setBulkResult.Tables["WASTKE"].Rows)
						{
							TotalSelvageEnds+=Convert.ToInt16(r["WTLFDZ"].ToString());
						}
						dr["TotalSelvageEnds"]=TotalSelvageEnds;
					}
				}
			}
			catch(Exception ex)
			{
				
				Tracer.Error(ex.StackTrace,ex);
			}
			return set;
		}
		
	}
}
