/*
 * Builds a temporary INTEX database for each test, seeds a small set of related orders across the
 * tables the report reads, and checks what AB45Data returns and what AB45Report writes. The
 * constructor runs the schema script and the inserts through Run, then puts the connection, proxy,
 * template path and document type into dic the way the document expects; Dispose deletes the file.
 * The query tests call AB45Data directly. The print tests go through Print, which builds the order
 * data, lets a test alter it, and has AB45Report fill the Excel template.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using WPFExcelReport;
using Xunit;

// Each test makes an INTEX database from stubs/INTEX.sql and seeds the sizing order SB/002490/010,
// reserved for the weave order WV/000100/020.
public class AB45Tests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates an empty file, which SQLite opens as a new database; each test
    /// instance gets its own file, so seeded rows never carry over between tests.
    /// </summary>
    readonly string dbFile = Path.GetTempFileName();
    readonly Dictionary<string, object> dic = new Dictionary<string, object>();
    readonly AB45Data data = new AB45Data();

    public AB45Tests()
    {
        using (SqliteConnection c = new SqliteConnection("Data Source=" + dbFile))
        {
            c.Open();
            // The schema script runs as it is because no values follow it; Run builds an INSERT
            // only when values are given.
            Run(c, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "INTEX.sql")));
            Run(c, "ABPOS", "SB", "002490", "010", "WARP01", "01", "C01", 20261201, 20261215, 100000, "VW", "N");
            // Same kind and article as SB/002490/010 but with ABPERLKZ set to 'J', so the
            // open-order query must skip it.
            Run(c, "ABPOS", "SB", "002491", "010", "WARP01", "01", "C01", 20261201, 20261215, 100000, "VW", "J");
            // Open but reserved for no weave order, so Print can show that a report still prints
            // without selvage yarn.
            Run(c, "ABPOS", "SB", "002492", "010", "WARP01", "01", "C01", 20261201, 20261215, 100000, "VW", "N");
            Run(c, "ABPOS", "WV", "000100", "020", "WEAVE01", "01", "W01", 20261216, 20261230, 90000, "WV", "N");
            Run(c, "BSSATZ", "WARP01", 2400, "", 1);
            // The key is order kind, number and position run together: SB + 002490 + 010.
            Run(c, "TXTIND", "ABP", "SB002490010", 1, Intex("请加急"));
            // The key is article, variant and colour run together and padded with spaces to 60
            // characters; GetABPOS is expected to find its comment under this key.
            Run(c, "TXTIND", "BSF", "WARP0101C01".PadRight(60), 1, Intex("经纱上浆"));
            // Two beams whose seeded lengths of 15000 and 14000 are expected back from GetBABST as
            // 1500 and 1400.
            Run(c, "BABST", "SB", "002490", "010", "B1", "000001", "K180", 15000);
            Run(c, "BABST", "SB", "002490", "010", "B1", "000002", "K180", 14000);
            // The seeded 12345 is expected back as a GAKG1 of 123.45.
            Run(c, "GAAUF", "SB", "002490", "010", "01", "Y001", "01", "WHITE", 12345, 12000, 24);
            Run(c, "GAAUF", "SB", "002490", "010", "02", "Y002", "01", "BLUE", 5000, 4800, 12);
            Run(c, "GSDAT", "Y001", "01", "CO", "NE", 40, 1, 40, "", Intex("棉100%"));
            Run(c, "GSDAT", "Y002", "01", "TC", "NE", 32, 1, 32, "", Intex("涤65棉35"));
            Run(c, "GSDAT", "Y003", "01", "PE", "NE", 20, 1, 20, "", Intex("涤纶"));
            Run(c, "GSCOLOR", "Y001", "01", "WHITE", Intex("漂白"));
            Run(c, "GSCOLOR", "Y002", "01", "BLUE", Intex("藏青"));
            Run(c, "GSCOLOR", "Y003", "01", "BLK", Intex("黑"));
            // Lot P0001 links the order to GPDAT, which supplies GPSPPART SP01 to the yarn rows.
            Run(c, "ZUTEI", "SB", "002490", "010", "P0001");
            Run(c, "GPDAT", "P0001", "SP01", "DY01", "ZW01");
            // Supplier L001 resolves through LIEFDAT to the LSNAME1 that the ABFOLGE check reads.
            Run(c, "ABFOLGE", "SB", "002490", "010", "01", "KS", "SZ01", "01", "L001", "G01", "G02", "M1", 20261201, 20261202, "SZ");
            Run(c, "ABFOLGE", "WV", "000100", "020", "01", "KS", "WV01", "01", "L002", "G01", "G02", "M1", 20261216, 20261230, "RP");
            Run(c, "LIEFDAT", "L001", Intex("浆纱厂"));
            Run(c, "LIEFDAT", "L002", Intex("织造厂"));
            // The seeded 12500 appears on the sheet as 12.5.
            Run(c, "ABPR", "SB", "002490", "010", 12500);
            Run(c, "ABKOPF", "SB", "002490", "E01", "PO-778", 20261130, "A", "B");
            Run(c, "HRSTAMM", "E01", Intex("张三"), "0512-1", "0512-2");
            // The reservation chain runs from SB/002490/010 to WV/000100/020, then to
            // FN/000200/010, then to VK/000300/010, and ends at the VKPOS customer article.
            Run(c, "ABAUFM", "SB", "002490", "010", "0002", "WV", "000100", "020");
            Run(c, "ABAUFM", "WV", "000100", "020", "0002", "FN", "000200", "010");
            Run(c, "ABAUFM", "FN", "000200", "010", "0002", "VK", "000300", "010");
            Run(c, "VKPOS", "VK", "000300", "010", "CUST-ART-9");
            // Warp ends of 1600 and 800, plus the 48 selvage ends seeded in WASTGA, give the
            // expected Totalends of 2448.
            Run(c, "BASTGA", "WARP01", "01", "C01", "01", "Y001", "01", "WHITE", 1600, 50, 52);
            Run(c, "BASTGA", "WARP01", "01", "C01", "02", "Y002", "01", "BLUE", 800, 25, 26);
            // The selvage yarn of the weave article; it reaches the report only because
            // SB/002490/010 leads to the weave order through ABAUFM.
            Run(c, "WASTGA", "WEAVE01", "01", "W01", 1, "01", "Y003", "01", "BLK", 48, 100, 120, 1, "");
            Run(c, "WTGEW", "WEAVE01", "01", 2345);
            Run(c, "WASTKE", "WEAVE01", "01", "W01", "LL", "RL");
            Run(c, "WTLEIST", "LL", 24);
            Run(c, "WTLEIST", "RL", 24);
        }
        // as the start and AB45.SetUp set them
        dic["OracleDB"] = new OracleConnection();
        // The proxy attaches the temporary file on each query, so it sees every row inserted
        // above.
        dic["proxy"] = new IntexReptServBLClient(dbFile);
        dic["dsParamaters"] = new DataSet();
        dic["Company"] = "";
        // The template is expected beside the test binaries, like INTEX.sql.
        dic["ExcelFile"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PRODWARP.xls");
        dic["DocType"] = "PRODWARP";
        // data shares the connection and proxy from dic, so direct calls and the report's own
        // AB45Data read the same database.
        data.OracleDB = (OracleConnection)dic["OracleDB"];
        data.proxy = (IntexReptServBLClient)dic["proxy"];
    }

    public void Dispose()
    {
        // Runs after every test; the seeding connection has already been disposed, so the file can
        // be deleted.
        File.Delete(dbFile);
    }

    // GB2312 text as the ISO-8859-1 database holds it
    static string Intex(string s)
    {
        // Each GB2312 byte becomes one ISO-8859-1 character with the same code, so the database
        // holds the raw bytes; Convert8859P1ToGB2312 is expected to reverse this.
        return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(s));
    }

    static void Run(SqliteConnection c, string sql, params object[] values)
    {
        SqliteCommand cmd = c.CreateCommand();
        if (values.Length > 0)
        {
            string[] names = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                names[i] = ":p" + i;
                cmd.Parameters.AddWithValue(names[i], values[i]);
            }
            // For example, Run(c, "WTLEIST", "LL", 24) runs INSERT INTO WTLEIST VALUES (:p0,:p1),
            // so the values must follow the table's column order.
            sql = "INSERT INTO " + sql + " VALUES (" + string.Join(",", names) + ")";
        }
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    static DataRow Order(string krs, string lfd, string pos)
    {
        DataTable dt = new DataTable();
        foreach (string column in new[] { "ABPAUFKRS", "ABPAUFLFD", "ABPAUFPOS", "ABPART", "ABPVAR", "ABPFARBE" })
            dt.Columns.Add(column);
        // Plays a selected order row holding only key and article columns; the article
        // WARP01/01/C01 is fixed to match the seeded orders.
        return dt.Rows.Add(krs, lfd, pos, "WARP01", "01", "C01");
    }

    OracleCommand Command(string sql)
    {
        // Only the text and parameters are set; the tests expect Connect2Proxy to run them against
        // the proxy's database.
        OracleCommand cmd = data.OracleDB.CreateCommand();
        cmd.CommandText = sql;
        return cmd;
    }

    [Fact]
    public void OpeningTheDocumentBuildsEmptyTablesThatTakeTheSelectedOrder()
    {
        // InitDataBinding, then ReloadGaauf
        DataSet setUI = new DataSet();
        setUI.Tables.Add("GAAUF");
        // With ROWNUM<1 no row comes back, so the result gives only the shape of the 11 selected
        // columns.
        DataSet dsResult = data.Connect2Proxy(Command("SELECT DISTINCT '' AS Composition,GAART, GAVAR,GAFARBE,GAKG1,GAKG3,'' as LOLBLP, '' as ZUPARTIE,GASPUL, '' as GPSPPART,'' as LSNAME1 FROM INTEX.GAAUF WHERE RowNum<1"));
        dsResult.Tables[0].TableName = "GAAUF";
        setUI = data.ImportDataTable(setUI, dsResult.Tables[0]);
        Assert.Equal(11, setUI.Tables["GAAUF"].Columns.Count);
        Assert.Empty(setUI.Tables["GAAUF"].Rows);
        // Cleared before the merge so that the selected order's yarns replace any earlier ones;
        // SB/002490/010 has two.
        setUI.Tables["GAAUF"].Clear();
        setUI.Merge(data.GetGAAUF(Order("SB", "002490", "010")));
        Assert.Equal(2, setUI.Tables["GAAUF"].Rows.Count);
    }

    [Fact]
    public void QueryingGivesTheOpenVWOrdersOrTheOneNumbered()
    {
        string sql = "SELECT Distinct ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS,ABPART,ABPVAR,ABPFARBE,ABPSTARTDAT,ABPENDDAT,'' as COMMENTS FROM INTEX.ABPOS WHERE  ABPAUFART='VW' AND ABPERLKZ <>'J' ";
        // Only 002490 and 002492 pass: 002491 is closed with 'J', and the WV order is of another
        // kind.
        Assert.Equal(2, data.Connect2Proxy(Command(sql)).Tables[0].Rows.Count);
        OracleCommand cmd = Command(sql + "AND ABPAUFLFD =: ABPAUFLFD");
        // Right keeps the last six characters, so "000000" + "2492" gives "002492"; the space
        // after "=:" still binds.
        cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = data.Right("000000" + "2492", 6);
        DataTable dt = data.Connect2Proxy(cmd).Tables[0];
        Assert.Equal("002492", ((DataRow)Assert.Single(dt.Rows))["ABPAUFLFD"]);
    }

    [Fact]
    public void SelectingAnOrderGivesItsBeamsYarnsAndSteps()
    {
        DataRow order = Order("SB", "002490", "010");
        DataTable babst = data.GetBABST(order).Tables["BABST"];
        Assert.Equal(new object[] { 1500m, 1400m }, new[] { babst.Rows[0]["BMSOLLLG"], babst.Rows[1]["BMSOLLLG"] });
        DataRow yarn = data.GetGAAUF(order).Tables["GAAUF"].Select("GAART='Y001'")[0];
        // Composition comes back in database bytes and needs converting, while LSNAME1 and
        // COMMENTS are compared as already converted.
        Assert.Equal("棉100%", data.Convert8859P1ToGB2312(yarn["Composition"].ToString()));
        Assert.Equal("漂白", data.Convert8859P1ToGB2312(yarn["GSCBEZ"].ToString()));
        Assert.Equal(123.45m, yarn["GAKG1"]);
        Assert.Equal("SP01", yarn["GPSPPART"]);
        Assert.Equal("浆纱厂", ((DataRow)Assert.Single(data.GetABFOLGE(order).Tables["ABFOLGE"].Rows))["LSNAME1"]);
    }

    [Fact]
    public void GetABPOSReadsTheCommentsFromTXTIND()
    {
        DataRow pos = (DataRow)Assert.Single(data.GetABPOS(Order("SB", "002490", "010")).Tables["ABPOS"].Rows);
        Assert.Equal("请加急", pos["COMMENTS"]);
        Assert.Equal("经纱上浆", pos["BSFCOMM"]);
        Assert.Equal(2400m, pos["BSFDZ"]);
    }

    [Fact]
    public void LoadTableStructureGivesNineEmptyTables()
    {
        DataSet ds = data.LoadTableStructure(new DataSet());
        string[] names = { "WAFARBEN", "BSSATZ", "BASTKE", "BSFARB", "BASTGA", "WASTGA", "GSDAT", "GASTGA", "GSCOLOR" };
        Assert.Equal(names.Length, ds.Tables.Count);
        foreach (string name in names)
        {
            Assert.NotEmpty(ds.Tables[name].Columns);
            Assert.Empty(ds.Tables[name].Rows);
        }
        // WASTGA is the only table whose column count is pinned.
        Assert.Equal(13, ds.Tables["WASTGA"].Columns.Count);
    }

    [Fact]
    public void AQueryThatFailsGivesAnEmptyDataSet()
    {
        // A failing query is expected to yield a DataSet with no tables rather than an exception.
        Assert.Empty(data.Connect2Proxy(Command("SELECT NOSUCH FROM INTEX.ABPOS")).Tables);
    }

    // as btnPrint_Click joins them; returns the report's file
    string Print(string lfd, Action<DataSet> change = null)
    {
        DataSet tempD = data.BuildProductionOrderData(Order("SB", lfd, "010"));
        if (change != null)
            change(tempD);
        dic["ABPAUFKRS"] = "SB";
        dic["ABPAUFLFD"] = lfd;
        dic["ABPAUFPOS"] = "010";
        AB45Data m_DataX = new AB45Data(dic);
        AB45Report aRpt = new AB45Report(dic);
        aRpt.dsSource = tempD;
        // The report writes through the agent of a fresh AB45Data made from dic, and the file name
        // is read back from that agent.
        aRpt.exAgent = m_DataX.exAgent;
        aRpt.GetReport("EXCEL");
        return m_DataX.exAgent.FileName;
    }

    [Fact]
    public void PrintingFillsTheTemplateIntoANewWorkbook()
    {
        string file = Print("002490");
        HSSFWorkbook wb;
        using (FileStream fs = File.OpenRead(file))
            wb = new HSSFWorkbook(fs);
        File.Delete(file);
        // The sheet is named from the order keys joined by underscores.
        ISheet sheet = wb.GetSheet("SB_002490_010");
        Func<string, ICell> named = name =>
        {
            // Cells are found through the workbook's defined names, so the checks follow the
            // template's layout.
            CellReference cr = new CellReference(wb.GetName(name).RefersToFormula);
            return sheet.GetRow(cr.Row).GetCell(cr.Col);
        };
        Assert.Equal("SB/002490/010", named("ABOrder").StringCellValue);
        Assert.Equal("张三", named("ResponseStaff").StringCellValue);
        // Beam B1 and number 000001 joined.
        Assert.Equal("B1000001", named("_SZ001").StringCellValue);
        Assert.Equal("1400", named("BeamL002").StringCellValue);
        // 1500 + 1400 from the two beams.
        Assert.Equal(2900, named("TotalMeter").NumericCellValue);
        Assert.Equal("Y002/01", named("WARPY002").StringCellValue);
        Assert.Equal("涤65棉35", named("WARPYCom002").StringCellValue);
        Assert.Equal("SP01", named("WARPYSPL001").StringCellValue);
        // GetRow and GetCell are zero-based, so this is sheet row 43, column C.
        Assert.Equal("Y003/01", sheet.GetRow(42).GetCell(2).StringCellValue);
        Assert.Equal("边纱", sheet.GetRow(42).GetCell(38).StringCellValue);
        // ABPR's 12500 shown as 12.5, compared to six decimal places.
        Assert.Equal(12.5, sheet.GetRow(4).GetCell(37).NumericCellValue, 6);
        Assert.Equal(2448, named("Totalends").NumericCellValue);
    }

    [Fact]
    public void PrintingSavesNoReportWhenTheOrdersDataIsMissing()
    {
        // SB/002492/010 is reserved for no weave order: it prints without selvage yarn
        File.Delete(Print("002492"));
        // With BASTGA removed, printing is expected to throw instead of producing a report.
        Assert.ThrowsAny<Exception>(() => Print("002490", tempD => tempD.Tables.Remove("BASTGA")));
        // No report file may be left at the fixed report path after that failure.
        Assert.False(File.Exists(@"C:\intex.w\Report\SB002490.xls"));
    }
}
