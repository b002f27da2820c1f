/*
 * Wraps one SqlConnection and runs SQL text, parameterized statements, transactions, DataTable
 * reads and batch writes, and sequence stored procedures against it. Every command is built on the
 * shared m_Conn, so the connection's state governs each call. The constructor may open it,
 * OpenConn reopens it only from Closed or Broken, and only the autoConnect, transaction and
 * GetNextId paths call OpenConn themselves. Parameter dictionaries pass through CreateCommand,
 * which maps keys to "@"-prefixed names and values through ConvertParameter. Adapter-based methods
 * read the schema with a SELECT and let SqlCommandBuilder derive the write commands, and Dispose
 * closes and releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace Hex.Common
{
    public class SqlDataAccess : IDisposable
    {
        #region 成员
        /// <summary>
        /// The single connection that every command from this instance uses; derived classes reach
        /// it directly.
        /// </summary>
        protected SqlConnection m_Conn;
        public SqlDataAccess(string connectString)
            : this(connectString, true)
        {
        }
        #region 连接相关
        /// <summary>
        /// Applied on the reader, adapter, parameterized and plain ExecSql paths; the transaction
        /// overloads and GetNextId leave each command at its own default.
        /// </summary>
        private int m_DefaultCommandTimeout = 30;
        /// <summary>
        /// With openConnect false, the caller must get the connection open before ExecReader or the
        /// timeout-only ExecSql overloads, since ExecuteReader and ExecuteNonQuery require an open
        /// connection.
        /// </summary>
        public SqlDataAccess(string connString, bool openConnect)
        {
            m_Conn = new SqlConnection(connString);
            if (openConnect)
            {
                m_Conn.Open();
            }
        }
        protected void OpenConn()
        {
            // Only the Closed and Broken states trigger Open, so a connection that is already open
            // is not reopened by repeat calls.
            if(m_Conn.State==ConnectionState.Broken||m_Conn.State==ConnectionState.Closed)
            {
                m_Conn.Open();
            }
        }
        protected void CloseConn()
        {
            // Close runs only when the connection is in some state other than Closed or Broken.
            if (m_Conn.State != ConnectionState.Broken && m_Conn.State!=ConnectionState.Closed)
            {
                m_Conn.Close();
            }
        }
        public int DefaultCommandTimeout
        {
            get
            {
                return m_DefaultCommandTimeout;
            }
            set
            {
                m_DefaultCommandTimeout = value;
            }
        }
        #endregion
        public SqlCommand CreateCommand(string strSql)
        {
            return new SqlCommand(strSql, m_Conn);
        }

        /// <summary>
        /// A null value becomes DBNull.Value, so the parameter sends SQL NULL. An enum is sent as
        /// its underlying integral value: a member with value 2 and an int underlying type goes as
        /// int 2. All other values pass unchanged.
        /// </summary>
        protected static object ConvertParameter(object value)
        {
            if (value == null)
                return DBNull.Value;
            else if (value is Enum)
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            else
                return value;
        }

        public SqlCommand CreateCommand(string strSql, IDictionary paramList)
        {
            SqlCommand comm = new SqlCommand(strSql, m_Conn);
            if (paramList == null || paramList.Count == 0)
            {
                return comm;
            }
            foreach (String key in paramList.Keys)
            {
                SqlParameter param = new SqlParameter("@" + key, ConvertParameter(paramList[key]));
                param.Direction = ParameterDirection.Input;
                comm.Parameters.Add(param);
            }
            
            return comm;
        }
        /// <summary>
        /// 执行语句，返回DataReader
        /// 用完前不能Dispose
        /// </summary>
        public SqlDataReader ExecReader(string strSql)
        {
            // The using disposes only the command; the returned reader still reads through m_Conn.
            using(SqlCommand com=new SqlCommand(strSql,m_Conn))
            {
                com.CommandTimeout = DefaultCommandTimeout;
                return com.ExecuteReader();
            }
        }
        /// <summary>
        /// 执行语句，返回DataReader
        /// 用完前不能Dispose
        /// </summary>
        public SqlDataReader ExecReader(string strSql, int timeout)
        {
            using (SqlCommand com = new SqlCommand(strSql, m_Conn))
            {
                com.CommandTimeout = timeout;
                return com.ExecuteReader();
            }
        }
        /// <summary>
        /// 执行带有参数的SQL查询语句
        /// </summary>
        public SqlDataReader ExecReader(string strSql,IDictionary paramList)
        {
            using (SqlCommand comm = CreateCommand(strSql, paramList))
            {
                comm.CommandTimeout = DefaultCommandTimeout;
                return comm.ExecuteReader();
            }
        }
        /// <summary>
        /// 执行带有参数的SQL语句
        /// </summary>
        public int ExecSql(string strSql, IDictionary paramList)
        {
            using (SqlCommand comm = CreateCommand(strSql, paramList))
            {
                comm.CommandTimeout = DefaultCommandTimeout;
                return comm.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 执行语句，返回影响的记录数
        /// </summary>
        public int ExecSql(string strSql)
        {
            // Delegates with DefaultCommandTimeout.
            return ExecSql(strSql, DefaultCommandTimeout);
        }
        public int ExecSql(string strSql,int commandTimeout)
        {
            using(SqlCommand cmd=new SqlCommand(strSql,m_Conn))
            {
                cmd.CommandTimeout = commandTimeout;
                return cmd.ExecuteNonQuery();
            }
        }
        public int ExecSql(string strSql, bool autoConnect,int commandTimeout)
        {
            // This is the one ExecSql overload that opens the connection itself, and only when the
            // caller asks.
            if (autoConnect)
            {
                OpenConn();
            }
            return ExecSql(strSql, commandTimeout);
        }
        /// <summary>
        /// 开始一个事务，并返回
        /// </summary>
        public SqlTransaction BeginTransaction()
        {
            OpenConn();
            return m_Conn.BeginTransaction();
        }
        /// <summary>
        /// The returned transaction is still open, and the caller must commit or roll it back.
        /// rowsAffected receives the ExecuteNonQuery result.
        /// </summary>
        public SqlTransaction ExecSqlRetTransaction(string strSql, out int rowsAffected)
        {
            OpenConn();
             // The transaction is begun on the shared connection, so the command below must be
             // enlisted in it.
             SqlTransaction trans = m_Conn.BeginTransaction();
            using (SqlCommand cmd = new SqlCommand(strSql, m_Conn, trans))
            {
                try
                {
                    rowsAffected = cmd.ExecuteNonQuery();
                }
                catch
                {
                    // On failure the transaction is rolled back before the exception is rethrown,
                    // so the caller gets either an open transaction holding the completed
                    // statement or the original exception.
                    trans.Rollback();
                    throw;
                }
            }
            return trans;
        }
        /// <summary>
        /// 在事务中执行语句，返回影响的记录数
        /// </summary>
        public int ExecSql(string strSql, SqlTransaction trans)
        {
            // trans must belong to m_Conn, such as one returned by BeginTransaction; the statement
            // then commits or rolls back with it.
            using(SqlCommand cmd=new SqlCommand(strSql,m_Conn,trans))
            {
                return cmd.ExecuteNonQuery();
            }
        }
        public DataTable GetDataTable(string strSql)
        {
            DataTable table = new DataTable();
            // Fill opens the connection itself when it is closed and restores that state
            // afterwards, so this works without OpenConn.
            using (SqlDataAdapter Adapter = new SqlDataAdapter(strSql, m_Conn))
            {
                Adapter.SelectCommand.CommandTimeout = DefaultCommandTimeout;
                Adapter.Fill(table);
            }
            return table;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="selectSqlTop0">传进来的SQL语句一定注意：加入TOP0作为语句条件</param>
        /// <returns></returns>
        public int InsertDataTable(DataTable dt,string selectSqlTop0)
        {
            using(SqlDataAdapter adapter=new SqlDataAdapter(selectSqlTop0,m_Conn))
            {
                using (SqlCommandBuilder builder = new SqlCommandBuilder(adapter))
                {
                    DataTable tblMain = new DataTable();
                    //填充表结构到tblMain
                    tblMain = adapter.FillSchema(tblMain, SchemaType.Mapped);
                    // With a TOP 0 select this Fill loads no rows, so tblMain holds only the
                    // schema and every row added below is new.
                    adapter.Fill(tblMain);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Values are copied by position, so dt's columns must follow the select's
                        // column order. Rows added this way are in the Added state, which Update
                        // turns into INSERTs built by SqlCommandBuilder.
                        tblMain.Rows.Add(dr.ItemArray);
                    }
                    // Returns the number of rows that Update wrote.
                    return adapter.Update(tblMain);
                }
            }
        }
        /// <summary>
        /// Loads every row selectSql returns, overwrites the rows that FindRow matches, appends the
        /// rest, then Update sends UPDATEs for changed rows and INSERTs for new ones.
        /// </summary>
        public int UpdateDataTable(DataTable dt, string selectSql)
        {
            using (SqlDataAdapter adapter = new SqlDataAdapter(selectSql, m_Conn))
            {
                using (SqlCommandBuilder builder = new SqlCommandBuilder(adapter))
                {
                    DataTable tblMain = new DataTable();
                    //填充表结构到tblMain
                    tblMain = adapter.FillSchema(tblMain, SchemaType.Mapped);
                    adapter.Fill(tblMain);
                    foreach (DataRow dr in dt.Rows)
                    {
                        DataRow drUpdate = FindRow(tblMain, dr);
                        if (null != drUpdate)
                        {
                            // Assigning ItemArray marks the existing row Modified, which is what
                            // makes Update emit an UPDATE for it.
                            drUpdate.ItemArray = dr.ItemArray;
                        }
                        else
                        {
                            tblMain.Rows.Add(dr.ItemArray);
                        }
                    }
                    return adapter.Update(tblMain);
                }
            }
        }
        /// <summary>
        /// When FillSchema supplied a primary key, the key values are read from findData by column
        /// name and passed to Rows.Find; with key OrderId and findData OrderId 7 this calls Find on
        /// an array holding 7. Without a key it scans every row, comparing all columns by position
        /// with Equals, and returns the first full match or null.
        /// </summary>
        private DataRow FindRow(DataTable dt, DataRow findData)
        {
            DataColumn[] keys = dt.PrimaryKey;
            if (keys != null && keys.Length > 0)
            {
                List<object> lsPKeyValues = new List<object>();
                foreach (DataColumn key in keys)
                {
                    lsPKeyValues.Add(findData[key.ColumnName]);
                }
                return dt.Rows.Find(lsPKeyValues.ToArray());
            }
            else
            {
                foreach (DataRow dr in dt.Rows)
                {
                    bool bFind = true;
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        if (!dr[i].Equals(findData[i]))
                        {
                            bFind = false;
                            break;
                        }
                    }
                    if (bFind)
                    {
                        return dr;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Fills the caller's table instead of a new one, so rows already in dt are kept.
        /// </summary>
        public void FillDataTable(string strSql, DataTable dt)
        {
            using (SqlDataAdapter Adapter = new SqlDataAdapter(strSql, m_Conn))
            {
                Adapter.SelectCommand.CommandTimeout = DefaultCommandTimeout;
                Adapter.Fill(dt);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="SeqType"></param>
        /// <param name="assignCount">必须大于0</param>
        /// <returns></returns>
        public int GetNextId(string SeqType, int assignCount)
        {
            // Debug.Assert checks only in debug builds; release builds pass a non-positive count
            // straight to the procedure.
            System.Diagnostics.Debug.Assert(assignCount > 0, "AssignCount must be >0");
            OpenConn();
            using (SqlCommand comm = m_Conn.CreateCommand())
            {
                // Calls the stored procedure GetNextId with @SeqType and @AssignCount and reads
                // the id from its int output parameter @NextId.
                comm.CommandText = "GetNextId";
                comm.CommandType = CommandType.StoredProcedure;
              SqlParameter p1 = new SqlParameter("@SeqType", SeqType);
                SqlParameter p2 = new SqlParameter("@AssignCount", assignCount);
                SqlParameter p3 = new SqlParameter("@NextId", SqlDbType.Int);
                p3.Direction = ParameterDirection.Output;
                comm.Parameters.AddRange(new SqlParameter[] { p1, p2, p3 });

                comm.ExecuteNonQuery();

                // The output value is available only after ExecuteNonQuery has run.
                return Convert.ToInt32(p3.Value);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="SeqType"></param>
        /// <param name="assignCount">必须大于0</param>
        /// <returns></returns>
        public object GetNextId(string procName,string SeqType, int assignCount)
        {
            System.Diagnostics.Debug.Assert(assignCount > 0, "AssignCount must be >0");
            OpenConn();
            using (SqlCommand comm = m_Conn.CreateCommand())
            {
                comm.CommandText = procName;
                comm.CommandType = CommandType.StoredProcedure;
                SqlParameter p1 = new SqlParameter("@SeqType", SeqType);
                SqlParameter p2 = new SqlParameter("@AssignCount", assignCount);
                // A Variant output lets procName return any SQL type. The raw value is returned
                // without conversion, so the caller must cast it.
                SqlParameter p3 = new SqlParameter("@NextId", SqlDbType.Variant);
                p3.Direction = ParameterDirection.Output;
                comm.Parameters.AddRange(new SqlParameter[] { p1, p2, p3 });

                comm.ExecuteNonQuery();

                return p3.Value;
            }
        }
        #endregion

        #region IDisposable 成员
        public virtual void Dispose()
        {
            // Closes the connection before disposing it; the method is virtual so derived classes
            // can extend cleanup.
            CloseConn();
            m_Conn.Dispose();
        }
        #endregion
    }
}
