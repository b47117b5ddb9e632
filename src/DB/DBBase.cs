/*
 * Holds one SqlConnection per instance and opens it lazily. Each execute method checks the
 * connection state and calls the private OpenCN, which looks up the connection string in the
 * application configuration under the name given to the constructor. Commands are created per
 * call, bound to that connection and to an optional transaction, and return a DataSet, a reader, a
 * scalar or an affected-row count. Every method logs through Log.Write and rethrows with throw, so
 * callers see the original exception. The public OpenCN overloads let a caller open with an
 * explicit string or with credentials before any command runs; later calls reuse an open
 * connection.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

using QUABETO.ComLib.File;

namespace QUABETO.ComLib.DB
{
	/// <summary>
	/// Summary description for DBBase.
	/// </summary>
	public class DBBase
	{
        #region Declare
        /// <summary>
        /// One connection shared by every command of this instance. It is replaced only when it is
        /// null or not Open.
        /// </summary>
        private SqlConnection m_cn;

        /// <summary>
        /// Key into ConfigurationManager.ConnectionStrings. It is null after the parameterless
        /// constructor, and then the private OpenCN does nothing, so a public OpenCN overload has
        /// to be called first.
        /// </summary>
        private string m_strCnName;
        /// <summary>
        /// Cached string used by CurrentDatabaseName and CurrentServerName. OpenCN() and
        /// OpenCN(string) set it; the credentials overload does not.
        /// </summary>
        private string m_strConnectionString;

        #endregion

        public bool IsOpen()
        {
            if (m_cn != null && m_cn.State == ConnectionState.Open)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Leaves the name unset, so a public OpenCN overload is the only way this instance gets a
        /// connection.
        /// </summary>
        public DBBase()
        {
        }
        #region CN
        /// <summary>
        /// Only stores the name; neither the configuration nor the database is touched until first
        /// use.
        /// </summary>
        public DBBase(string cnName)
        {
            m_strCnName = cnName;
        }

        /// <summary>
        /// Parses the string without connecting, so "Data Source=srv;Initial Catalog=Shop" gives
        /// "Shop". A name missing from the configuration makes the indexer return null, and reading
        /// ConnectionString on it throws; that exception is logged and rethrown.
        /// </summary>
        public string CurrentDatabaseName()
        {
            try
            {
                if (string.IsNullOrEmpty(m_strConnectionString))
                {
                    m_strConnectionString = ConfigurationManager.ConnectionStrings[m_strCnName].ConnectionString;

                    if (string.IsNullOrEmpty(m_strConnectionString))
                        return "";
                }

                SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                stringBuilder.ConnectionString = m_strConnectionString;
                return stringBuilder.InitialCatalog;
            }
            catch (Exception ex)
            {                
                Log.Write("CurrentDatabaseName", ex.Source, ex.Message, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Same lookup as CurrentDatabaseName; for "Data Source=srv;Initial Catalog=Shop" it
        /// returns "srv".
        /// </summary>
        public string CurrentServerName()
        {
            try
            {
                if (string.IsNullOrEmpty(m_strConnectionString))
                {
                    m_strConnectionString = ConfigurationManager.ConnectionStrings[m_strCnName].ConnectionString;
                    
                    if (string.IsNullOrEmpty(m_strConnectionString))
                        return "";
                }

                SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                stringBuilder.ConnectionString = m_strConnectionString;
                return stringBuilder.DataSource;
            }
            catch (Exception ex)
            {
                Log.Write("CurrentServerName", ex.Source, ex.Message, ex.StackTrace);
                throw;
            }
        }

		/// <summary>
		/// init connection
		/// </summary>		
		private void OpenCN()
		{
			try
			{
                // An open connection is kept as it is. A closed or broken one is replaced below
                // with a new SqlConnection rather than reopened.
                if (m_cn != null && m_cn.State == ConnectionState.Open)
                    return;

                if(string.IsNullOrEmpty(m_strCnName))
                    return;

				// Throws when the name is missing from the configuration, because the indexer
				// returns null.
				string strConn = ConfigurationManager.ConnectionStrings[m_strCnName].ConnectionString;

                if (string.IsNullOrEmpty(strConn))
                    return;

                // The string is cached before Open, so the name-reading methods work even if Open
                // fails.
                m_strConnectionString = strConn;
                m_cn = new SqlConnection(strConn);
                m_cn.Open();				
			}
			catch (System.Exception ex)
			{
                Log.Write("OpenCN", ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}
        /// <summary>
        /// OpenCN với connection string
        /// </summary>
        /// <param name="strConnectionString"></param>
        public void OpenCN(string strConnectionString)
        {
            try
            {
                if (m_cn != null && m_cn.State == ConnectionState.Open)
                    return;

                if (string.IsNullOrEmpty(strConnectionString))
                    return;

                // Does nothing while a connection is already open, so a new string only takes
                // effect after Close.
                m_strConnectionString = strConnectionString;
                m_cn = new SqlConnection(strConnectionString);
                m_cn.Open();
            }
            catch (Exception ex)
            {
                Log.Write("OpenCN", ex.Source, ex.Message, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// OpenCN with dataSrc, dbName, userName, password
        /// </summary>
        /// <param name="dataSrc"></param>
        /// <param name="dbName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public void OpenCN(string dataSrc, string dbName, string userName, string password)
        {
            try
            {
                if (m_cn != null && m_cn.State == ConnectionState.Open)
                    return;

                m_cn = new SqlConnection();

                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                // Null arguments become "" because SqlConnectionStringBuilder setters reject null.
                // IntegratedSecurity keeps its default of false, so the user ID and password are
                // used.
                builder.DataSource = dataSrc ?? "";
                builder.UserID = userName ?? "";
                builder.Password = password ?? "";
                builder.InitialCatalog = dbName ?? "";
                m_cn = new SqlConnection(builder.ConnectionString);
                m_cn.Open();
            }
            catch (System.Exception ex)
            {
                Log.Write("OpenCN", ex.Source, ex.Message, ex.StackTrace);
                throw;
            }
        }

		/// <summary>
		/// close connection
		/// </summary>		
		public void Close()
		{
			try
			{
				// Only an open connection is closed and disposed. m_cn keeps the disposed object,
				// whose state is Closed, so the next command makes OpenCN create a fresh
				// connection.
				if (m_cn != null && m_cn.State == ConnectionState.Open)
				{					
					m_cn.Close();
                    m_cn.Dispose();
				}
			}
			catch (System.Exception ex)
			{
				Log.Write("CloseConnection", ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}

        #endregion

		#region Executions
		/// <summary>
		/// Shared by ExecuteNonQuery, ExecuteScalar and both non-transaction ExecuteReader
		/// overloads.
		/// </summary>
		private SqlCommand CreateCommand(string sqlString, CommandType cmdType, SqlParameter[] parameters)
		{
			try
			{
				// Empty text returns a command with no connection, and executing that command
				// makes SqlClient throw InvalidOperationException.
				if (string.IsNullOrEmpty(sqlString))
                    return new SqlCommand();

				if (m_cn == null || m_cn.State != ConnectionState.Open) 
				{
					OpenCN();
				}

				SqlCommand cmd = new SqlCommand();
                
				cmd.CommandType = cmdType;
				// The 180-second timeout applies only to commands built here. ExecuteQuery and the
				// transaction overloads build their own commands, which keep SqlCommand's
				// 30-second default.
				cmd.CommandTimeout = 180;

				if (parameters != null)
				{
					// A SqlParameter can sit in only one command's collection at a time, so
					// AddRange throws if the same objects are still held by another command.
					cmd.Parameters.AddRange(parameters);
				}

				cmd.Connection = m_cn;
				cmd.CommandText = sqlString;

				return cmd;
			}
			catch (System.Exception ex)
			{
				Log.Write("CreateCommand", ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// How to use it: update insert delete
		/// </summary>
		/// <param name="sqlString"></param>
		/// <param name="cmdType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public int ExecuteNonQuery(string sqlString, CommandType cmdType, SqlParameter[] parameters = null)
		{
			try
			{
				// The command is bound to m_cn, and the count SqlClient reports is returned
				// unchanged.
				return CreateCommand(sqlString, cmdType, parameters).ExecuteNonQuery();
			}
			catch (System.Exception ex)
			{
                Log.Write("ExecuteNonQuery", "SQL String: " + sqlString + " " + ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}		
		
		/// <summary>
		/// Returns the first column of the first row, or null when there are no rows.
		/// </summary>
		public object ExecuteScalar(string sqlString, CommandType cmdType, SqlParameter[] parameters = null)
		{
			try
			{
				return CreateCommand(sqlString, cmdType, parameters).ExecuteScalar();
			}
			catch (System.Exception ex)
			{
                Log.Write("ExucuteScalar", "SQL String: " + sqlString + " " + ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}		

		/// <summary>
		/// How to use it: select
		/// </summary>
		/// <param name="sqlString"></param>
		/// <param name="cmdType"></param>
		/// <returns></returns>
		public SqlDataReader ExecuteReader(string sqlString, CommandType cmdType)
		{
			try
			{
				// Until the reader is closed, it keeps the shared connection busy; without MARS in
				// the connection string, other commands on this instance fail until then.
				return CreateCommand(sqlString, cmdType, null).ExecuteReader();				
			}
			catch (System.Exception ex)
			{
                // ToString gives the type name, since DBBase does not override it.
                Log.Write("ExecuteReader", ToString().ToUpper() + " " + sqlString.ToUpper());
                Log.Write("ExecuteReader", ex.Source, ex.Message, ex.StackTrace);                
				throw;
			}
		}

		/// <summary>
		/// How to use it: select
		/// </summary>
		/// <param name="sqlString"></param>
		/// <param name="cmdType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public SqlDataReader ExecuteReader(string sqlString, CommandType cmdType, SqlParameter[] parameters)
		{
			try
			{				
				return CreateCommand(sqlString, cmdType, parameters).ExecuteReader();
			}
			catch (System.Exception ex)
			{
                Log.Write("ExecuteReader", "SQL String: " + sqlString + " " + ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}

        /// <summary>
        /// Pairs names and types index by index up to the shorter array, so 3 names and 2 types
        /// give 2 parameters. vals must be non-null and at least that long, or the indexing throws;
        /// that exception is logged and rethrown.
        /// </summary>
        public SqlParameter[] BSSqlParameter(string[] sqlParams, SqlDbType[] dbTypes, object[] vals)
        {
            try
            {
                if (sqlParams == null || dbTypes == null)
                    return null;

                int nLength = sqlParams.Length > dbTypes.Length ? dbTypes.Length : sqlParams.Length;
                SqlParameter[] parameters = new SqlParameter[nLength];

                for (int i = 0; i < nLength; i++)
                {
                    parameters[i] = new SqlParameter(sqlParams[i], dbTypes[i]);
                    parameters[i].Value = vals[i];
                }

                return parameters;
            }
            catch (Exception ex)
            {
                Log.Write("BSSqlParameter", ex.Source, ex.Message, ex.StackTrace);
                throw;
            }
        }

		/// <summary>
		/// How to use it: select
		/// </summary>
		/// <param name="sqlString"></param>
		/// <param name="cmdType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public SqlDataReader ExecuteReader(string sqlString, CommandType cmdType, SqlParameter[] parameters, SqlTransaction trans)
		{
			try
			{
				// Builds its own command here, without the 180-second timeout.
				if (string.IsNullOrEmpty(sqlString))
					return null;

				if (m_cn == null || m_cn.State != ConnectionState.Open) 
				{
					OpenCN();
				}

				SqlCommand cmd = new SqlCommand();
				cmd.CommandType = cmdType;

				if (parameters != null)
				{
					cmd.Parameters.AddRange(parameters);
				}

				cmd.Connection = m_cn;
				cmd.CommandText = sqlString;
                
				// The transaction must belong to m_cn. SqlClient also rejects a command on a
				// connection with a pending transaction unless the command carries that
				// transaction.
				if (trans != null)
				{
					cmd.Transaction = trans;
				}

				return cmd.ExecuteReader();
			}
			catch (System.Exception ex)
			{
                Log.Write("ExecuteReader", "SQL String: " + sqlString + " " + ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// How to use it: filltable
		/// </summary>
		/// <param name="sqlString"></param>
		/// <param name="cmdType"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public DataSet ExecuteQuery(string sqlString, CommandType cmdType, SqlParameter[] parameters = null)
		{
			try
			{
				// Null is returned for empty text, instead of an empty DataSet.
				if (string.IsNullOrEmpty(sqlString))
					return null;

				if (m_cn == null || m_cn.State != ConnectionState.Open) 
				{
					OpenCN();
				}

				SqlCommand cmd = new SqlCommand();
				// No CommandTimeout is set here, so a long procedure hits the 30-second default.
				cmd.CommandType = cmdType;

                if (parameters != null)
				{
					cmd.Parameters.AddRange(parameters);
				}

				cmd.Connection = m_cn;
				cmd.CommandText = sqlString;

				DataSet result = new DataSet();

				// Disposing the command and adapter leaves m_cn open. Fill opens and closes the
				// connection only when it starts closed, and here it is already open.
				using (cmd)
				using (SqlDataAdapter adt = new SqlDataAdapter(cmd))
				{
					// Fill adds one table per result set, so a procedure with two SELECTs fills
					// Tables[0] and Tables[1].
					adt.Fill(result);
				}

				return result;
			}
			catch (System.Exception ex)
			{
                Log.Write("ExecuteQuery DataSet", "SQL String: " + sqlString + " " + ex.Source, ex.Message, ex.StackTrace);
				throw;
			}			
		}		

		/// <summary>
		/// transaction
		/// </summary>
		public SqlTransaction BeginTransaction()
		{
			try
			{
				if (m_cn == null || m_cn.State != ConnectionState.Open) 
				{
					OpenCN();
				}

				// Commands meant to run inside this transaction must receive it through the trans
				// overloads; the ones without a trans parameter fail on this connection until it
				// is committed or rolled back.
				return m_cn.BeginTransaction();
			}
			catch (System.Exception ex)
			{
				Log.Write("BeginTransaction", ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}

		public void CommitTransaction(SqlTransaction trans)
		{
			try
			{
				// Passing null is a no-op, so callers can commit unconditionally.
				if (trans == null)
					return;

				trans.Commit();
			}
			catch (System.Exception ex)
			{
				Log.Write("CommitTransaction", ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}
		
		public void RollbackTransaction(SqlTransaction trans)
		{
			try
			{
				// Passing null is a no-op here as well.
				if (trans == null)
					return;

				trans.Rollback();
			}
			catch (System.Exception ex)
			{
				Log.Write("RollbackTransaction", ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// Same as the plain ExecuteNonQuery, but it attaches the transaction and uses the default
		/// timeout; empty text returns 0 without opening a connection.
		/// </summary>
		public int ExecuteNonQuery(string sqlString, CommandType cmdType, SqlParameter[] parameters, SqlTransaction trans)
		{
			try
			{
				if (string.IsNullOrEmpty(sqlString))
					return 0;

				if (m_cn == null || m_cn.State != ConnectionState.Open) 
				{
					OpenCN();
				}

				SqlCommand cmd = new SqlCommand();

				cmd.CommandType = cmdType;
				if (parameters != null)
				{
					cmd.Parameters.AddRange(parameters);
				}
				cmd.Connection = m_cn;
				cmd.CommandText = sqlString;
				
				if (trans != null)
				{
					cmd.Transaction = trans;
				}
				
				return cmd.ExecuteNonQuery();
			}
			catch (System.Exception ex)
			{
                Log.Write("ExecuteNonQuery", "SQL String: " + sqlString + " " + ex.Source, ex.Message, ex.StackTrace);
				throw;
			}
		}
		#endregion
	}
}
