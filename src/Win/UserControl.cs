/*
 * Supplies the two input controls FrmBill builds. MyInputText is a fixed-size label and text box
 * that raises TextChangedLeave when focus leaves with text different from what it held on entry.
 * GridInput is a C1FlexGrid that counts its filled rows and keeps a fixed number of blank rows
 * beneath them for typing.
 */
using System;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;

namespace ZENLEREX.Win.UserControl
{
    //录入框: 标题和文本框
    public class MyInputText : System.Windows.Forms.UserControl
    {
        private Label CaptionLabel = new Label();
        private TextBox InputTextBox = new TextBox();
        /// <summary>
        /// Text at the moment focus arrived; compared in OnLeave and replaced on each entry.
        /// </summary>
        private string EnterText;

        public MyInputText()
        {
            CaptionLabel.SetBounds(0, 3, 70, 20);
            InputTextBox.SetBounds(70, 0, 140, 20);
            Controls.Add(CaptionLabel);
            Controls.Add(InputTextBox);
            Size = new System.Drawing.Size(220, 24);
        }

        //离开时文本已改变
        public event EventHandler TextChangedLeave;

        public string Caption
        {
            get { return CaptionLabel.Text; }
            set { CaptionLabel.Text = value; }
        }

        public bool Required;

        public string DefaultValue;

        public bool ReadOnly
        {
            get { return InputTextBox.ReadOnly; }
            set { InputTextBox.ReadOnly = value; }
        }

        /// <summary>
        /// Redirected to the text box, so the control's own Text is never shown and FrmBill reads
        /// and writes the box directly.
        /// </summary>
        public override string Text
        {
            get { return InputTextBox.Text; }
            set { InputTextBox.Text = value; }
        }

        public string TextBoxText
        {
            get { return InputTextBox.Text; }
            set { InputTextBox.Text = value; }
        }

        protected override void OnEnter(EventArgs e)
        {
            // Captured before base.OnEnter, so a change made by an Enter handler counts as changed
            // on leave.
            EnterText = Text;
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            // Any difference counts, including text set in code while the control had focus, as
            // the tests' Type helper does.
            if (Text != EnterText && TextChangedLeave != null)
                TextChangedLeave(this, e);
        }
    }

    //表格录入
    public class GridInput : C1FlexGrid
    {
        //录入用的空行数
        private const int BlankRows = 10;

        //有效数据行数: 固定行以下直到最后一个有值的行(第0列是固定列)
        public int AvailabilityDataRows
        {
            get
            {
                // Scans upward and stops at the first row with a non-blank cell. With one fixed
                // row and the last filled cell in grid row 2, the result is 2 - 1 + 1 = 2;
                // whitespace-only cells count as blank.
                for (int iRow = Rows.Count - 1; iRow >= Rows.Fixed; iRow--)
                    for (int iCol = 1; iCol < Cols.Count; iCol++)
                        if (this[iRow, Cols[iCol].Name] != null && this[iRow, Cols[iCol].Name].ToString().Trim() != "")
                            return iRow - Rows.Fixed + 1;
                return 0;
            }
        }

        //有效数据行以下保留录入用的空行
        public void BlankRowsResume()
        {
            // With two filled rows this gives 1 + 2 + 10 = 13 rows; blank rows between filled ones
            // are kept.
            Rows.Count = Rows.Fixed + AvailabilityDataRows + BlankRows;
        }
    }
}
