/*
 * Lists production orders from INTEX.ABPOS, shows the BABST, GAAUF and ABFOLGE detail for the
 * order picked in the grid, and builds an Excel report for that order. SetUp must run before the
 * window loads, because it supplies the Oracle connection and proxy that every query goes through
 * via AB45Data.Connect2Proxy. All grids bind to the one shared DataSet setUI: InitDataBinding
 * gives it empty, correctly shaped tables, Query fills PRODUCTIONORDER, and a selection clears and
 * refills the three detail tables. Print snapshots the selected row and hands it to AB45Data and
 * AB45Report.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ReflectionStudio.Components.UserControls;
using System.Data.OracleClient;
using System.Data;
using System.Windows.Documents;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for AB45.xaml
    /// </summary>
    public partial class AB45 : DocumentBase
    {
        #region Common Members
        /// <summary>
        /// Replaced by a command created from OracleDB in InitDataBinding and in btnQuery, so this
        /// initial instance is not the one that runs queries.
        /// </summary>
        public OracleCommand orlReadCommand = new OracleCommand();
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        private Dictionary<string, Object> dicParamater;
        public DataSet dsResult;
        public DataSet setUI = new DataSet();
        /// <summary>
        /// m_Data is created once in SetUp; m_DataX is rebuilt on every print from dicParamater so
        /// it carries that order's key.
        /// </summary>
        private AB45Data m_Data;
        private AB45Data m_DataX;
        /// <summary>
        /// Set only when a grid row is selected; btnPrint reads it.
        /// </summary>
        public DataRow dwABPOS;
        public DataSet dsParamaters;
        string OrderNumber = "";
        #endregion Common Members

        public AB45()
        {
            InitializeComponent();
            base.Name = "浆纱单";
            txtABPAUFKRS.Text = "生产单";
            // Default order key shown before any query is run.
            txtABPAUFKRS.Text = "SB";
            txtABPAUFLFD.Text = "002490";
            txtABPAUFPOS.Text = "010";
        }
        #region Public Methods
        /// <summary>
        /// The two flags are written into the shared dictionary before base.SetUp so the base class
        /// sees them. The dictionary must hold OracleDB, dsParamaters and proxy of the cast types,
        /// or the lookups or casts throw.
        /// </summary>
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            dicParamater["blBuildCellMastrix"] = true;
            dicParamater["DocType"] = "PRODWARP";
            base.SetUp(dicParamater);
            this.InitializeComponent();

            this.dicParamater = dicParamater;
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            dsParamaters = (DataSet)dicParamater["dsParamaters"];
            proxy = (IntexReptServBLClient)dicParamater["proxy"];
            m_Data = new AB45Data();
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
        }
        #endregion Public Methods
        #region Event Handler
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitDataBinding();
        }
        private void InitDataBinding()
        {
            // PRODUCTIONORDER is not added here; it arrives from the first import below, renamed
            // from the ABPOS query result.
            setUI.Tables.Add("ABPOS");
            setUI.Tables.Add("BABST");
            setUI.Tables.Add("GAAUF");
            setUI.Tables.Add("ABFOLGE");
            //------- Production Order ---------
            this.orlReadCommand = OracleDB.CreateCommand();
            // RowNum<1 returns no rows, so each of these queries only supplies column schema for
            // the bound grids.
            this.orlReadCommand.CommandText = "SELECT Distinct ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS,ABPART,ABPVAR,ABPFARBE,ABPSTARTDAT,ABPENDDAT  FROM INTEX.ABPOS WHERE RowNum<1";
            dsResult = m_Data.Connect2Proxy(orlReadCommand);
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "PRODUCTIONORDER";
                foreach (DataTable d in dsResult.Tables)
                {
                    // ImportDataTable returns the set, which is reassigned so setUI always holds
                    // the latest result.
                    this.setUI = m_Data.ImportDataTable(setUI, d);
                }
            }
            //------- 配芯表 BABST---------
            this.orlReadCommand.CommandText = "SELECT  BMBAUMKRS,BMBAUMLFD, BMKETTTYP,BMSOLLLG  FROM INTEX.BABST WHERE RowNum<1";
            dsResult = m_Data.Connect2Proxy(orlReadCommand);
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "BABST";
                foreach (DataTable d in dsResult.Tables)
                {
                    this.setUI = m_Data.ImportDataTable(setUI, d);
                }
            }
            //------- 生产数据 GAAUF---------
            this.orlReadCommand.CommandText = "SELECT DISTINCT '' AS Composition,GAART, GAVAR,GAFARBE,GAKG1,GAKG3,'' as LOLBLP, '' as ZUPARTIE,GASPUL, '' as GPSPPART,'' as LSNAME1 FROM INTEX.GAAUF WHERE RowNum<1";
            dsResult = m_Data.Connect2Proxy(orlReadCommand);
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "GAAUF";
                foreach (DataTable d in dsResult.Tables)
                {
                    this.setUI = m_Data.ImportDataTable(setUI, d);
                }
            }
            //------- 生产工序 ABFOLGE---------
            this.orlReadCommand.CommandText = "SELECT ABFAFOLGE,ABFKSTKRS,ABFKST,ABFSPLPOS,ABFAGANG,ABFBZAGANG,ABFMTYP,ABFSOLLSTART,ABFSOLLDAT  FROM INTEX.ABFOLGE WHERE RowNum<1";
            dsResult = m_Data.Connect2Proxy(orlReadCommand);
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "ABFOLGE";
                foreach (DataTable d in dsResult.Tables)
                {
                    this.setUI = m_Data.ImportDataTable(setUI, d);
                }
            }
            // No rows were loaded, so this only marks the set as unchanged before binding.
            setUI.AcceptChanges();
            ABPOSDataGrid.DataContext = setUI;
        }
        private void MainDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Events that only remove a selection carry no added item and are ignored.
                if (e.AddedItems.Count == 0)
                    return;

                DataRowView aDataview = e.AddedItems[0] as DataRowView;
                dwABPOS = aDataview.Row;
                txtABPAUFKRS.Text = dwABPOS["ABPAUFKRS"].ToString();
                txtABPAUFLFD.Text = dwABPOS["ABPAUFLFD"].ToString();
                txtABPAUFPOS.Text = dwABPOS["ABPAUFPOS"].ToString();
                // The key is the three parts joined without separators, e.g. "SB" + "002490" +
                // "010" gives "SB002490010".
                OrderNumber = dwABPOS["ABPAUFKRS"].ToString() + dwABPOS["ABPAUFLFD"].ToString() + dwABPOS["ABPAUFPOS"].ToString();
                // COMMENTS exists only after btnQuery, whose SELECT adds it and whose Merge adds
                // the column to PRODUCTIONORDER.
                dwABPOS["COMMENTS"] = m_Data.GetCommentsFromTXTIND( "ABP", OrderNumber);
                ReloadBabst(dwABPOS);
                ReloadGaauf(dwABPOS);
                ReloadABFOLGE(dwABPOS);
            }
            catch (Exception ex)
            {
                // Failures are only traced; the detail lists keep whatever they last showed.
                Tracer.Error(ex.StackTrace, ex);
            }

        }
        private void ReloadBabst(DataRow dwABPOS)
        {
            DataSet tempDs = new DataSet();
            tempDs = m_Data.GetBABST(dwABPOS);
            // Clearing first keeps the previous order's rows out. Merge only fills BABST if the
            // returned table has that name; a table with another name is added to setUI as a new
            // table.
            this.setUI.Tables["BABST"].Clear();
            this.setUI.Merge(tempDs);
            this.listBabst.DataContext = setUI;
        }
        private void ReloadABFOLGE(DataRow dwABPOS)
        {
            DataSet tempDs = new DataSet();
            tempDs = m_Data.GetABFOLGE(dwABPOS);
            this.setUI.Tables["ABFOLGE"].Clear();
            this.setUI.Merge(tempDs);
            this.listABFOLGE.DataContext = setUI;
        }

        private void ReloadGaauf(DataRow dwABPOS)
        {
            DataSet tempDs = new DataSet();
            tempDs = m_Data.GetGAAUF(dwABPOS);
            this.setUI.Tables["GAAUF"].Clear();
            this.setUI.Merge(tempDs);
            this.listGAAUF.DataContext = setUI;
        }
        private void btnPrint_Click(object sender, EventArgs e)
        {

            try
            {
                // A detached copy in a cloned table keeps the row's current values, so any change
                // BuildProductionOrderData makes to dwABPOS is undone when they are copied back
                // below.
                DataRow oldRow = dwABPOS.Table.Clone().Rows.Add();
                oldRow.ItemArray = dwABPOS.ItemArray;

                DataSet tempD = new DataSet();
                tempD = m_Data.BuildProductionOrderData(dwABPOS);
                dwABPOS.ItemArray = oldRow.ItemArray;
                //pass single row parameters to the report
                dicParamater["ABPAUFKRS"] = dwABPOS["ABPAUFKRS"].ToString();
                dicParamater["ABPAUFLFD"] = dwABPOS["ABPAUFLFD"].ToString();
                dicParamater["ABPAUFPOS"] = dwABPOS["ABPAUFPOS"].ToString();
                // The report gets the order key through dicParamater and its export agent from
                // this new AB45Data.
                m_DataX = new AB45Data(dicParamater);
                m_DataX.OracleDB = OracleDB;
                m_DataX.proxy = proxy;
                AB45Report aRpt = new AB45Report(dicParamater);
                aRpt.dsSource = tempD;
                aRpt.exAgent = m_DataX.exAgent;
                // "EXCEL" selects the output format passed to the report.
                aRpt.GetReport("EXCEL");
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // The entry is prefixed with six zeros and cut to six characters, e.g. "2490"
                // becomes "002490". An empty box becomes "000000", which lists every matching
                // order without a number filter.
                string strABPAUFLFD = m_Data.Right("000000" + this.txtABPAUFLFD.Text, 6);
                if (strABPAUFLFD == "000000")
                {
                    orlReadCommand.CommandText = "SELECT Distinct ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS,ABPART,ABPVAR,ABPFARBE,ABPSTARTDAT,ABPENDDAT,'' as COMMENTS FROM INTEX.ABPOS WHERE  ABPAUFART='VW' AND ABPERLKZ <>'J' ";
                }
                else
                {
                    orlReadCommand.CommandText = "SELECT Distinct ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS,ABPART,ABPVAR,ABPFARBE,ABPSTARTDAT,ABPENDDAT,'' as COMMENTS FROM INTEX.ABPOS WHERE  ABPAUFART='VW' AND ABPERLKZ <>'J' AND ABPAUFLFD =: ABPAUFLFD";
                    // Binds the padded number to the :ABPAUFLFD placeholder by name rather than
                    // putting it in the SQL text.
                    orlReadCommand.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = strABPAUFLFD;
                }
                dsResult = m_Data.Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = "PRODUCTIONORDER";
                }
                // Needs the PRODUCTIONORDER table that InitDataBinding created. Clearing it first
                // makes the grid show only this query's rows.
                this.setUI.Tables["PRODUCTIONORDER"].Clear();
                this.setUI.Merge(dsResult);
                // Accepting changes leaves the freshly loaded rows in the unchanged state after
                // the merge.
                this.setUI.AcceptChanges();
                // Binding the whole window lets every control that binds by table name pick up the
                // refreshed set.
                this.DataContext = setUI;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

       

        #endregion Event Handler
    }
}
