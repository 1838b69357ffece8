using System;
using System.Configuration;
using System.Data;
using System.Windows.Forms;

using Npgsql;

namespace ZENLEREX.Win.Common
{
    //消息窗口
    public class MessageWindow
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    //全局变量
    public class StaticVariable
    {
        public static string MessageBoxTitle = "系统提示";
        // No sign-in screen: the current user comes from App.config (a sign-in stand-in).
        public static string UserCode = ConfigurationManager.AppSettings["UserCode"];
        public static string ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
    }

    //公共函数
    public class CommonFunction
    {
        //当前用户是否拥有该权限
        public static bool Security(string operatorCode)
        {
            return Query("SELECT 1 FROM SYS_UserRight WHERE UserCode = $1 AND OperatorCode = $2", StaticVariable.UserCode, operatorCode).Rows.Count > 0;
        }

        //执行查询, values 依次对应 $1, $2 ...
        public static DataTable Query(string sql, params object[] values)
        {
            using (NpgsqlConnection _Connection = new NpgsqlConnection(StaticVariable.ConnectionString))
            {
                NpgsqlCommand _Command = new NpgsqlCommand(sql, _Connection);
                foreach (object value in values)
                    _Command.Parameters.Add(new NpgsqlParameter { Value = value });
                DataTable _Table = new DataTable();
                new NpgsqlDataAdapter(_Command).Fill(_Table);
                return _Table;
            }
        }

        // Runs the SQL steps of a server operation in one transaction. Each step runs once per row
        // of the data table it names, with that row's columns as parameters (@Column); a step with
        // a result table fills that table of theResultDataSet. On failure the transaction is rolled
        // back and theResultDataSet holds table "Exception" with column "Message".
        public static bool ServerOperation(string objectCode, DataSet theDataSet, out DataSet theResultDataSet)
        {
            theResultDataSet = new DataSet();
            using (NpgsqlConnection _Connection = new NpgsqlConnection(StaticVariable.ConnectionString))
            {
                try
                {
                    DataTable _Steps = Query("SELECT ParamTable, ResultTable, SqlText FROM SYS_ServerOperation WHERE ObjectCode = $1 ORDER BY StepNo", objectCode);
                    _Connection.Open();
                    NpgsqlTransaction _Transaction = _Connection.BeginTransaction();
                    foreach (DataRow _Step in _Steps.Rows)
                    {
                        foreach (DataRow _Row in theDataSet.Tables[_Step["ParamTable"].ToString()].Rows)
                        {
                            NpgsqlCommand _Command = new NpgsqlCommand(_Step["SqlText"].ToString(), _Connection, _Transaction);
                            foreach (DataColumn _Column in _Row.Table.Columns)
                                _Command.Parameters.AddWithValue(_Column.ColumnName, _Row[_Column]);
                            if (_Step["ResultTable"] == DBNull.Value)
                                _Command.ExecuteNonQuery();
                            else
                                new NpgsqlDataAdapter(_Command).Fill(theResultDataSet, _Step["ResultTable"].ToString());
                        }
                    }
                    _Transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    theResultDataSet = new DataSet();
                    theResultDataSet.Tables.Add("Exception").Columns.Add("Message");
                    theResultDataSet.Tables["Exception"].Rows.Add(ex.Message);
                    return false;
                }
            }
        }
    }
}
