/*
 * Loads the asset rows for the asset id stored in globalClass and shows each row's name, code and
 * status in a data grid. The constructor calls bindAsset right away, so globalClass.assetID must
 * already hold the wanted id when the control is created. bindAsset copies each DataTable row into
 * an assetList object and binds the resulting list to dataGrid1.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data.SqlClient;
using System.Data;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for assets.xaml
    /// </summary>
    public partial class assets : UserControl
    {
        module1Panel.module1 module = new module1Panel.module1();
        private DataTable dt = new DataTable();
        private DataTable dt1 = new DataTable();
        private int assetID = 0;
        bool flag;
        public assets()
        {
            InitializeComponent();
            bindAsset();
        }
        public void bindAsset()
        {
            List<assetList> assetDetailList = new List<assetList>();
            dt = module.selectAsset(globalClass.assetID);
            // When the query returns no rows, the grid's ItemsSource is not touched, so any list
            // bound earlier stays on screen.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    assetDetailList.Add(new assetList()
                    {
                        assetName = dt.Rows[i]["assetName"].ToString(),
                        assetCode = dt.Rows[i]["assetCode"].ToString(),
                        status = dt.Rows[i]["status"].ToString()
                    });
                }
                dataGrid1.ItemsSource = assetDetailList;
                // The argument is the whole list rather than one of its items.
                dataGrid1.ScrollIntoView(assetDetailList);
            }
        }
        /// <summary>
        /// Holds one grid row; the grid reads these public properties. bindAsset fills every
        /// property except assetID.
        /// </summary>
        public class assetList
        {
            private int _assetID;
            private string _assetName;
            private string _assetCode;
            private string _status;

            public int assetID
            {
                get { return _assetID; }
                set { _assetID = value; }
            }

            public string assetName
            {
                get { return _assetName; }
                set { _assetName = value; }
            }

            public string assetCode
            {
                get { return _assetCode; }
                set { _assetCode = value; }
            }
            public string status
            {
                get { return _status; }
                set { _status = value; }
            }
        }

    }
}
