/*
 * Provides the entry form for one report scheme on top of FrmBill, with server operation codes for
 * query, insert, update and delete set in InitializeComponent. Toolbar clicks and function keys
 * run the add, modify, save, delete, cancel and first/previous/next/last operations; add, update
 * and delete first pass SecurityOperation. Each change of OperationState reaches
 * PM_ReportSchemeBill_OperationStateChange, which reruns ToolState to enable the buttons for
 * ADDNEW, MODIFY or BROWSE. The "FixRows" input decides whether the grid columns HeaderText2 and
 * HeaderText3 are editable and required. Leaving that input clears any column it no longer allows,
 * moving between cells resets editing, and saving checks every data row against the same value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using ZENLEREX.Win.Frm;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;

namespace ZENLEREX.Client.PM
{
	/// <summary>
	/// The base FrmBill supplies the toolbar, image list, input grid and the query, save, delete
	/// and paging calls used below; this class only wires them to buttons, keys and the
	/// header-column rules.
	/// </summary>
	public class PM_ReportSchemeBill : FrmBill
	{
        private System.Windows.Forms.ToolBarButton AddButton;
        private System.Windows.Forms.ToolBarButton UpdateButton;
        private System.Windows.Forms.ToolBarButton DelButton;
        private System.Windows.Forms.ToolBarButton SaveButton;
        private System.Windows.Forms.ToolBarButton QuitButton;
        /// <summary>
        /// Separator between the edit buttons and the navigation buttons; it has no Tag, so
        /// toolBarBase_ButtonClick ignores clicks on it.
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton HeadRowButton;
        private System.Windows.Forms.ToolBarButton TopRowButton;
        private System.Windows.Forms.ToolBarButton DownRowButton;
        private System.Windows.Forms.ToolBarButton EndRowButton;
        /// <summary>
        /// Separator before help and exit; like toolBarButton1 it has no Tag and is ignored by the
        /// click handler.
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBarButton ExitButton;
        private System.Windows.Forms.ToolBarButton SysHelpButton;
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public PM_ReportSchemeBill()
		{
			//
			// Windows 窗体设计器支持所必需的
            //
			InitializeComponent();
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #region Windows 窗体设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PM_ReportSchemeBill));
            this.AddButton = new System.Windows.Forms.ToolBarButton();
            this.UpdateButton = new System.Windows.Forms.ToolBarButton();
            this.DelButton = new System.Windows.Forms.ToolBarButton();
            this.SaveButton = new System.Windows.Forms.ToolBarButton();
            this.QuitButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.HeadRowButton = new System.Windows.Forms.ToolBarButton();
            this.TopRowButton = new System.Windows.Forms.ToolBarButton();
            this.DownRowButton = new System.Windows.Forms.ToolBarButton();
            this.EndRowButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.ExitButton = new System.Windows.Forms.ToolBarButton();
            this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
            // 
            // imageListBase
            // 
            this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
            // 
            // toolBarBase
            // 
            this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.AddButton,
            this.UpdateButton,
            this.DelButton,
            this.SaveButton,
            this.QuitButton,
            this.toolBarButton1,
            this.HeadRowButton,
            this.TopRowButton,
            this.DownRowButton,
            this.EndRowButton,
            this.toolBarButton2,
            this.SysHelpButton,
            this.ExitButton});
            this.toolBarBase.ButtonSize = new System.Drawing.Size(27, 26);
            this.toolBarBase.Name = "toolBarBase";
            this.toolBarBase.Size = new System.Drawing.Size(678, 43);
            this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
            // 
            // AddButton
            // 
            this.AddButton.ImageIndex = 0;
            this.AddButton.Tag = "AddButton";
            this.AddButton.Text = "新增";
            this.AddButton.ToolTipText = "新增一张单据(F5)";
            // 
            // UpdateButton
            // 
            this.UpdateButton.ImageIndex = 1;
            this.UpdateButton.Tag = "UpdateButton";
            this.UpdateButton.Text = "修改";
            this.UpdateButton.ToolTipText = "修改当前单据(F3)";
            // 
            // DelButton
            // 
            this.DelButton.ImageIndex = 3;
            this.DelButton.Tag = "DelButton";
            this.DelButton.Text = "删除";
            // 
            // SaveButton
            // 
            this.SaveButton.ImageIndex = 2;
            this.SaveButton.Tag = "SaveButton";
            this.SaveButton.Text = "保存";
            this.SaveButton.ToolTipText = "保存单据(F6)";
            // 
            // QuitButton
            // 
            this.QuitButton.ImageIndex = 4;
            this.QuitButton.Tag = "QuitButton";
            this.QuitButton.Text = "放弃";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Pushed = true;
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // HeadRowButton
            // 
            this.HeadRowButton.ImageIndex = 8;
            this.HeadRowButton.Tag = "HeadRowButton";
            this.HeadRowButton.Text = "首张";
            this.HeadRowButton.ToolTipText = "定位首张单据(Ctrl+Home)";
            // 
            // TopRowButton
            // 
            this.TopRowButton.ImageIndex = 9;
            this.TopRowButton.Tag = "TopRowButton";
            this.TopRowButton.Text = "上张";
            this.TopRowButton.ToolTipText = "定位上张单据(Ctrl+PageUp)";
            // 
            // DownRowButton
            // 
            this.DownRowButton.ImageIndex = 10;
            this.DownRowButton.Tag = "DownRowButton";
            this.DownRowButton.Text = "下张";
            this.DownRowButton.ToolTipText = "定位下张单据(Ctrl+PageDown)";
            // 
            // EndRowButton
            // 
            this.EndRowButton.ImageIndex = 11;
            this.EndRowButton.Tag = "EndRowButton";
            this.EndRowButton.Text = "末张";
            this.EndRowButton.ToolTipText = "定位末张单据(Ctrl+End)";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Pushed = true;
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // ExitButton
            // 
            this.ExitButton.ImageIndex = 13;
            this.ExitButton.Tag = "ExitButton";
            this.ExitButton.Text = "退出";
            // 
            // SysHelpButton
            // 
            this.SysHelpButton.ImageIndex = 12;
            this.SysHelpButton.Tag = "SysHelpButton";
            this.SysHelpButton.Text = "帮助";
            this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
            // 
            // PM_ReportSchemeBill
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(680, 403);
            this.InputTextStylesCode = "PM_ReportSchemeBill";
            this.Name = "PM_ReportSchemeBill";
            this.QueryConditionObjectCode = "ReportSchemeCode";
            this.ServerDelOperationObjectCode = "PM_ReportScheme_Delete";
            this.ServerInsertOperationObjectCode = "PM_ReportScheme_Insert";
            this.ServerQueryOperationObjectCode = "PM_ReportScheme_QueryOne";
            this.ServerUpdateOperationObjectCode = "PM_ReportScheme_Update";
            this.Text = "FrmBill---新增";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PM_ReportSchemeBill_KeyDown);
            this.InputTextTextChangedLeave += new System.EventHandler(this.PM_ReportSchemeBill_InputTextTextChangedLeave);
            this.OperationStateChange += new System.EventHandler(this.PM_ReportSchemeBill_OperationStateChange);
            this.Load += new System.EventHandler(this.PM_ReportSchemeBill_Load);
            this.InputGridAfterRowColChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.PM_ReportSchemeBill_InputGridAfterRowColChange);
        }
        #endregion

        #region 单据界面的工具栏和菜单状态控制函数

        /// <summary>
        /// ADDNEW and MODIFY give the same layout: only Save and Quit are enabled. That keeps add,
        /// delete and record navigation unavailable until the edit is saved or abandoned. BROWSE
        /// reverses every flag, and any other state leaves the buttons as they were.
        /// </summary>
        private  void           ToolState()
        {
            switch( this.OperationState)
            {
                case   CO_OPERATIONSTATE.ADDNEW:
                    this.AddButton.Enabled     = false;
                    this.UpdateButton.Enabled  = false;
                    this.DelButton.Enabled     = false;
                    this.SaveButton.Enabled    = true;
                    this.QuitButton.Enabled    = true; 
                    this.HeadRowButton.Enabled = false;
                    this.TopRowButton.Enabled  = false;
                    this.DownRowButton.Enabled = false;
                    this.EndRowButton.Enabled  = false;
                    break;
                case   CO_OPERATIONSTATE.MODIFY:
                    this.AddButton.Enabled     = false;
                    this.UpdateButton.Enabled  = false;
                    this.DelButton.Enabled     = false;
                    this.SaveButton.Enabled    = true;
                    this.QuitButton.Enabled    = true;
                    this.HeadRowButton.Enabled = false;
                    this.TopRowButton.Enabled  = false;
                    this.DownRowButton.Enabled = false;
                    this.EndRowButton.Enabled  = false;
                    break;
                case CO_OPERATIONSTATE.BROWSE:
                    this.AddButton.Enabled     = true;
                    this.UpdateButton.Enabled  = true;
                    this.DelButton.Enabled     = true;
                    this.SaveButton.Enabled    = false;
                    this.QuitButton.Enabled    = false;
                    this.HeadRowButton.Enabled = true; 
                    this.TopRowButton.Enabled  = true; 
                    this.DownRowButton.Enabled = true; 
                    this.EndRowButton.Enabled  = true;
                    break;
            }
        }
        #endregion

        #region 单据界面的工具栏和菜单的数据状态控制函数

        /// <summary>
        /// Has an empty body, so its calls from BrowseOperation and the state-change handler
        /// currently change nothing.
        /// </summary>
        private  void           ToolStateData()
        {
        }

        #endregion

        #region 其他函数
        //判断输入的单元格是否正确
        private bool JudgeGridRowCol(GridInput _GridInput, int iRow)
        {
            //取得“控制行数”控件的值
            int iFixRows = int.Parse(((MyInputText)FindControl("FixRows")).TextBoxText);
            //第(XX)行,
            string strInfo = "第(" + System.Convert.ToString(iRow - _GridInput.Rows.Fixed + 1).Trim() + ")行,";
            // With FixRows 2 only HeaderText2 must be filled; with 3 both HeaderText2 and
            // HeaderText3 must be; with 1 or less no check runs. int.Parse throws if the FixRows
            // text is not a whole number.
            if (iFixRows >= 2)
            {
                if (_GridInput[iRow, "HeaderText2"] == null || _GridInput[iRow, "HeaderText2"].ToString().Trim() == "")
                {
                    MessageWindow.Show(strInfo + "\"" + "列标题2" + "\"" +"不能为空！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    _GridInput.Focus();
                    _GridInput.Select(iRow, _GridInput.Cols["HeaderText2"].Index);
                    // Focus and Select run first so that the space keystroke goes to the offending
                    // cell of the grid.
                    SendKeys.Send(" ");
                    return false;
                }
            }

            if (iFixRows >= 3)
            {
                // Runs only after HeaderText2 passed or was not required, so a row lacking both
                // columns reports HeaderText2 first.
                if (_GridInput[iRow, "HeaderText3"] == null || _GridInput[iRow, "HeaderText3"].ToString().Trim() == "")
                {
                    MessageWindow.Show(strInfo + "\"" + "列标题3" + "\"" +"不能为空！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    _GridInput.Focus();
                    _GridInput.Select(iRow, _GridInput.Cols["HeaderText3"].Index);
                    SendKeys.Send(" ");
                    return false;
                }
            }

            // The row passed every check that applies to the current FixRows value.
            return true;
        }
        #endregion

        #region 工具栏和菜单的功能函数

        /// <summary>
        /// Reloads the current bill through the query operation code. On success it shows the
        /// returned data. On failure it restores the input controls only in BROWSE and shows the
        /// first message of the "Exception" table. The exception data set is disposed on both
        /// paths.
        /// </summary>
        private  void           BrowseOperation()
        {
            System.Data.DataSet  theExceptionDataSet = null;

            if(this.QueryOperation(this.ServerQueryOperationObjectCode, out theExceptionDataSet) == true)
            {
                this.BillBrowseData(theExceptionDataSet, false);
                // While a copy is being loaded, ToolStateData is skipped; PM_ReportSchemeBill_Load
                // clears Copy after this call.
                if(this.Copy == false)
                {
                     ToolStateData();
                }
            }
            else
            {
                if(this.OperationState == CO_OPERATIONSTATE.BROWSE)
                    this.BillInputControlResume();

                // The failure path can return without an exception set, so the message is shown
                // only when one came back.
                if(theExceptionDataSet != null)
                    MessageWindow.Show( theExceptionDataSet.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            
            if(theExceptionDataSet != null)
                 theExceptionDataSet.Dispose();
        }

        /// <summary>
        /// Checks run in a fixed order: the header (BillDataValidity), then each grid row, then the
        /// server call. The first failure stops the save, so nothing is sent while any row is
        /// invalid.
        /// </summary>
        private  void           SaveButtonOperation()
        {
            if(!BillDataValidity())
                 return;
            //判断表体是否可以保存
            GridInput _GridInput = (GridInput)FindControl(GridInputName);
            // Data rows start after the fixed rows; with Rows.Fixed 1 and AvailabilityDataRows 3
            // the loop checks rows 1, 2 and 3.
            for (int i = _GridInput.Rows.Fixed; i < _GridInput.AvailabilityDataRows + _GridInput.Rows.Fixed; i++)
            {
                if (!JudgeGridRowCol(_GridInput, i))
                    return;
            }

            DataSet theExceptionDataSet = null;

            DataSet theSaveDataSet = GetBillData;

            // ADDNEW uses the insert code and MODIFY the update code. Any other state saves
            // nothing. On success the state switches to BROWSE, which refreshes the buttons
            // through the state-change handler. On failure the state is kept so the user can
            // correct the data and save again.
            switch (OperationState)
            {
                case CO_OPERATIONSTATE.ADDNEW:
                    if (SaveOperation(this.ServerInsertOperationObjectCode, theSaveDataSet, out theExceptionDataSet))
                        this.OperationState = CO_OPERATIONSTATE.BROWSE;
                    else
                        MessageWindow.Show(theExceptionDataSet.Tables[0].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    break;
                case CO_OPERATIONSTATE.MODIFY:
                    if (SaveOperation(this.ServerUpdateOperationObjectCode, theSaveDataSet, out theExceptionDataSet))
                        this.OperationState = CO_OPERATIONSTATE.BROWSE;
                    else
                        MessageWindow.Show(theExceptionDataSet.Tables[0].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    break;
            }
        }

        private  void           DelButtonOperation()
        {
            System.Data.DataSet  theExceptionDataSet = null;
            // An empty key field (the control named by QueryConditionObjectCode) means no bill is
            // loaded, so there is nothing to delete.
            if(this.FindControl(this.QueryConditionObjectCode).Text.Trim() == "")
            {
                MessageWindow.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            
            // Without a query condition the delete is abandoned silently, after the empty-key
            // message check.
            if(this.QueryCondition== null)
                return;

            if(MessageWindow.Show( "是否删除当前单据？",StaticVariable.MessageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;
            
            // After a successful delete the inputs are reset. The form then browses again only if
            // a query condition still exists, which shows the next bill the base class selects.
            if(this.DeleteOperation(this.ServerDelOperationObjectCode, out theExceptionDataSet) == true)
            {
                this.BillInputControlResume();
                if(this.QueryCondition != null)
                    BrowseOperation();
            }
            else
            {
                MessageWindow.Show(theExceptionDataSet.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),  StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Only switches the form into MODIFY, which makes the fields editable and changes the
        /// buttons through the state handler. Nothing is read from or written to the server here.
        /// </summary>
        private  void           UpdateButtonOperation()
        {
            if(this.FindControl(this.QueryConditionObjectCode).Text.Trim() == "")
            {
                MessageWindow.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            else
            {
                this.OperationState = CO_OPERATIONSTATE.MODIFY;
            }
        }

        /// <summary>
        /// The state is set to BROWSE before the controls are reset. Reloading from the server then
        /// discards any unsaved edits and shows the stored bill again.
        /// </summary>
        private  void           QuitButtonOperation()
        {
            this.OperationState = CO_OPERATIONSTATE.BROWSE;

            this.BillInputControlResume();

            if(this.QueryCondition != null)
                BrowseOperation();
        }

        /// <summary>
        /// HeadPage moves the base query condition; the bill is reloaded only when it reports
        /// success.
        /// </summary>
        private  void           HeadRowButtonOperation()
        {
            if(this.HeadPage())
                    BrowseOperation();
        }

        private  void           EndRowButtonOperation()
        {
            if(this.EndPage())
                    BrowseOperation();
        }

        /// <summary>
        /// When TopPage returns false, HeadPage is tried instead, and the bill is reloaded if that
        /// succeeds.
        /// </summary>
        private  void           TopRowButtonOperation()
        {
            if(this.TopPage())
                    BrowseOperation();
            else
                if(this.HeadPage())
                    BrowseOperation();
        }

        /// <summary>
        /// Mirrors TopRowButtonOperation: if DownPage returns false, EndPage is tried before
        /// reloading.
        /// </summary>
        private  void           DownRowButtonOperation()
        {
            if(this.DownPage())
                    BrowseOperation();
            else
                if(this.EndPage())
                    BrowseOperation();
        }

        #endregion

        #region 界面控件事件

        /// <summary>
        /// Runs on every state change. It always resets the buttons, and it refreshes
        /// data-dependent tool states only in BROWSE.
        /// </summary>
        private  void           PM_ReportSchemeBill_OperationStateChange(object sender, System.EventArgs e)
        {
            ToolState();

            if(this.OperationState == CO_OPERATIONSTATE.BROWSE)
                 ToolStateData();
        }

        private  void           toolBarBase_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Separators carry no Tag, so this return also ignores clicks on them.
            if(e.Button.Tag == null)
                return;

            // The permission check happens before the dispatch. Only AddButton, UpdateButton and
            // DelButton can be refused; see SecurityOperation.
            if(SecurityOperation(sender, e.Button.Tag.ToString()) == false)
                return;

            switch(e.Button.Tag.ToString())
            {
                case "AddButton" :
                    this.OperationState = CO_OPERATIONSTATE.ADDNEW;
                    break;
                case "UpdateButton" :
                    UpdateButtonOperation();
                    break;
                case "QuitButton" :
                    QuitButtonOperation();
                    break;
                case "SaveButton" :
                    SaveButtonOperation();
                    break;
                case "DelButton" :
                    DelButtonOperation();
                    break;
                case "HeadRowButton" :
                    HeadRowButtonOperation();
                    break;
                case "EndRowButton" :
                    EndRowButtonOperation();
                    break;
                case "TopRowButton" :
                    TopRowButtonOperation();
                    break;
                case "DownRowButton" :
                    DownRowButtonOperation();
                    break;
                case "SysHelpButton" :
                    // Help is raised by sending the F1 key rather than by a direct call.
                    SendKeys.Send("{F1}");
                    break;
                case "ExitButton" :
                    this.Close();
                    break;
            }
        }

        /// <summary>
        /// ToolState runs first so the buttons match the starting state before any data loads. A
        /// form that opens in BROWSE, or as a copy, loads its bill at once; Copy is then cleared so
        /// later browses refresh tool data.
        /// </summary>
        private  void           PM_ReportSchemeBill_Load(object sender, System.EventArgs e)
        {
            ToolState();

            if(this.OperationState == CO_OPERATIONSTATE.BROWSE || this.Copy == true)
            {
                BrowseOperation();
                this.Copy = false;
            }
        }

        /// <summary>
        /// Shortcuts act only when the matching toolbar button is enabled, so they follow
        /// ToolState. F5 and F3 repeat the security check done for clicks. F6 saves without one, as
        /// the toolbar Save does. Navigation keys need Ctrl held, and F4 does nothing.
        /// </summary>
        private  void           PM_ReportSchemeBill_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch(e.KeyCode)
            {
                case Keys.F5   :
                    if(this.AddButton.Enabled == true)
                    {
                        if(SecurityOperation(sender, this.AddButton.Tag.ToString()) == false)
                            return;
                        this.OperationState = CO_OPERATIONSTATE.ADDNEW;
                    }
                    break;
                case Keys.F3   :
                    if(this.UpdateButton.Enabled == true)
                    {
                        if(SecurityOperation(sender, this.UpdateButton.Tag.ToString()) == false)
                            return;
                        UpdateButtonOperation();
                    }
                    break;
                case Keys.F6   :
                    if(this.SaveButton.Enabled == true)
                        SaveButtonOperation();
                    break;
                case Keys.PageDown:
                    if((Control.ModifierKeys & Keys.Control) == Keys.Control && this.DownRowButton.Enabled == true)
                        DownRowButtonOperation();
                    break;
                case Keys.PageUp :
                    if((Control.ModifierKeys & Keys.Control) == Keys.Control && this.TopRowButton.Enabled == true)
                        TopRowButtonOperation();
                    break;
                case Keys.Home :
                    if((Control.ModifierKeys & Keys.Control) == Keys.Control && this.HeadRowButton.Enabled == true)
                        HeadRowButtonOperation();
                    break;
                case Keys.End  :
                    if((Control.ModifierKeys & Keys.Control) == Keys.Control && this.EndRowButton.Enabled == true)
                        EndRowButtonOperation();
                    break;
                case Keys.F4   :
                    break;
            }
        }
        //工具栏按钮的安全控制
        private bool SecurityOperation(object sender, string KeyString)
        {
            //Return True   表示有执行权限
            //return False  表示没有执行权限
            //判断是否需要做界面的安全检查，如果不需要则直接返回
            if(KeyString.Trim() == "")
                return true;

            // Add, update and delete all test this single operator code. Every other key, and an
            // empty key, is allowed.
            string OperatorCode = "PM_ReportScheme_Edit";

            switch(KeyString)
            {
                case "AddButton" :
                    return CommonFunction.Security(OperatorCode);
                case "UpdateButton" :
                    return CommonFunction.Security(OperatorCode);
                case "DelButton" :
                    return CommonFunction.Security(OperatorCode);
            }
            return true;
        }
        //输入控制滚动
        private void PM_ReportSchemeBill_InputGridAfterRowColChange(object sender, RangeEventArgs e)
        {
            GridInput _GridInput = (GridInput)sender;
            // Row or column 0 is skipped, so selecting a header row or column changes nothing.
            if (_GridInput.Row <= 0 || _GridInput.Col <= 0)
                return;
            //取得该列的名字
            string strColName = _GridInput.Cols[_GridInput.Col].Name.Trim();
            //取得“控制行数”控件的值
            int iFixRows = int.Parse(((MyInputText)FindControl("FixRows")).TextBoxText);
            // Editing is re-decided each time a header column is entered. For example, with
            // FixRows 2, HeaderText2 is editable and HeaderText3 is not. This covers rows added
            // after FixRows last changed.
            if (strColName == "HeaderText2")
            {
                if (iFixRows >= 2)
                    _GridInput.Cols[strColName].AllowEditing = true;
                else
                    _GridInput.Cols[strColName].AllowEditing = false;
            }
            if (strColName == "HeaderText3")
            {
                if (iFixRows >= 3)
                    _GridInput.Cols[strColName].AllowEditing = true;
                else
                    _GridInput.Cols[strColName].AllowEditing = false;
            }
        }
        /// <summary>
        /// Reacts only when the FixRows input is left after its text changed. It applies the same
        /// editing rules as on cell entry, and it also clears any column the new value no longer
        /// allows.
        /// </summary>
        private void PM_ReportSchemeBill_InputTextTextChangedLeave(object sender, EventArgs e)
        {
            MyInputText _SenderText = (MyInputText)sender;

            if (_SenderText.Name == "FixRows")
            {
                //取得“控制行数”控件的值
                int iFixRows = int.Parse(((MyInputText)FindControl("FixRows")).TextBoxText);
                GridInput _GridInput = (GridInput)FindControl(GridInputName);

                if (iFixRows >= 2)
                    _GridInput.Cols["HeaderText2"].AllowEditing = true;
                else
                {
                    _GridInput.Cols["HeaderText2"].AllowEditing = false;
                    //已录入数据的要清空
                    for (int n = _GridInput.Rows.Fixed; n < _GridInput.AvailabilityDataRows + _GridInput.Rows.Fixed; n++)
                    {
                        // Lowering FixRows below 2 empties HeaderText2 in every data row, so no
                        // old values are saved for a column that is no longer in use.
                        _GridInput[n, "HeaderText2"] = null;
                    }
                }
                if (iFixRows >= 3)
                    _GridInput.Cols["HeaderText3"].AllowEditing = true;
                else
                {
                    _GridInput.Cols["HeaderText3"].AllowEditing = false;
                    //已录入数据的要清空
                    for (int n = _GridInput.Rows.Fixed; n < _GridInput.AvailabilityDataRows + _GridInput.Rows.Fixed; n++)
                    {
                        // For example, changing FixRows from 3 to 2 clears HeaderText3 in all data
                        // rows but keeps HeaderText2 and leaves it editable.
                        _GridInput[n, "HeaderText3"] = null;
                    }
                }
            }
        }
		#endregion 
	}
}
