using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

using Npgsql;
using Xunit;

using ZENLEREX.Client.PM;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.Frm;
using ZENLEREX.Win.UserControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENLEREX.Client.Tests
{
    // Each test opens the bill as Program does, on the database zenlerex_test, holding the
    // schemes A01 (2 heading rows, 2 grid rows) and B02 (3 heading rows, 1 grid row).
    public class BillTests : IDisposable
    {
        private PM_ReportSchemeBill Bill;
        private List<string> Messages = new List<string>();
        private DialogResult Answer = DialogResult.OK;
        private Timer AnswerTimer = new Timer();

        public BillTests()
        {
            StaticVariable.ConnectionString = new NpgsqlConnectionStringBuilder(StaticVariable.ConnectionString) { Database = "zenlerex_test" }.ConnectionString;
            Sql("DELETE FROM PM_ReportSchemeDetail; DELETE FROM PM_ReportScheme");
            Sql("INSERT INTO PM_ReportScheme VALUES ($1, '月报', 2), ($2, '年报', 3)", "A01", "B02");
            Sql("INSERT INTO PM_ReportSchemeDetail VALUES ($1, 1, '收入', '本月', NULL), ($1, 2, '支出', '累计', NULL), ($2, 1, '项目', '本年', '合计')", "A01", "B02");
            // Answers each message window as a user would, and keeps its text.
            AnswerTimer.Interval = 50;
            AnswerTimer.Tick += delegate
            {
                foreach (Form _Form in Application.OpenForms)
                    if (_Form.Modal && _Form != Bill)
                    {
                        Messages.Add((string)_Form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_Form));
                        _Form.DialogResult = Answer;
                        return;
                    }
            };
            AnswerTimer.Start();
        }

        public void Dispose()
        {
            AnswerTimer.Dispose();
            if (Bill != null && !Bill.IsDisposed)
                Bill.Dispose();
            StaticVariable.UserCode = "admin";
        }

        private static DataTable Sql(string sql, params object[] values)
        {
            return CommonFunction.Query(sql, values);
        }

        private void Open(params string[] args)
        {
            Bill = Program.CreateBill(args);
            Bill.Show();
            Application.DoEvents();
        }

        private ToolBar ToolBar
        {
            get { return (ToolBar)typeof(FrmBill).GetField("toolBarBase", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Bill); }
        }

        private ToolBarButton[] Buttons()
        {
            ToolBarButton[] _Buttons = new ToolBarButton[ToolBar.Buttons.Count];
            ((System.Collections.ICollection)ToolBar.Buttons).CopyTo(_Buttons, 0);
            return _Buttons;
        }

        private ToolBarButton Button(string tag)
        {
            return Array.Find(Buttons(), _Button => (string)_Button.Tag == tag);
        }

        // A click reaches the form only on an enabled button, as with a mouse.
        private void Click(string tag)
        {
            if (Button(tag).Enabled)
                typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ToolBar, new object[] { new ToolBarButtonClickEventArgs(Button(tag)) });
        }

        private void Key(Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Bill, new object[] { new KeyEventArgs(key) });
        }

        private MyInputText Input(string name)
        {
            return (MyInputText)Bill.FindControl(name);
        }

        private GridInput Grid
        {
            get { return (GridInput)Bill.FindControl(Bill.GridInputName); }
        }

        // Types into an input and leaves it, as a user does.
        private void Type(string name, string text)
        {
            Bill.ActiveControl = Input(name);
            Input(name).Text = text;
            Bill.ActiveControl = Grid;
        }

        private string Saved(string code, string column)
        {
            DataTable _Table = Sql("SELECT " + column + " FROM PM_ReportScheme WHERE ReportSchemeCode = $1", code);
            return _Table.Rows.Count == 0 ? null : _Table.Rows[0][0].ToString();
        }

        private string[] Enabled()
        {
            return Array.ConvertAll(Array.FindAll(Buttons(), _Button => _Button.Tag != null && _Button.Enabled), _Button => (string)_Button.Tag);
        }

        [Fact]
        public void OpenShowsToolbarInputsAndFirstScheme()
        {
            Open();
            Assert.Equal(13, ToolBar.Buttons.Count);
            Assert.Equal(2, Array.FindAll(Buttons(), _Button => _Button.Style == ToolBarButtonStyle.Separator).Length);
            Assert.Equal(new[] { "AddButton", "UpdateButton", "DelButton", "HeadRowButton", "TopRowButton", "DownRowButton", "EndRowButton", "SysHelpButton", "ExitButton" }, Enabled());
            Assert.Equal("方案编码", Input("ReportSchemeCode").Caption);
            Assert.Equal("A01", Input("ReportSchemeCode").Text);
            Assert.Equal("月报", Input("ReportSchemeName").Text);
            Assert.Equal(2, Grid.AvailabilityDataRows);
            Assert.Equal("支出", Grid[2, "HeaderText1"]);
            Assert.Equal("列标题3", Grid.Cols["HeaderText3"].Caption);
            Assert.True(Input("ReportSchemeName").ReadOnly);
        }
    }
}
