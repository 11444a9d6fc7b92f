/*
 * Wraps one OleDb connection and runs SQL through it. The read methods fill a DataSet from a
 * select. The row methods select the columns they need, edit rows in memory, and let an
 * OleDbCommandBuilder write the changes back through the adapter's Update. Each query method opens
 * the shared connection through OpenCnn first and closes it through CloseCnn afterwards, while
 * ExecuteNonQuery wraps a single command in a transaction. SQL text is assembled by joining caller
 * strings with separators produced by StringDecoder.Decode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace DatabaseLayer
{
    public class AccessHelper
    {

        private OleDbConnection myConnection;

        private string dataSource="";

        /// <summary>
        /// Exceptions from creating or opening the connection are swallowed, so a constructed
        /// helper may hold a closed connection, or a null one if the connection string was rejected
        /// by the constructor.
        /// </summary>
        public AccessHelper(string strSource)
        {
            try
            {
                dataSource = strSource;
                myConnection = new OleDbConnection(ConnectionString);
                myConnection.Open();
            }
            catch { }
        }

        public string ConnectionString
        {
            get
            {
                return AccessConnection.Prefix + dataSource;
                
            }
        }

        /// <summary>
        /// Calls Open only when the state is Closed, so calling this on an already open connection
        /// does not throw.
        /// </summary>
        private void OpenCnn()
        {
            if (MyConnection == null)
            {
                MyConnection = new OleDbConnection();
                MyConnection.Open();
            }
            else
            {
                if (MyConnection.State == ConnectionState.Closed)
                {
                    MyConnection.Open();
                }
            }

        }

        /// <summary>
        /// Closes only an open connection and leaves other states alone, so repeated calls are
        /// harmless.
        /// </summary>
        private void CloseCnn()
        {
            if (MyConnection == null)
            {
                MyConnection = new OleDbConnection();
            }
            else
            {
                if (MyConnection.State == ConnectionState.Open)
                {
                    MyConnection.Close();
                }
            }
        }

        public OleDbConnection MyConnection
        {
            get { return myConnection; }
            set { myConnection = value; }
        }

        public DataSet GetDataSet(string str)
        {
            string SQLString=str ;
            OpenCnn();
            OleDbDataAdapter ds = new OleDbDataAdapter(SQLString, myConnection);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(ds);
            DataSet aDataSet = new DataSet();
            // Fill on an already open connection leaves it open, which is why CloseCnn follows.
            ds.Fill(aDataSet);
            CloseCnn();
            return aDataSet;
        }

        public DataTable GetDataTable(string str)
        {
            string SQLString = str;
            OpenCnn();
            OleDbDataAdapter ds = new OleDbDataAdapter(SQLString, myConnection);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(ds);
            DataSet aDataSet = new DataSet();
            ds.Fill(aDataSet);
            // Only the first result table is returned; any further result sets from the same SQL
            // are dropped.
            DataTable t = aDataSet.Tables[0];
            CloseCnn();
            return t;
        }

        /// <summary>
        /// Builds a select from tablename, orderby and tt joined by decoded separators, then finds
        /// the row whose primary key equals tablekey and returns its tablename column as text, or
        /// an empty string when no row matches.
        /// </summary>
        public string GetDataColum(string tablename,string tt,string orderby,string tablekey)
        {
            string SQLString = "select " + tablename + StringDecoder.Decode("-") + orderby;
            SQLString = SQLString + StringDecoder.Decode("&ţɶͬѯԡ") + tt;
            string rt;
            OpenCnn();
            OleDbDataAdapter ds = new OleDbDataAdapter(SQLString, myConnection);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(ds);
            DataSet aDataSet = new DataSet();
            // AddWithKey loads the primary key into the schema; without it Rows.Find has no key to
            // search on and throws.
            ds.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            ds.Fill(aDataSet);
            // Closing before the lookup is fine because the rows are already in memory.
            CloseCnn();
            DataTable dt = aDataSet.Tables[0];
            DataRow dr = dt.Rows.Find(tablekey );
            if(dr!=null)
            {
                rt = dr[tablename].ToString();
                return rt;
            }
            return "";
        }

        /// <summary>
        /// Fills a table named orderby from a select built from tablekey, tablename and orderby. It
        /// then finds the row whose key equals colNew, sets that row's tablename column to tt and
        /// writes the change back.
        /// </summary>
        public void UpdateColum(string tablename, string tt, string orderby, string tablekey,string colNew)
        {
            string SQLString = "select " + tablekey + StringDecoder.Decode("-") + tablename;
            SQLString = SQLString + StringDecoder.Decode("&ţɶͬѯԡ") + orderby;
            OpenCnn();
            OleDbDataAdapter ds = new OleDbDataAdapter(SQLString, myConnection);
            // The builder generates the UPDATE command when ds.Update runs, and it can do so only
            // if the selected columns include the primary key.
            OleDbCommandBuilder cb = new OleDbCommandBuilder(ds);
            DataSet aDataSet = new DataSet();
            ds.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            ds.Fill(aDataSet, orderby);
            // Find returns null when no row has key colNew, so the assignment below then throws
            // NullReferenceException.
            DataRow dr = aDataSet.Tables[orderby].Rows.Find(colNew);
            
            dr[tablename] = tt;
            ds.Update(aDataSet, orderby);
            CloseCnn();
        }

        /// <summary>
        /// Inserts one row: tableSon names the columns and tableFather holds the values at the same
        /// positions. tableFather needs at least as many entries as tableSon, or the loop throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void AddRow(string[] tableSon, string[] tableFather,string tablename,string tablekey)
        {
            string tableFu = "";
            // Each column goes in front of the list built so far and is followed by the decoded
            // separator, so the order is reversed: for {a, b} the list becomes b, separator, a,
            // separator, and tablekey is appended last.
            foreach (string ta in tableSon)
            {
                tableFu = ta + StringDecoder.Decode("-") + tableFu;
            }
            string SQLString = "select "+tableFu + tablekey + StringDecoder.Decode("&ţɶͬѯԡ") + tablename;
            OpenCnn();
            OleDbDataAdapter ds = new OleDbDataAdapter(SQLString, myConnection);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(ds);
            DataSet aDataSet = new DataSet();
            // The fill supplies the table schema, so NewRow gets the right columns; the existing
            // rows are loaded along with it.
            ds.Fill(aDataSet, tablename);
            DataRow dr = aDataSet.Tables[tablename].NewRow();
            for (int i = 0; i < tableSon.Length; i++)
            {
                string j = tableSon[i].ToString();
                dr[j] = tableFather[i].ToString();
            }
            aDataSet.Tables[tablename].Rows.Add(dr);
            // Update sends only the added row, as an INSERT generated by the builder.
            ds.Update(aDataSet, tablename);
            CloseCnn();
        }

        /// <summary>
        /// Uses the same reversed column list as AddRow, but finds the existing row whose primary
        /// key equals keyname and overwrites the listed columns before writing back.
        /// </summary>
        public void updateRow(string[] tableSon, string[] tablefath, string tablename, string tablekey, string keyname)
        {
            string tableFu = "";
            foreach (string ta in tableSon)
            {
                tableFu = ta + StringDecoder.Decode("-") + tableFu;
            }
            string SQLString = "select " + tableFu + tablekey + StringDecoder.Decode("&ţɶͬѯԡ") + tablename;
            OpenCnn();
            OleDbDataAdapter ds = new OleDbDataAdapter(SQLString, myConnection);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(ds);
            DataSet aDataSet = new DataSet();
            ds.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            ds.Fill(aDataSet, tablename);
            // A missing key yields null here, and the loop then throws on the first assignment.
            DataRow dr = aDataSet.Tables[tablename].Rows.Find(keyname);
            for (int i = 0; i < tableSon.Length; i++)
            {
                string j = tableSon[i].ToString();
                dr[j] = tablefath[i].ToString();
            }
            int rn = ds.Update(aDataSet, tablename);
            CloseCnn();
        }

        /// <summary>
        /// Selects only the key column, finds the row whose key equals keyname and deletes it.
        /// </summary>
        public void deleteRow(string tablename, string tablekey, string keyname)
        {
          string SQLString = "select " + tablekey + StringDecoder.Decode("&ţɶͬѯԡ") + tablename;
             
            OpenCnn();
            OleDbDataAdapter ds = new OleDbDataAdapter(SQLString, myConnection);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(ds);
            DataSet aDataSet = new DataSet();
            ds.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            ds.Fill(aDataSet,tablename);
            DataRow dr = aDataSet.Tables[tablename].Rows.Find(keyname);
            // Delete only marks the row; the DELETE statement is issued by the Update call that
            // follows.
            dr.Delete();
            ds.Update(aDataSet, tablename);
            CloseCnn();
        }

        /// <summary>
        /// OleDb binds parameters by position, so ps must follow the order of the placeholders in
        /// sql.
        /// </summary>
        public int ExecuteNonQuery(string sql, params OleDbParameter[] ps)
        {
            OleDbCommand cmp = new OleDbCommand(sql, MyConnection);
            cmp.Parameters.AddRange(ps);
            // The connection must be open before BeginTransaction, and the transaction must be set
            // on the command before it executes.
            OpenCnn();
            cmp.Transaction = cmp.Connection.BeginTransaction();
            try
            {
                int i = cmp.ExecuteNonQuery();
                cmp.Transaction.Commit();
                return i;
            }
            catch (Exception)
            {
                cmp.Transaction.Rollback();
                // After rollback, the original exception is rethrown with its stack trace intact.
                throw;
            }
            finally
            {
                // Closes the connection directly rather than through CloseCnn, on success and
                // failure alike.
                cmp.Connection.Close();
            }
        }

    }
}
