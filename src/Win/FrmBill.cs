/*
 * Provides a base form for one kind of document. It has a heading of labelled inputs and a grid of
 * detail rows, and both are built from SYS_InputTextStyle rows when InputTextStylesCode is set.
 * QueryCondition lists the keys being browsed, and QueryConditionIndex points at the current one.
 * Paging only moves that index. QueryOperation and DeleteOperation send the current key to
 * CommonFunction.ServerOperation as a one-row "Head" table, and SaveOperation sends whatever
 * DataSet it is given. OperationState switches the read-only flags, and the form forwards its
 * inputs' and grid's events so that derived forms can react.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

using C1.Win.C1FlexGrid;

namespace ZENLEREX.Win.Frm
{
    //单据操作状态
    public enum CO_OPERATIONSTATE
    {
        ADDNEW,
        MODIFY,
        BROWSE
    }

    //单据窗体基类: 按录入样式生成表头录入框和表体表格, 通过服务端操作查询和保存单据
    public class FrmBill : Form
    {
        protected ToolBar toolBarBase = new ToolBar();
        protected ImageList imageListBase = new ImageList();
        /// <summary>
        /// Heading inputs in SortNo order; every heading loop (reset, browse, validity,
        /// GetBillData) walks this list rather than Controls.
        /// </summary>
        private List<MyInputText> InputTexts = new List<MyInputText>();
        /// <summary>
        /// Null until InputTextStylesCode is set, yet OperationState, BillBrowseData,
        /// BillInputControlResume and GetBillData all dereference it, so the styles code must be
        /// set before any of them runs.
        /// </summary>
        private GridInput BillGridInput;
        private CO_OPERATIONSTATE BillOperationState;
        private string BillInputTextStylesCode;
        /// <summary>
        /// Position of the current key in BillQueryCondition; the paging methods keep it within
        /// 0..Count-1 and it means nothing while the list is null.
        /// </summary>
        private int QueryConditionIndex;
        private List<string> BillQueryCondition;

        /// <summary>
        /// Copied to the grid's Name when InputTextStylesCode is set, so a change must come before
        /// that; FindControl(GridInputName) then locates the grid.
        /// </summary>
        public string GridInputName = "GridInput";
        public bool Copy;
        /// <summary>
        /// Column name of the key: it names the Head column in QueryConditionData, the input locked
        /// in MODIFY, the first Detail column in GetBillData and the value SaveOperation reads
        /// back.
        /// </summary>
        public string QueryConditionObjectCode;
        public string ServerQueryOperationObjectCode;
        public string ServerInsertOperationObjectCode;
        public string ServerUpdateOperationObjectCode;
        public string ServerDelOperationObjectCode;

        public event EventHandler OperationStateChange;
        public event EventHandler InputTextTextChangedLeave;
        public event RangeEventHandler InputGridAfterRowColChange;

        public FrmBill()
        {
            // Lets the form's OnKeyDown see keys while a child input has focus, which the F1 help
            // relies on.
            KeyPreview = true;
            toolBarBase.Dock = DockStyle.Top;
            toolBarBase.Appearance = ToolBarAppearance.Flat;
            toolBarBase.ImageList = imageListBase;
            Controls.Add(toolBarBase);
        }

        //录入样式编码: 设置时按样式生成表头录入框和表体表格
        public string InputTextStylesCode
        {
            get { return BillInputTextStylesCode; }
            set
            {
                BillInputTextStylesCode = value;
                FlowLayoutPanel _HeadPanel = new FlowLayoutPanel();
                _HeadPanel.Dock = DockStyle.Top;
                _HeadPanel.Height = 60;
                Controls.Add(_HeadPanel);
                BillGridInput = new GridInput();
                BillGridInput.Name = GridInputName;
                BillGridInput.Dock = DockStyle.Fill;
                // Forwarded with the grid as sender, so handlers of InputGridAfterRowColChange can
                // cast it back to GridInput.
                BillGridInput.AfterRowColChange += delegate(object sender, RangeEventArgs e)
                {
                    if (InputGridAfterRowColChange != null)
                        InputGridAfterRowColChange(sender, e);
                };
                Controls.Add(BillGridInput);
                // Docking runs from the back of the z-order: toolbar, then inputs, then the grid.
                BillGridInput.BringToFront();
                toolBarBase.SendToBack();
                // A row with IsGrid true becomes a grid column and any other row a heading input;
                // IsGrid and Required are unboxed as bool, so a NULL in either throws
                // InvalidCastException.
                foreach (DataRow _Style in CommonFunction.Query("SELECT ControlName, Caption, IsGrid, Required, DefaultValue FROM SYS_InputTextStyle WHERE StylesCode = $1 ORDER BY SortNo", value).Rows)
                {
                    if ((bool)_Style["IsGrid"])
                    {
                        // Style columns are appended after the fixed column 0, so the first one
                        // has index 1, which is why every column loop in this class starts at iCol
                        // = 1.
                        Column _Column = BillGridInput.Cols.Add();
                        _Column.Name = _Style["ControlName"].ToString();
                        _Column.Caption = _Style["Caption"].ToString();
                        continue;
                    }
                    MyInputText _InputText = new MyInputText();
                    _InputText.Name = _Style["ControlName"].ToString();
                    _InputText.Caption = _Style["Caption"].ToString();
                    _InputText.Required = (bool)_Style["Required"];
                    // A NULL DefaultValue becomes "" through DBNull's ToString, so such an input
                    // is reset to empty.
                    _InputText.DefaultValue = _Style["DefaultValue"].ToString();
                    _InputText.TextChangedLeave += delegate(object sender, EventArgs e)
                    {
                        if (InputTextTextChangedLeave != null)
                            InputTextTextChangedLeave(sender, e);
                    };
                    InputTexts.Add(_InputText);
                    _HeadPanel.Controls.Add(_InputText);
                }
                // Fills the new inputs with their defaults and gives the empty grid its blank
                // rows.
                BillInputControlResume();
            }
        }

        // ADDNEW clears the inputs to their defaults; ADDNEW and MODIFY make them editable, but
        // the key in MODIFY; BROWSE makes them read-only.
        public CO_OPERATIONSTATE OperationState
        {
            get { return BillOperationState; }
            set
            {
                BillOperationState = value;
                // Only ADDNEW resets the screen; MODIFY and BROWSE keep what is shown, so Modify
                // edits the displayed document.
                if (value == CO_OPERATIONSTATE.ADDNEW)
                    BillInputControlResume();
                foreach (MyInputText _InputText in InputTexts)
                    _InputText.ReadOnly = value == CO_OPERATIONSTATE.BROWSE || (value == CO_OPERATIONSTATE.MODIFY && _InputText.Name == QueryConditionObjectCode);
                // Grid-wide switch only; per-column AllowEditing flags set by derived forms are
                // left as they are.
                BillGridInput.AllowEditing = value != CO_OPERATIONSTATE.BROWSE;
                if (OperationStateChange != null)
                    OperationStateChange(this, EventArgs.Empty);
            }
        }

        //浏览的单据编码, 没有时为 null
        public List<string> QueryCondition
        {
            get { return BillQueryCondition; }
            set
            {
                // The caller's list is kept by reference, not copied, so the Add and RemoveAt
                // calls in SaveOperation and DeleteOperation also change it; the index restarts at
                // the first key.
                BillQueryCondition = value;
                QueryConditionIndex = 0;
            }
        }

        /// <summary>
        /// The paging methods only move the index and report whether a document can be shown;
        /// loading it is left to the caller. HeadPage answers true even when already on the first
        /// key, whereas TopPage and DownPage return false at their ends.
        /// </summary>
        public bool HeadPage()
        {
            QueryConditionIndex = 0;
            return QueryCondition != null;
        }

        public bool TopPage()
        {
            if (QueryCondition == null || QueryConditionIndex <= 0)
                return false;
            QueryConditionIndex--;
            return true;
        }

        public bool DownPage()
        {
            if (QueryCondition == null || QueryConditionIndex >= QueryCondition.Count - 1)
                return false;
            QueryConditionIndex++;
            return true;
        }

        public bool EndPage()
        {
            if (QueryCondition == null)
                return false;
            // With [A01, B02] the index becomes 1; this relies on a non-null list never being
            // empty, which DeleteOperation keeps by nulling an emptied list.
            QueryConditionIndex = QueryCondition.Count - 1;
            return true;
        }

        //当前单据编码的数据集
        private DataSet QueryConditionData()
        {
            // With [A01, B02] at index 1, the result is table Head with a single row,
            // ReportSchemeCode = "B02". ServerOperation binds it as @ReportSchemeCode, so the
            // operation's steps must name Head as their parameter table.
            DataSet _DataSet = new DataSet();
            _DataSet.Tables.Add("Head").Columns.Add(QueryConditionObjectCode);
            _DataSet.Tables["Head"].Rows.Add(QueryCondition[QueryConditionIndex]);
            return _DataSet;
        }

        public bool QueryOperation(string objectCode, out DataSet theDataSet)
        {
            // A false result with null here means there is nothing to browse; a false result after
            // a server failure instead carries the Exception table.
            theDataSet = null;
            if (QueryCondition == null)
                return false;
            return CommonFunction.ServerOperation(objectCode, QueryConditionData(), out theDataSet);
        }

        // After an insert the new key joins QueryCondition and becomes current.
        public bool SaveOperation(string objectCode, DataSet theSaveDataSet, out DataSet theExceptionDataSet)
        {
            // On failure theExceptionDataSet holds ServerOperation's Exception table and the list
            // is unchanged; in MODIFY a success also leaves the list as it is.
            if (!CommonFunction.ServerOperation(objectCode, theSaveDataSet, out theExceptionDataSet))
                return false;
            if (OperationState == CO_OPERATIONSTATE.ADDNEW)
            {
                if (QueryCondition == null)
                    QueryCondition = new List<string>();
                // The new key is appended, not sorted in: saving C03 while browsing [A01, B02]
                // gives [A01, B02, C03] with index 2.
                QueryCondition.Add(theSaveDataSet.Tables["Head"].Rows[0][QueryConditionObjectCode].ToString());
                QueryConditionIndex = QueryCondition.Count - 1;
            }
            return true;
        }

        // After a delete the deleted key leaves QueryCondition; the next key becomes current.
        public bool DeleteOperation(string objectCode, out DataSet theExceptionDataSet)
        {
            // Needs a current key, because QueryConditionData indexes QueryCondition without a
            // null check.
            if (!CommonFunction.ServerOperation(objectCode, QueryConditionData(), out theExceptionDataSet))
                return false;
            // Deleting A01 from [A01, B02] at index 0 leaves [B02] with index Min(0, 0) = 0.
            // Deleting B02 at index 1 leaves [A01] with index Min(1, 0) = 0. Deleting the last key
            // nulls the list.
            QueryCondition.RemoveAt(QueryConditionIndex);
            if (QueryCondition.Count == 0)
                QueryCondition = null;
            else
                QueryConditionIndex = Math.Min(QueryConditionIndex, QueryCondition.Count - 1);
            return true;
        }

        //显示查询到的单据, bAppend 为 false 时替换表体行
        public void BillBrowseData(DataSet theDataSet, bool bAppend)
        {
            // Each Head row overwrites the inputs in turn; an input with no matching column keeps
            // its text.
            foreach (DataRow _Row in theDataSet.Tables["Head"].Rows)
                foreach (MyInputText _InputText in InputTexts)
                    if (_Row.Table.Columns.Contains(_InputText.Name))
                        _InputText.Text = _Row[_InputText.Name].ToString();
            if (!bAppend)
                BillGridInput.Rows.Count = BillGridInput.Rows.Fixed;
            // New rows start just below the last non-blank row, so trailing blank rows are
            // overwritten. With one fixed row and two filled rows, for example, filling starts at
            // grid row 3.
            int iRow = BillGridInput.Rows.Fixed + BillGridInput.AvailabilityDataRows;
            BillGridInput.Rows.Count = iRow + theDataSet.Tables["Detail"].Rows.Count;
            foreach (DataRow _Row in theDataSet.Tables["Detail"].Rows)
            {
                for (int iCol = 1; iCol < BillGridInput.Cols.Count; iCol++)
                    BillGridInput[iRow, BillGridInput.Cols[iCol].Name] = _Row[BillGridInput.Cols[iCol].Name];
                iRow++;
            }
            BillGridInput.BlankRowsResume();
        }

        //录入框恢复为缺省值, 表体清空
        public void BillInputControlResume()
        {
            foreach (MyInputText _InputText in InputTexts)
                _InputText.Text = _InputText.DefaultValue;
            // Truncating to the fixed row drops every detail row, so BlankRowsResume then leaves
            // exactly Fixed + 10 rows.
            BillGridInput.Rows.Count = BillGridInput.Rows.Fixed;
            BillGridInput.BlankRowsResume();
        }

        //表头必录项检查
        public bool BillDataValidity()
        {
            foreach (MyInputText _InputText in InputTexts)
            {
                // Trim makes whitespace-only text count as empty. The first failing input gets the
                // message and the focus, and the check stops there; grid rows are not checked.
                if (_InputText.Required && _InputText.Text.Trim() == "")
                {
                    MessageWindow.Show("\"" + _InputText.Caption + "\"" + "不能为空！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    _InputText.Focus();
                    return false;
                }
            }
            return true;
        }

        //单据数据: 表头 Head, 表体 Detail(单据编码, 行号 RowNo 和各列)
        public DataSet GetBillData
        {
            get
            {
                // Built afresh on each read from the current screen, with heading text trimmed.
                DataSet _DataSet = new DataSet();
                DataTable _Head = _DataSet.Tables.Add("Head");
                foreach (MyInputText _InputText in InputTexts)
                    _Head.Columns.Add(_InputText.Name);
                DataRow _HeadRow = _Head.Rows.Add();
                foreach (MyInputText _InputText in InputTexts)
                    _HeadRow[_InputText.Name] = _InputText.Text.Trim();
                DataTable _Detail = _DataSet.Tables.Add("Detail");
                // Filled below from the heading column of the same name, so
                // QueryConditionObjectCode must be one of the inputs' names, or _HeadRow[...]
                // throws ArgumentException.
                _Detail.Columns.Add(QueryConditionObjectCode);
                _Detail.Columns.Add("RowNo", typeof(int));
                for (int iCol = 1; iCol < BillGridInput.Cols.Count; iCol++)
                    _Detail.Columns.Add(BillGridInput.Cols[iCol].Name);
                // Rows are taken up to the last non-blank row, so a blank row in the middle is
                // still sent: data in grid rows 1 and 3 gives RowNo 1, 2 and 3, with row 2 all
                // DBNull.
                int iRows = BillGridInput.AvailabilityDataRows;
                for (int iRow = 0; iRow < iRows; iRow++)
                {
                    DataRow _DetailRow = _Detail.Rows.Add(_HeadRow[QueryConditionObjectCode], iRow + 1);
                    for (int iCol = 1; iCol < BillGridInput.Cols.Count; iCol++)
                        _DetailRow[iCol + 1] = BillGridInput[iRow + BillGridInput.Rows.Fixed, BillGridInput.Cols[iCol].Name] ?? DBNull.Value;
                }
                return _DataSet;
            }
        }

        public Control FindControl(string name)
        {
            // The search covers nested children such as inputs inside the heading panel. A name
            // that is not found gives an empty array, so [0] throws IndexOutOfRangeException.
            return Controls.Find(name, true)[0];
        }

        // F1 shows the form's help: each toolbar button's text with its tool tip.
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Base first, so KeyDown handlers run; only F1 is handled here.
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.F1)
                return;
            string strHelp = "";
            foreach (ToolBarButton _Button in toolBarBase.Buttons)
                if (_Button.Style != ToolBarButtonStyle.Separator)
                    strHelp += _Button.Text + "  " + _Button.ToolTipText + "\n";
            MessageWindow.Show(strHelp, StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
