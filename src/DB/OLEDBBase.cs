/*
 * Wraps one OleDbConnection per instance and runs commands on it. The connection comes either from
 * a named connection string in the application config or from a raw string. Every Execute method
 * builds its command through CreateCommand, which opens the connection when needed. Exceptions
 * become a Log.Write entry and a fallback return value instead of being thrown. SqlParameters
 * builds the parameter arrays those methods take, and the connection stays open across calls until
 * the protected Close runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using QUABETO.ComLib.File;

namespace QUABETO.ComLib.DB
{
    public class OLEDBBase
    {
        private string m_strCnName;
        /// <summary>
        /// Starts as an unopened connection, so the State check in CreateCommand works before any
        /// OpenCN call.
        /// </summary>
        private OleDbConnection m_cn = new OleDbConnection();

        public OLEDBBase()
        {
        }

        public OLEDBBase(string cnName)
        {
            this.m_strCnName = cnName;
        }

        public string CNName
        {
            get
            {
                return this.m_strCnName;
            }
            set
            {
                this.m_strCnName = value;
            }
        }

        public void OpenCN()
        {
            try
            {
                // An already open connection is kept as it is, so a changed CNName has no effect
                // until Close.
                if (this.m_cn != null && this.m_cn.State == ConnectionState.Open)
                    return;
                if (string.IsNullOrEmpty(this.m_strCnName))
                    return;
                // For an unknown name the indexer returns null, so this dereference throws. The
                // failure is only logged, and the connection stays unopened.
                string connectionString = ConfigurationManager.ConnectionStrings[this.m_strCnName].ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                    return;
                this.m_cn = new OleDbConnection(connectionString);
                this.m_cn.Open();
            }
            catch (Exception ex)
            {
                Log.Write("OpenCN", ex.Source, ex.Message, ex.StackTrace);
            }
        }

        public void OpenCN(string strConnectionString)
        {
            try
            {
                if (this.m_cn != null && this.m_cn.State == ConnectionState.Open)
                    return;
                if (string.IsNullOrEmpty(strConnectionString))
                    return;
                this.m_cn = new OleDbConnection(strConnectionString);
                this.m_cn.Open();
            }
            catch (Exception ex)
            {
                Log.Write("OpenCN", ex.Source, ex.Message, ex.StackTrace);
            }
        }

        protected void Close()
        {
            try
            {
                // Only an open connection is closed and disposed, and every exception here is
                // swallowed without logging.
                if (this.m_cn == null || this.m_cn.State != ConnectionState.Open)
                    return;
                this.m_cn.Close();
                this.m_cn.Dispose();
            }
            catch
            {
            }
        }

        private OleDbCommand CreateCommand(string sqlString, CommandType cmdType, OleDbParameter[] parameters)
        {
            // An empty SQL string returns a command with no connection. The caller's execute then
            // throws and ends in its logged fallback value.
            if (string.IsNullOrEmpty(sqlString))
                return new OleDbCommand();
            // Reopening always goes through the configured name. An instance first opened with a
            // raw connection string therefore cannot reopen itself after Close unless CNName is
            // set.
            if (this.m_cn.State != ConnectionState.Open)
                this.OpenCN();
            OleDbCommand oleDbCommand = new OleDbCommand();
            oleDbCommand.CommandType = cmdType;
            if (parameters != null)
                oleDbCommand.Parameters.AddRange(parameters);
            oleDbCommand.Connection = this.m_cn;
            oleDbCommand.CommandText = sqlString;
            return oleDbCommand;
        }

        public int ExecuteNonQuery(string sqlString, CommandType cmdType, OleDbParameter[] parameters)
        {
            try
            {
                return this.CreateCommand(sqlString, cmdType, parameters).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.Write("ExcuteNonQuery", ex.Source, ex.Message, ex.StackTrace);
                return 0;
            }
        }

        public object ExecuteScalar(string sqlString, CommandType cmdType, OleDbParameter[] parameters)
        {
            try
            {
                return this.CreateCommand(sqlString, cmdType, parameters).ExecuteScalar();
            }
            catch (Exception ex)
            {
                Log.Write("ExecuteScalar", ex.Source, ex.Message, ex.StackTrace);
                // A failure returns 0, which cannot be told apart from a query whose result really
                // is 0.
                return 0;
            }
        }

        public OleDbDataReader ExecuteReader(string sqlString, CommandType cmdType, OleDbParameter[] parameters)
        {
            try
            {
                // The reader is returned open on the shared connection, and the caller owns it
                // from here.
                return this.CreateCommand(sqlString, cmdType, parameters).ExecuteReader();
            }
            catch (Exception ex)
            {
                Log.Write("ExecureReader", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        public OleDbDataAdapter ExecuteDataAdapter(string sqlString, CommandType cmdType, OleDbParameter[] parameters)
        {
            try
            {
                OleDbCommand oleDbCommand = this.CreateCommand(sqlString, cmdType, parameters);
                OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(oleDbCommand);
                // The builder is not stored, but it attaches to the adapter so that the adapter's
                // Update can generate insert, update and delete commands from the select.
                new OleDbCommandBuilder(oleDbDataAdapter);
                return oleDbDataAdapter;
            }
            catch (Exception ex)
            {
                Log.Write("ExecuteDataAdapter", ex.Source, ex.Message, ex.StackTrace);
                return null;
            }
        }

        public OleDbParameter[] SqlParameters(string[] sqlParams, OleDbType[] dbTypes, object[] vals)
        {
            if (sqlParams == null || dbTypes == null)
                return null;
            // The count is the shorter of names and types, so 3 names with 2 types give 2
            // parameters.
            int num = sqlParams.Length <= dbTypes.Length ? sqlParams.Length : dbTypes.Length;
            OleDbParameter[] oleDbParameterArray = new OleDbParameter[num];
            for (int index = 0; index < num; ++index)
            {
                oleDbParameterArray[index] = new OleDbParameter(sqlParams[index], dbTypes[index]);
                // vals is read by the same index, so a null or shorter vals array throws here,
                // outside any catch.
                oleDbParameterArray[index].Value = vals[index];
            }
            return oleDbParameterArray;
        }
    }
}
