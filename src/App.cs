/*
 * Starts the program: Main reads the application settings, gathers the shared parameters under
 * fixed keys in one dictionary, hands them to an AB45 through SetUp, and shows that AB45 as the
 * content of a window.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Windows;
namespace WPFExcelReport
{
    /// <summary>
    /// The start: the parameters that AB45 and AB45Report read, and the 浆纱单 in a window
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// WPF needs its UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            string home = AppDomain.CurrentDomain.BaseDirectory;
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection();
            // Path.Combine returns the setting unchanged when it is an absolute path, and
            // otherwise places it under the program folder.
            dicParamater["proxy"] = new IntexReptServBLClient(Path.Combine(home, ConfigurationManager.AppSettings["IntexDatabase"]));
            dicParamater["dsParamaters"] = new DataSet();
            dicParamater["Company"] = ConfigurationManager.AppSettings["Company"];
            dicParamater["ExcelFile"] = Path.Combine(home, ConfigurationManager.AppSettings["ExcelFile"]);
            AB45 document = new AB45();
            document.SetUp(dicParamater);
            new App().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
