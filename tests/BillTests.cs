/*
 * Holds xUnit tests that drive the bill through its toolbar buttons, keys and inputs against a
 * real PostgreSQL database, then check both the screen and the saved rows. The constructor points
 * the connection at zenlerex_test, reseeds the schemes and starts a timer that answers each modal
 * message box. Dispose stops that timer, disposes the bill and restores UserCode. Protected
 * members are reached by reflection, and tests run one at a time because they share the database
 * and StaticVariable.
 */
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
        /// <summary>
        /// Texts of the answered message boxes, in the order they appeared.
        /// </summary>
        private List<string> Messages = new List<string>();
        /// <summary>
        /// Result given to every message box; tests set Yes or No before the click that asks.
        /// </summary>
        private DialogResult Answer = DialogResult.OK;
        /// <summary>
        /// A Windows Forms timer ticks through the message loop, so it still runs while a modal
        /// MessageBox.Show pumps messages inside a click; this is how a blocking call returns
        /// during a test.
        /// </summary>
        private Timer AnswerTimer = new Timer();

        public BillTests()
        {
            // Rebuilds the configured connection string with only the database changed.
            StaticVariable.ConnectionString = new NpgsqlConnectionStringBuilder(StaticVariable.ConnectionString) { Database = "zenlerex_test" }.ConnectionString;
            Sql("DELETE FROM PM_ReportSchemeDetail; DELETE FROM PM_ReportScheme");
            Sql("INSERT INTO PM_ReportScheme VALUES ($1, '月报', 2), ($2, '年报', 3)", "A01", "B02");
            Sql("INSERT INTO PM_ReportSchemeDetail VALUES ($1, 1, '收入', '本月', NULL), ($1, 2, '支出', '累计', NULL), ($2, 1, '项目', '本年', '合计')", "A01", "B02");
            // Answers each message window as a user would, and keeps its text.
            AnswerTimer.Interval = 50;
            AnswerTimer.Tick += delegate
            {
                // Skips the bill, which Show opened non-modally, and answers at most one modal
                // form per tick.
                foreach (Form _Form in Application.OpenForms)
                    if (_Form.Modal && _Form != Bill)
                    {
                        // The text comes from the private field msgbox_text; a modal form without
                        // that field makes GetField return null and the tick throw
                        // NullReferenceException.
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
            // Restored because EditNeedsTheRight switches to "guest" and the other tests need the
            // rights of "admin".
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
            // Lets queued messages run so the first scheme is on screen before the assertions.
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
            // Returns null for an unknown tag, and Click then throws on .Enabled.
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
            // Invoked by reflection but still dispatched virtually, so FrmBill's override and
            // those of derived forms handle the key.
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
            // Setting ActiveControl fires OnEnter, which records the text; moving focus to the
            // grid fires OnLeave, which raises TextChangedLeave when the text differs.
            Bill.ActiveControl = Input(name);
            Input(name).Text = text;
            Bill.ActiveControl = Grid;
        }

        private string Saved(string code, string column)
        {
            // The column name is concatenated because an identifier cannot be a $ parameter; only
            // names written in these tests are passed.
            DataTable _Table = Sql("SELECT " + column + " FROM PM_ReportScheme WHERE ReportSchemeCode = $1", code);
            // Null means no such scheme, while a NULL value reads as "".
            return _Table.Rows.Count == 0 ? null : _Table.Rows[0][0].ToString();
        }

        private string[] Enabled()
        {
            // Buttons without a Tag are left out of the list.
            return Array.ConvertAll(Array.FindAll(Buttons(), _Button => _Button.Tag != null && _Button.Enabled), _Button => (string)_Button.Tag);
        }

        [Fact]
        public void OpenShowsToolbarInputsAndFirstScheme()
        {
            Open();
            // Two of the 13 are separators; of the other eleven only the nine listed are enabled
            // while browsing, and SaveButton and QuitButton are not.
            Assert.Equal(13, ToolBar.Buttons.Count);
            Assert.Equal(2, Array.FindAll(Buttons(), _Button => _Button.Style == ToolBarButtonStyle.Separator).Length);
            Assert.Equal(new[] { "AddButton", "UpdateButton", "DelButton", "HeadRowButton", "TopRowButton", "DownRowButton", "EndRowButton", "SysHelpButton", "ExitButton" }, Enabled());
            Assert.Equal("方案编码", Input("ReportSchemeCode").Caption);
            Assert.Equal("A01", Input("ReportSchemeCode").Text);
            Assert.Equal("月报", Input("ReportSchemeName").Text);
            Assert.Equal(2, Grid.AvailabilityDataRows);
            // Grid row 2 is the second detail row, because row 0 is the fixed header.
            Assert.Equal("支出", Grid[2, "HeaderText1"]);
            Assert.Equal("列标题3", Grid.Cols["HeaderText3"].Caption);
            Assert.True(Input("ReportSchemeName").ReadOnly);
        }
        [Fact]
        public void BrowseMovesAndStaysOnTheEnds()
        {
            Open();
            Click("DownRowButton");
            Assert.Equal("B02", Input("ReportSchemeCode").Text);
            // B02's only detail row carries "合计" in HeaderText3 from the seed data.
            Assert.Equal("合计", Grid[1, "HeaderText3"]);
            Assert.Equal(1, Grid.AvailabilityDataRows);
            Click("DownRowButton");
            Assert.Equal("B02", Input("ReportSchemeCode").Text);
            Click("TopRowButton");
            Assert.Equal("A01", Input("ReportSchemeCode").Text);
            Click("TopRowButton");
            Assert.Equal("A01", Input("ReportSchemeCode").Text);
            Click("EndRowButton");
            Assert.Equal("B02", Input("ReportSchemeCode").Text);
            Click("HeadRowButton");
            Assert.Equal("A01", Input("ReportSchemeCode").Text);
        }

        [Fact]
        public void AddClearsToDefaultsAndSavesNewScheme()
        {
            Open();
            Key(Keys.F5);
            Assert.Equal(CO_OPERATIONSTATE.ADDNEW, Bill.OperationState);
            Assert.Equal(new[] { "SaveButton", "QuitButton", "SysHelpButton", "ExitButton" }, Enabled());
            Assert.Equal("", Input("ReportSchemeCode").Text);
            // "1" is FixRows' default from its input style.
            Assert.Equal("1", Input("FixRows").Text);
            Assert.Equal(0, Grid.AvailabilityDataRows);
            Assert.False(Input("ReportSchemeCode").ReadOnly);
            // Set without leaving the input, so no TextChangedLeave is raised.
            Input("ReportSchemeCode").Text = "C03";
            Grid[1, "HeaderText1"] = "金额";
            Key(Keys.F6);
            Assert.Equal(CO_OPERATIONSTATE.BROWSE, Bill.OperationState);
            Assert.Equal("1", Saved("C03", "FixRows"));
            Assert.Equal("金额", Sql("SELECT HeaderText1 FROM PM_ReportSchemeDetail WHERE ReportSchemeCode = $1 AND RowNo = 1", "C03").Rows[0][0]);
            // The new scheme is current: Modify and Quit show it again.
            Click("UpdateButton");
            Click("QuitButton");
            Assert.Equal("C03", Input("ReportSchemeCode").Text);
        }

        [Fact]
        public void SaveRefusesEmptyRequiredFieldsAndHeadingRows()
        {
            Open();
            Click("AddButton");
            Click("SaveButton");
            Assert.Equal("\"方案编码\"不能为空！", Messages[0]);
            Input("ReportSchemeCode").Text = "C03";
            Input("FixRows").Text = "2";
            Grid[1, "HeaderText1"] = "金额";
            Click("SaveButton");
            // After the heading passes BillDataValidity, FixRows 2 still requires row 1 of 列标题2 to
            // be filled.
            Assert.Equal("第(1)行,\"列标题2\"不能为空！", Messages[1]);
            Assert.Null(Saved("C03", "FixRows"));
            Assert.Equal(CO_OPERATIONSTATE.ADDNEW, Bill.OperationState);
        }

        [Fact]
        public void SaveOfDuplicateCodeShowsServerMessageAndStaysInEdit()
        {
            Open();
            Click("AddButton");
            Input("ReportSchemeCode").Text = "A01";
            Click("SaveButton");
            // The text is the server's exception message from ServerOperation's Exception table;
            // A01 is untouched because nothing was committed.
            Assert.Contains("duplicate key", Messages[0]);
            Assert.Equal(CO_OPERATIONSTATE.ADDNEW, Bill.OperationState);
            Assert.Equal("月报", Saved("A01", "ReportSchemeName"));
        }

        [Fact]
        public void ModifyKeepsKeyAndUpdatesScheme()
        {
            Open();
            Key(Keys.F3);
            Assert.Equal(CO_OPERATIONSTATE.MODIFY, Bill.OperationState);
            Assert.True(Input("ReportSchemeCode").ReadOnly);
            Input("ReportSchemeName").Text = "月度报表";
            // Clearing row 2 drops AvailabilityDataRows to 1, so only one detail row is saved.
            Grid[2, "HeaderText1"] = null;
            Grid[2, "HeaderText2"] = null;
            Click("SaveButton");
            Assert.Equal("月度报表", Saved("A01", "ReportSchemeName"));
            Assert.Equal(1, Sql("SELECT * FROM PM_ReportSchemeDetail WHERE ReportSchemeCode = $1", "A01").Rows.Count);
        }

        [Fact]
        public void ModifyAndDeleteWithNoSchemeShowMessage()
        {
            // With no schemes, Program leaves QueryCondition null.
            Sql("DELETE FROM PM_ReportSchemeDetail; DELETE FROM PM_ReportScheme");
            Open();
            Click("UpdateButton");
            Click("DelButton");
            Assert.Equal(new[] { "当前无可操作的单据！", "当前无可操作的单据！" }, Messages.ToArray());
            Assert.Equal(CO_OPERATIONSTATE.BROWSE, Bill.OperationState);
        }

        [Fact]
        public void DeleteAsksThenShowsNextScheme()
        {
            Open();
            Answer = DialogResult.No;
            Click("DelButton");
            Assert.Equal("是否删除当前单据？", Messages[0]);
            Assert.Equal("月报", Saved("A01", "ReportSchemeName"));
            Answer = DialogResult.Yes;
            Click("DelButton");
            Assert.Null(Saved("A01", "ReportSchemeName"));
            Assert.Equal(0, Sql("SELECT * FROM PM_ReportSchemeDetail WHERE ReportSchemeCode = $1", "A01").Rows.Count);
            Assert.Equal("B02", Input("ReportSchemeCode").Text);
            // Deleting the last scheme nulls the list, and the inputs and grid are left empty.
            Click("DelButton");
            Assert.Equal("", Input("ReportSchemeCode").Text);
            Assert.Equal(0, Grid.AvailabilityDataRows);
        }

        [Fact]
        public void QuitDropsTheEdit()
        {
            Open();
            Click("UpdateButton");
            Input("ReportSchemeName").Text = "改过";
            Grid[1, "HeaderText1"] = "改过";
            Click("QuitButton");
            Assert.Equal(CO_OPERATIONSTATE.BROWSE, Bill.OperationState);
            Assert.Equal("月报", Input("ReportSchemeName").Text);
            Assert.Equal("收入", Grid[1, "HeaderText1"]);
        }

        [Fact]
        public void CopyLoadsSourceAndSavesUnderNewCode()
        {
            Open("copy", "A01");
            Assert.Equal(CO_OPERATIONSTATE.ADDNEW, Bill.OperationState);
            Assert.Equal("月报", Input("ReportSchemeName").Text);
            Input("ReportSchemeCode").Text = "A01C";
            Click("SaveButton");
            Assert.Equal("2", Saved("A01C", "FixRows"));
            Assert.Equal(2, Sql("SELECT * FROM PM_ReportSchemeDetail WHERE ReportSchemeCode = $1", "A01C").Rows.Count);
        }

        [Fact]
        public void EditNeedsTheRight()
        {
            // Assumes "guest" has no SYS_UserRight rows, so editing clicks and keys do nothing and
            // show no message.
            StaticVariable.UserCode = "guest";
            Open();
            Click("AddButton");
            Key(Keys.F5);
            Key(Keys.F3);
            Answer = DialogResult.Yes;
            Click("DelButton");
            Assert.Equal(CO_OPERATIONSTATE.BROWSE, Bill.OperationState);
            Assert.Empty(Messages);
            // Browsing needs no right.
            Click("DownRowButton");
            Assert.Equal("B02", Input("ReportSchemeCode").Text);
            StaticVariable.UserCode = "admin";
            Click("AddButton");
            Assert.Equal(CO_OPERATIONSTATE.ADDNEW, Bill.OperationState);
        }

        [Fact]
        public void LeavingFixRowsLocksAndBlanksHeadings()
        {
            Open();
            Click("EndRowButton");
            Click("UpdateButton");
            // Type leaves the input, so TextChangedLeave fires: FixRows 1 locks HeaderText2 and
            // HeaderText3 and blanks their cells in row 1.
            Type("FixRows", "1");
            Assert.False(Grid.Cols["HeaderText2"].AllowEditing);
            Assert.False(Grid.Cols["HeaderText3"].AllowEditing);
            Assert.Null(Grid[1, "HeaderText2"]);
            Assert.Null(Grid[1, "HeaderText3"]);
            Assert.Equal("项目", Grid[1, "HeaderText1"]);
            Type("FixRows", "3");
            Assert.True(Grid.Cols["HeaderText3"].AllowEditing);
        }

        [Fact]
        public void EnteredHeadingCellIsReadOnlyBelowItsRow()
        {
            Open();
            Click("UpdateButton");
            // Set without leaving, so the columns stay unlocked; the refusal comes when editing
            // starts.
            Input("FixRows").Text = "1";
            Grid.Select(1, Grid.Cols["HeaderText2"].Index);
            // BeginEdit returns false when the cell cannot enter edit mode; with FixRows 1, only
            // HeaderText1 is editable in row 1.
            Assert.False(Grid.BeginEdit(false));
            Grid.Select(1, Grid.Cols["HeaderText1"].Index);
            Assert.True(Grid.BeginEdit(false));
        }

        [Fact]
        public void F1ShowsButtonsWithTheirTips()
        {
            Open();
            Key(Keys.F1);
            // Each help line is the button text, two spaces, then its tool tip.
            Assert.Contains("新增  新增一张单据(F5)", Messages[0]);
            Assert.Contains("末张  定位末张单据(Ctrl+End)", Messages[0]);
        }

        [Fact]
        public void ExitClosesTheBill()
        {
            Open();
            Click("ExitButton");
            // Closing a form shown without a dialog disposes it.
            Assert.True(Bill.IsDisposed);
        }
    }
}
