/*
 * Builds one Excel report sheet for a single order position from the tables already loaded into
 * dsSource. GetReport opens the workbook named by the ExcelFile parameter and copies its PRODWARP
 * sheet into a new sheet. It then calls the Fill methods in a fixed order, and each one writes
 * values to named cells or to row/column positions through exAgent. Some sections also send
 * base.FillInCellbyQueue a queue of cell-name/value or cell-name/column pairs. The fields
 * orderComments and Totalends add up across calls, so later sections rewrite cells that earlier
 * sections already wrote. Warp yarn rows come before the selvage rows, which are placed using the
 * warp yarn count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ReflectionStudio.Core.Events;
using WPFExcelReport;
namespace WPFExcelReport
{
    /// <summary>
    /// Report class whose Fill methods share the CellName/CellValue scratch fields and the running
    /// orderComments and Totalends values, so they are meant to run once per instance, in the order
    /// GetReport uses.
    /// </summary>
    class AB45Report : BaseReport
    {
        string MultiRowTable = "WASTGA;WASTPASS;BASTGA;GASTGA;WTLEIST;BASTKE;";
        int WarpBeamEnds11 = 0;
        int TotalEnds = 0;
        int TotalSelvage = 0;
        string CellName = "";
        string CellValue = "";
        /// <summary>
        /// Starts with the "备注：" label. FillInOrderHead and FillInOrderPos append text to it, and
        /// FillInOrderHead, FillInABFOLGE and FillInOrderPos each write the current text to the
        /// OrderComments cell.
        /// </summary>
        string orderComments = "备注：";
        double Warpdensity = 1;
        double Weftdensity = 1;
        /// <summary>
        /// Running total of ends. FillInOrderPos adds BSFDZ and FillInABAUFM adds TotalSelvageEnds,
        /// and each of them rewrites the Totalends cell, so the last write holds the sum of both.
        /// </summary>
        double Totalends = 0;
        double WeftEnds = 1;
        double Jdense = 0;
        double Wdense = 0;
        double TotalDense = 0;
        byte[] b;

        BaseFunction m_gm = new BaseFunction();
        /// <summary>
        /// 其他参数
        /// </summary>
        private string ABPAUFKRS;
        private string ABPAUFLFD;
        private string ABPAUFPOS;
        private string DocType;
        private string strCompany;
        private string strExcelFile;
        public AB45Report() { }
        /// <summary>
        /// Reads six required keys from the parameter dictionary and trims each one. A missing key
        /// throws KeyNotFoundException and a null value throws on ToString, before any report work
        /// starts.
        /// </summary>
        public AB45Report(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            ABPAUFKRS = dicParamater["ABPAUFKRS"].ToString().Trim();
            ABPAUFLFD = dicParamater["ABPAUFLFD"].ToString().Trim();
            ABPAUFPOS = dicParamater["ABPAUFPOS"].ToString().Trim();
            DocType = dicParamater["DocType"].ToString().Trim();
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();

        }


        /// <summary>
        /// Hex-encodes a byte array, two lowercase hex digits per byte, in input order.
        /// </summary>
        string Byte2String(byte[] arrByte)
        {
            StringBuilder pwd = new StringBuilder();
            foreach (byte b in arrByte)
            {
                // Bytes up to 0xf get a leading '0' so every byte takes two characters, e.g.
                // {0x0A, 0xFF} gives "0aff".
                pwd.Append(b > 0xf ? Convert.ToString(b, 16) : '0' + Convert.ToString(b, 16));
            }
            return pwd.ToString();
        }

        /// <summary>
        /// Summarises warp yarn per yarn position by joining the beam-yarn rows in dtBastga with
        /// the WASTKE rows on article+variant+colour. The results go to named cells through a
        /// queue.
        /// </summary>
        void FillInWarpYarnWS31(string TgaType, DataTable dtBastga)
        {


            DataTable dtWASTKE = null;

            string strKART = "";
            string strKVAR = "";
            string strKFARBE = "";
            string strKANZ = "";

            dtWASTKE = dsSource.Tables["WASTKE"];

            strKART = "WAKKART";
            strKVAR = "WAKKVAR";
            strKFARBE = "WAKKFARBE";
            strKANZ = "WAKEAFAKTR";

            // Each dtBastga row is keyed by BAGART+BAGVAR+BAGFARBE and matched to the WASTKE rows
            // whose WAKKART+WAKKVAR+WAKKFARBE equal that key. Rows with no match drop out. Groups
            // are per BAGPOS and yarn article/variant/colour. Net and gross weights are summed
            // after multiplying by WAKEAFAKTR, ends are summed plainly, and wastage takes the
            // maximum. Example: two matched rows with BAGKGNET 10 and 5 and factors 2 and 1 give
            // TtlBAGKGNET 25. Field<decimal> throws on a DBNull value.
            var result = from dwBastga in dtBastga.AsEnumerable()
                         select new { dwBastga, BeamArticle = dwBastga.Field<String>("BAGART") + dwBastga.Field<String>("BAGVAR") + dwBastga.Field<String>("BAGFARBE") }
                         into e
                         join dWBastke in dtWASTKE.AsEnumerable() on e.BeamArticle equals dWBastke.Field<string>(strKART) + dWBastke.Field<string>(strKVAR) + dWBastke.Field<string>(strKFARBE)
                         group new { e.dwBastga, dWBastke } by new { YarnPos = e.dwBastga["BAGPOS"], YarnArticle = e.dwBastga["BAGGART"], YarnVar = e.dwBastga["BAGGVAR"], YarnColor = e.dwBastga["BAGGFARBE"] } into grp
                         select new { Yarn = grp.Key, TtlBAGKGNET = grp.Sum(g => g.dwBastga.Field<decimal>("BAGKGNET") * g.dWBastke.Field<decimal>(strKANZ)), TtlBAGKGBRUT = grp.Sum(g => g.dwBastga.Field<decimal>("BAGKGBRUT") * g.dWBastke.Field<decimal>(strKANZ)), TtlEnds = grp.Sum(g => g.dwBastga.Field<decimal>("BAGFDZ")), MaxWastage = grp.Max(g => g.dwBastga.Field<decimal>("BAGABF")) };

            int cnt = 0;
            string pos = "";
            Queue q = new Queue();
            string tmp = "";
            string wayName = "";
            foreach (var r in result)
            {
                cnt++;
                pos = r.Yarn.YarnPos.ToString();

                //自定义相同属性
                tmp = r.Yarn.YarnArticle.ToString().Trim() + '/' + r.Yarn.YarnVar.ToString().Trim() + '/' + r.Yarn.YarnColor.ToString().Trim();
                wayName = r.Yarn.YarnArticle.ToString().Trim() + '/' + r.Yarn.YarnVar.ToString().Trim();
                // The article/variant/colour text goes through GetGB2312Value, and the converted
                // text is both written to the cell and used as the lookup key for the GSCOLOR
                // description.
                tmp = GetGB2312Value(tmp);
                // Entries go in as cell-name/value pairs. The cell names carry the yarn position
                // as a suffix, e.g. position 2 fills WarpYarn2, WarpYarnNet2 and so on.
                q.Enqueue("WarpYarn" + pos);
                q.Enqueue(tmp.ToString());
                q.Enqueue("WarpYarnDes" + pos);
                q.Enqueue(GetYarnDes(dsSource.Tables["GSCOLOR"], tmp));
                string warpNet = r.TtlBAGKGNET.ToString();
                string warpGross = r.TtlBAGKGBRUT.ToString();
                string warpEnds = r.TtlEnds.ToString();
                string wastage = r.MaxWastage.ToString();
                q.Enqueue("WarpYarnNet" + pos);
                q.Enqueue(warpNet);
                q.Enqueue("WarpYarnGross" + pos);
                q.Enqueue(warpGross);
                q.Enqueue("WarpYarnEnds" + pos);
                q.Enqueue(warpEnds);
                q.Enqueue("MaxWastage" + pos);
                q.Enqueue(wastage);
            }
            // One call writes all pairs gathered across every group. The locals declared next
            // shadow the class-level CellName/CellValue fields.
            base.FillInCellbyQueue(q);
            string CellName = "";
            string CellValue = "";
            CellName = "Jdense";
            CellValue = Jdense.ToString();
            exAgent.SetCellValue(CellName, CellValue, true);
        }

        /// <summary>
        /// Hides template rows in fixed row blocks whose checked range reads "0". It then inserts
        /// rows based on how many were hidden and hides a tail block starting at the first "0" row.
        /// Any exception is logged through Tracer and not rethrown.
        /// </summary>
        void HideNullRow()
        {
            try
            {
                int delRows = 0;
                int startRow = 1;
                int endRow = 1;
                object CellValue = exAgent.GetCellValue(1, 1);
                object CellValue1 = exAgent.GetCellValue(1, 1);
                object CellValue2 = exAgent.GetCellValue(1, 1);


                startRow = 30;
                endRow = 51;
                //IB
                int colBegin = 3;
                for (int i = startRow; i <= endRow; i++)
                {
                    CellValue = exAgent.GetRangeValue(i, i, 9, 38);
                    // The value from GetRangeValue is cast to string. A non-string result throws,
                    // which ends the whole method through the catch below.
                    if (((string)CellValue) == "0")
                    {
                        delRows += 1;
                        exAgent.HideRows(i, colBegin, i, colBegin);
                    }
                }

                startRow = 53;
                endRow = 56;
                colBegin = 2;
                int colEnd = 3;
                //IB
                for (int i = startRow; i <= endRow; i++)
                {
                    CellValue = exAgent.GetRangeValue(i, i, 9, 38);
                    if (((string)CellValue) == "0" && ((string)CellValue) == "0")
                    {
                        delRows += 1;
                        exAgent.HideRows(i, colBegin, i, colBegin);
                    }
                }

                startRow = 341;
                endRow = 351;
                colBegin = 17;
                colEnd = 23;
                //IB
                for (int i = startRow; i <= endRow; i++)
                {
                    CellValue = exAgent.GetRangeValue(i, i, 3, 4);
                    CellValue1 = exAgent.GetRangeValue(i, i, 34, 35);
                    if (((string)CellValue) == "0" && ((string)CellValue1) == "0")
                    {
                        delRows += 1;
                        exAgent.HideRows(i, colBegin, i, colEnd);
                    }
                }

                //变量
                int heightDiff = delRows - 18;
                //插入
                if (delRows > 0)
                {

                    // Inserts delRows - 18 rows at row 359. The same heightDiff shifts the later
                    // scan range, e.g. 20 hidden rows insert 2 rows and move the scan to rows
                    // 435..1802. Changing 359 or 433 means changing both together.
                    startRow = 359;//如有改正，参看下面的行！
                    exAgent.InsertRows(startRow, delRows - 18);

                }

                // The scan window is shifted by heightDiff so it still lines up with the template
                // rows after the insert above.
                startRow = 433 + heightDiff;//如有改正，参看上面的插入行操作
                endRow = 1800 + heightDiff;
                for (int i = startRow; i <= endRow; i++)
                {
                    CellValue = exAgent.GetRangeValue(i, i, 8, 34);
                    if (((string)CellValue) == "0")
                    {
                        // When the very first scanned row already reads "0", hiding begins one row
                        // above it.
                        if (i == startRow)
                            i--;
                        exAgent.HideRows(i, colBegin, endRow, colBegin);
                        // Setting i to endRow ends the loop after one hide, so only the first "0"
                        // row found starts a hidden block.
                        i = endRow;
                    }

                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }

        }


        /// <summary>
        /// Writes the order header from the first row of dtSource only. The header cells get their
        /// values from that row's columns through queued cell/column pairs, and ABKAUFTTXT1 and
        /// ABKAUFTTXT2 are appended to orderComments. Errors are logged through Tracer and
        /// swallowed, so a failure here does not stop GetReport.
        /// </summary>
        void FillInOrderHead(DataTable dtSource)
        {
            try
            {
                Queue q = new Queue();
                q.Clear();
                int num = 0;
                foreach (DataRow dr in dtSource.Rows)
                {
                    // With a second row present, this return leaves the method before the
                    // OrderComments write below. That cell is still written later by FillInABFOLGE
                    // and FillInOrderPos.
                    if (num > 0)
                        return;
                    num++;
                    q.Enqueue("ResponseStaff");
                    q.Enqueue("HRNNAME");
                    q.Enqueue("Audit");
                    q.Enqueue("HRNNAME");
                    q.Enqueue("Telphone");
                    q.Enqueue("HRDTELH");
                    q.Enqueue("Fax");
                    q.Enqueue("HRDFAX");
                    q.Enqueue("OrderDate");
                    q.Enqueue("ABKAEDAT");
                    q.Enqueue("ABKKDAUFTNR");
                    q.Enqueue("ABKKDAUFTNR");
                    base.FillInCellbyQueue(q,dr);
                    // The two text columns are joined directly and then end with a newline, so the
                    // text FillInOrderPos appends starts on its own line.
                    orderComments += dr["ABKAUFTTXT1"].ToString();
                    orderComments = orderComments + dr["ABKAUFTTXT2"].ToString() + Environment.NewLine;
                }
                CellName = "OrderComments";
                exAgent.SetCellValue(CellName, orderComments, true);

            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
            }

        }
        /// <summary>
        /// Every row overwrites the same Producer cell, so the LSNAME1 of the last row stays. On an
        /// empty table Producer is left unchanged. OrderComments is rewritten with whatever has
        /// built up so far.
        /// </summary>
        void FillInABFOLGE(DataTable dtSource)
        {
            Queue q = new Queue();
            q.Clear();
            foreach (DataRow dr in dtSource.Rows)
            {
                CellName = "Producer";
                CellValue = dr["LSNAME1"].ToString();
                exAgent.SetCellValue(CellName, CellValue, true);


            }

            CellName = "OrderComments";
            exAgent.SetCellValue(CellName, orderComments, true);
        }

        /// <summary>
        /// Writes the warp article as ABPART-ABPFARBE-ABPVAR and queues cell/column pairs for each
        /// row. It then adds each row's TotalSelvageEnds to Totalends, which already holds the
        /// BSFDZ values from FillInOrderPos.
        /// </summary>
        void FillInABAUFM(DataTable dtSource)
        {
            Queue q = new Queue();
            q.Clear();
            foreach (DataRow dr in dtSource.Rows)
            {
                CellName = "WarpArticle";
                CellValue = dr["ABPART"].ToString().Trim()
                            + "-" + dr["ABPFARBE"].ToString().Trim()
                            + "-" + dr["ABPVAR"].ToString().Trim();
                exAgent.SetCellValue(CellName, CellValue, true);
                q.Enqueue("WeaveFty");
                q.Enqueue("LSNAME1");
                q.Enqueue("LedgeEnds");
                q.Enqueue("TotalSelvageEnds");
                q.Enqueue("ReserveWeaveOrder");
                q.Enqueue("ReserveWeaveOrder");
                base.FillInCellbyQueue(q, dr);
                // Convert.ToInt16 accepts only -32768..32767. A larger, empty or non-numeric value
                // throws, and GetReport then closes the workbook and rethrows.
                Totalends += Convert.ToInt16(dr["TotalSelvageEnds"].ToString());
            }
            CellName = "Totalends";
            exAgent.SetCellValue(CellName, Totalends, true);

        }


        /// <summary>
        /// For each position row it writes the order key as ABPAUFKRS/ABPAUFLFD/ABPAUFPOS, queues
        /// the date and ends cells, adds BSFDZ to Totalends and appends COMMENTS to orderComments.
        /// It then writes both totals.
        /// </summary>
        void FillInOrderPos(DataTable dtSource)
        {
            Queue q = new Queue();
            q.Clear();
            foreach (DataRow dr in dtSource.Rows)
            {
                CellName = "ABOrder";
                CellValue = dr["ABPAUFKRS"].ToString() + "/"
                            + dr["ABPAUFLFD"].ToString() + "/"
                            + dr["ABPAUFPOS"].ToString();
                exAgent.SetCellValue(CellName, CellValue, true);
                q.Enqueue("SendingDate");
                q.Enqueue("ABPSTARTDAT");
                q.Enqueue("DelDate");
                q.Enqueue("ABPENDDAT");
                q.Enqueue("WarpEnds");
                q.Enqueue("BSFDZ");
                // Uses the same Int16 conversion as FillInABAUFM, so BSFDZ must fit in
                // -32768..32767 or GetReport's catch closes the workbook.
                Totalends += Convert.ToInt16(dr["BSFDZ"].ToString());
                base.FillInCellbyQueue(q, dr);
                orderComments += dr["COMMENTS"].ToString();
            }
            CellName = "Totalends";
            exAgent.SetCellValue(CellName, Totalends, true);

            CellName = "OrderComments";
            exAgent.SetCellValue(CellName, orderComments, true);
        }

        /// <summary>
        /// Lists each beam in numbered cells (_SZ, BeamType and BeamL with a three-digit suffix)
        /// and then writes the beam count and the summed target length.
        /// </summary>
        void FillInBABST(DataTable dtSource)
        {
            Queue q = new Queue();
            q.Clear();
            string beamZ = "_SZ";
            string beamNum = "000";

            string beamType = "BeamType";
            string beamL = "BeamL";




            int cnt = 0;
            int totalMeter = 0;
            foreach (DataRow dr in dtSource.Rows)
            {
                cnt++;
                // The counter is padded through base.Right to a three-character suffix, e.g. the
                // 7th row gives "0007" → "007", so its cells are _SZ007, BeamType007 and BeamL007.
                beamNum = base.Right("000" + cnt.ToString(), 3);
                string PKEY = dr["BMBAUMKRS"].ToString();
                string WWKEY = dr["BMBAUMLFD"].ToString();
                string WMODEL = dr["BMKETTTYP"].ToString();
                string WMETER = dr["BMSOLLLG"].ToString();
                // Each BMSOLLLG must fit in Int16. The running sum is an int, e.g. beams of 3000
                // and 2500 give TotalMeter 5500.
                totalMeter += Convert.ToInt16(WMETER);
                CellName = beamZ + beamNum;
                CellValue = PKEY + WWKEY;
                exAgent.SetCellValue(CellName, CellValue, true);

                CellName = beamType + beamNum;
                CellValue = WMODEL;
                exAgent.SetCellValue(CellName, CellValue, true);

                CellName = beamL + beamNum;
                CellValue = WMETER;
                exAgent.SetCellValue(CellName, CellValue, true);

            }
            // With no rows, Totalbeams and TotalMeter are both written as 0.
            exAgent.SetCellValue("Totalbeams", cnt, true);
            exAgent.SetCellValue("TotalMeter", totalMeter, true);
        }

        /// <summary>
        /// Writes selvage yarn rows directly by row and column, starting just below the warp yarn
        /// rows. Each row gets article/variant, composition, colour, colour description and ends,
        /// and is labelled "边纱" in column 39.
        /// </summary>
        void FillInSelvageYarn(DataTable dtSource, int lines)
        {
            // num is incremented before the first write, so the first row is 41 + lines. With 3
            // warp yarns the selvage rows start at row 44.
            int num = 40 + lines;
            foreach (DataRow dr in dtSource.Rows)
            {
                num++;
                string WAGGART = dr["WAGGART"].ToString().Trim();
                string WAGGVAR = dr["WAGGVAR"].ToString().Trim();
                string WAGGFARBE = dr["WAGGFARBE"].ToString().Trim();
                string WAGFDZ = dr["WAGFDZ"].ToString().Trim();
                double WAGKGBRUT = Convert.ToDouble(dr["WAGKGBRUT"].ToString().Trim());
                // Requires ABPOS to have at least one row with a numeric ABPSOLLMENGE1, and
                // WAGKGBRUT must be numeric. Otherwise Convert throws and GetReport closes the
                // workbook and rethrows.
                double ABPSOLLMENGE1 = Convert.ToDouble(dsSource.Tables["ABPOS"].Rows[0]["ABPSOLLMENGE1"].ToString());
                string CompositionCy = m_gm.Convert8859P1ToGB2312(dr["Composition"].ToString().Trim());
                string GSCBEZName = m_gm.Convert8859P1ToGB2312(dr["GSCBEZ"].ToString().Trim());

                ABPSOLLMENGE1 *= 0.01;  //公米换算成米    ABPOS
                WAGKGBRUT = WAGKGBRUT * 0.001 * 0.01;  //克换算成公斤    WASTGA
                WAGKGBRUT = ABPSOLLMENGE1 * WAGKGBRUT;


                exAgent.SetCellValue(num, 3, WAGGART + '/' + WAGGVAR, true);
                exAgent.SetCellValue(num, 11, CompositionCy, true);
                exAgent.SetCellValue(num, 26, WAGGFARBE, true);
                exAgent.SetCellValue(num, 29, GSCBEZName, true);
                exAgent.SetCellValue(num, 36, WAGFDZ, true);
                exAgent.SetCellValue(num, 39, "边纱", true);

            }
        }




        /// <summary>
        /// Writes one numbered block of WARPY cells per beam-yarn row and returns how many rows it
        /// wrote. GetReport uses that count to place the selvage rows.
        /// </summary>
        int FillInBASTGA(DataTable dtSource)
        {
            Queue q = new Queue();
            q.Clear();
            string num = "000";
            int ii = 0;
            //BAGPOS,BAGGART,BAGGVAR,BAGGFARBE,BAGFDZ,
            //BAGKGNET,BAGKGBRUT,GSCBEZ,DENSITY,GAWIDTH,
            //ABKGEWICHT,GAKG1,CIONAME,CISUBJECT1,COMPOSITION,GARDLFGEW.
            var res = from dwRow in dtSource.AsEnumerable()
                      orderby dwRow["BAGPOS"].ToString()
                      select dwRow;
            // Rows are ordered by BAGPOS as text, so "10" sorts before "9". The numbering 001, 002
            // … follows that order, not the source order.
            foreach (DataRow dr in res)
            {

                ii++;
                num = base.Right("000" + ii.ToString(), 3);
                string GAART = dr["BAGGART"].ToString().Trim();
                string GAVAR = dr["BAGGVAR"].ToString().Trim();
                string GAFARBE = dr["BAGGFARBE"].ToString().Trim();
                string GSCBEZ = m_gm.Convert8859P1ToGB2312(dr["GSCBEZ"].ToString()).Trim();


                string GAFDZ = dr["BAGFDZ"].ToString().Trim();
                string Composition = m_gm.Convert8859P1ToGB2312(dr["Composition"].ToString()).Trim();


                CellName = "WARPY" + num;
                CellValue = GAART + '/' + GAVAR;
                exAgent.SetCellValue(CellName, CellValue, true);

                CellName = "WARPYCom" + num;
                CellValue = Composition;
                exAgent.SetCellValue(CellName, CellValue, true);

                CellName = "WARPYColor" + num;
                CellValue = GAFARBE;
                exAgent.SetCellValue(CellName, CellValue, true);
                CellName = "WARPYColorDes" + num;
                CellValue = GSCBEZ;
                exAgent.SetCellValue(CellName, CellValue, true);


                CellName = "WARPYEnds" + num;
                CellValue = GAFDZ;
                exAgent.SetCellValue(CellName, CellValue, true);

                DataRow drGpSupplier = null;
                var resGpSupplier = from dwGAAUF in dsSource.Tables["GAAUF"].AsEnumerable()
                                    where dwGAAUF["GAART"].ToString().Trim() == GAART.Trim() & dwGAAUF["GAVAR"].ToString().Trim() == GAVAR.Trim() & dwGAAUF["GAFARBE"].ToString().Trim() == GAFARBE.Trim()
                                    select dwGAAUF;
                // The loop keeps overwriting drGpSupplier, so when several GAAUF rows match
                // article, variant and colour, the last one supplies the GPSPPART and GPFBPART
                // values.
                foreach (DataRow dr1 in resGpSupplier)
                {
                    drGpSupplier = dr1;
                }
                // With no matching GAAUF row, the WARPYSPL and WARPYDYL cells for this number are
                // not written.
                if (drGpSupplier != null)
                {
                    CellName = "WARPYSPL" + num;
                    CellValue = drGpSupplier["GPSPPART"].ToString();
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = "WARPYDYL" + num;
                    CellValue = drGpSupplier["GPFBPART"].ToString();
                    exAgent.SetCellValue(CellName, CellValue, true);
                }

            }
            // The count equals the number of rows in dtSource, since every row is written.
            return ii;
        }
        /// <summary>
        /// Fills the same numbered WARPY cells from yarn order rows, plus the WARPYReq cells from
        /// GAKG1 and WARPYWH from LOLBLP. Values are written untrimmed and without text conversion.
        /// It returns the number of rows written.
        /// </summary>
        int FillInGAAUF(DataTable dtSource)
        {
            Queue q = new Queue();
            q.Clear();
            string num = "000";
            int ii = 0;
            foreach (DataRow dr in dtSource.Rows)
            {

                ii++;
                num = base.Right("000" + ii.ToString(), 3);
                string GAART = dr["GAART"].ToString();
                string GAVAR = dr["GAVAR"].ToString();
                string GAFARBE = dr["GAFARBE"].ToString();
                string GSCBEZ = dr["GSCBEZ"].ToString();
                string GAKG1 = dr["GAKG1"].ToString();
                string GAKG3 = dr["GAKG3"].ToString();
                string ZUPARTIE = dr["ZUPARTIE"].ToString();
                string GASPUL = dr["GASPUL"].ToString();
                string GPSPPART = dr["GPSPPART"].ToString();
                string LSNAME1 = dr["LSNAME1"].ToString();
                string LOLBLP = dr["LOLBLP"].ToString();
                string Composition = dr["Composition"].ToString();


                CellName = "WARPY" + num;
                CellValue = GAART + '/' + GAVAR;
                exAgent.SetCellValue(CellName, CellValue, true);

                CellName = "WARPYCom" + num;
                CellValue = Composition;
                exAgent.SetCellValue(CellName, CellValue, true);

                CellName = "WARPYColor" + num;
                CellValue = GAFARBE;
                exAgent.SetCellValue(CellName, CellValue, true);
                CellName = "WARPYColorDes" + num;
                CellValue = GSCBEZ;
                exAgent.SetCellValue(CellName, CellValue, true);


                CellName = "WARPYEnds" + num;
                // Here the ends cell takes GASPUL instead of a BAGFDZ-style column.
                CellValue = GASPUL;
                exAgent.SetCellValue(CellName, CellValue, true);

                CellName = "WARPYReq" + num;
                CellValue = GAKG1;
                exAgent.SetCellValue(CellName, CellValue, true);

                CellName = "WARPYWH" + num;
                CellValue = LOLBLP;
                exAgent.SetCellValue(CellName, CellValue, true);

            }
            return ii;

        }



        /// <summary>
        /// 创建和获取Excel文件
        /// </summary>
        public void GetReport(string fileType)
        {

            #region 准备数据
            // Report entry point. The workbook is opened from strExcelFile as given, and the
            // header cells are written before any Fill method runs.
            var result = from dwABPOS in dsSource.Tables["ABPOS"].AsEnumerable()
                         select dwABPOS;




            #endregion

            //声明变量

            //声明队列
            Queue q = new Queue();
            string PrintDate = "";
            string Title = "";
            string SheetName = "PRODWARP";//"PRODWARP"、"PRODWEAVE"

            string DestFileName = @"C:\intex.w\Report\" + strExcelFile;
            DestFileName = strExcelFile;


            exAgent.Open(DestFileName);

            exAgent.Company = strCompany;
            exAgent.strExcelFile = strExcelFile;
            string tmpFull = @"C:\intex.w\Report\" + ABPAUFKRS + ABPAUFLFD + ".xls";
            string tmpSheet = ABPAUFKRS + "_" + ABPAUFLFD + "_" + ABPAUFPOS;
            // The PRODWARP sheet is copied into a new sheet named ABPAUFKRS_ABPAUFLFD_ABPAUFPOS,
            // under a target path built from ABPAUFKRS+ABPAUFLFD with an .xls extension.
            exAgent.CreateNewSheet(tmpFull, SheetName, tmpSheet, "", "");

            CellName = "PrintDate";
            PrintDate = DateTime.Today.ToShortDateString();
            exAgent.SetCellValue(CellName, PrintDate, true);

            CellName = "PageNum";
            Title = "1";
            exAgent.SetCellValue(CellName, Title, true);


            // The Fill methods run in this order so the orderComments and Totalends totals build
            // up correctly and the selvage rows get the warp yarn count. Any exception closes the
            // workbook before it is rethrown.
            try
            {

                FillInOrderHead(dsSource.Tables["ABKOPF"]);
                FillInOrderPos(dsSource.Tables["ABPOS"]);
                FillInABFOLGE(dsSource.Tables["ABFOLGE"]);
                FillInABAUFM(dsSource.Tables["ABAUFM"]);
                FillInBABST(dsSource.Tables["BABST"]);

                int lines = FillInBASTGA(dsSource.Tables["BASTGA"]);
                // WASTGA is optional. Without it no selvage rows are written.
                if (dsSource.Tables.Contains("WASTGA"))//未预留给织造单时没有边纱
                    FillInSelvageYarn(dsSource.Tables["WASTGA"], lines);
            }
            catch
            {
                exAgent.Close();
                throw;
            }

            // The sections below are outside the try block. Each one reads only the first row of
            // an optional table and writes to a fixed row/column position.
            if (dsSource.Tables.Contains("ABPR"))//属于新增内容，要判断
            {
                if (dsSource.Tables["ABPR"].Rows.Count > 0)
                {
                    System.Data.DataRow dr = dsSource.Tables["ABPR"].Rows[0];
                    double m_price;
                    // ARWERT is scaled by 0.001 before the write, e.g. 12500 becomes 12.5 in row
                    // 5, column 38.
                    m_price = Convert.ToDouble(dr["ARWERT"].ToString()) * 0.001;
                    exAgent.SetCellValue(5, 38, m_price, false);
                }
            }

            if (dsSource.Tables.Contains("VKPOS"))//属于新增内容，要判断
            {
                if (dsSource.Tables["VKPOS"].Rows.Count > 0)
                {
                    System.Data.DataRow dr = dsSource.Tables["VKPOS"].Rows[0];
                    string m_ArticleCode;
                    m_ArticleCode = dr["VKPKDARTNR"].ToString();
                    m_ArticleCode = m_gm.Convert8859P1ToGB2312(m_ArticleCode);
                    exAgent.SetCellValue(14, 38, m_ArticleCode, false);
                }
            }

            if (dsSource.Tables.Contains("WTGEW"))
            {
                if (dsSource.Tables["WTGEW"].Rows.Count > 0)
                {
                    System.Data.DataRow dr = dsSource.Tables["WTGEW"].Rows[0];
                    double m_Weight;
                    // WTGWBBRT is scaled by 0.1, e.g. 2350 becomes 235 in row 51, column 5.
                    m_Weight = Convert.ToDouble(dr["WTGWBBRT"].ToString()) * 0.1;
                    exAgent.SetCellValue(51, 5, m_Weight, false);
                }
            }

            if (dsSource.Tables.Contains("ABPOS"))
            {
                if (dsSource.Tables["ABPOS"].Rows.Count > 0)
                {
                    System.Data.DataRow dr = dsSource.Tables["ABPOS"].Rows[0];
                    string m_Comments;
                    // BSFCOMM from the first ABPOS row goes as raw text to row 51, column 16.
                    m_Comments = dr["BSFCOMM"].ToString();
                    exAgent.SetCellValue(51, 16, m_Comments, false);
                }
            }




            //保存到指定文件
            string excelFile = exAgent.FileName;
            // The workbook is saved and closed only here, on the path where no exception was
            // thrown. Failures inside the try block close it without saving.
            if (exAgent != null)
            {
                exAgent.Save("");
                exAgent.Close();
            }

        }






    }

}
