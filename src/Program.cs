/*
 * Builds the report-scheme bill form from the command-line arguments and runs it as the
 * application's main window, so the message loop lasts as long as that form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using ZENLEREX.Win.Frm;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.PM
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(CreateBill(args));
        }

        // Without arguments the bill browses every saved scheme; "copy CODE" opens it in ADDNEW
        // with CODE as the base of a new scheme.
        public static PM_ReportSchemeBill CreateBill(string[] args)
        {
            PM_ReportSchemeBill _Bill = new PM_ReportSchemeBill();
            List<string> _Codes = new List<string>();
            if (args.Length == 2 && args[0] == "copy")
            {
                _Bill.OperationState = CO_OPERATIONSTATE.ADDNEW;
                _Bill.Copy = true;
                _Codes.Add(args[1]);
            }
            else
            {
                _Bill.OperationState = CO_OPERATIONSTATE.BROWSE;
                foreach (DataRow _Row in CommonFunction.Query("SELECT ReportSchemeCode FROM PM_ReportScheme ORDER BY ReportSchemeCode").Rows)
                    _Codes.Add(_Row[0].ToString());
            }
            // An empty list is never assigned, so a database with no schemes leaves QueryCondition
            // null, which FrmBill's paging, QueryOperation and SaveOperation treat as nothing to
            // browse.
            if (_Codes.Count > 0)
                _Bill.QueryCondition = _Codes;
            return _Bill;
        }
    }
}
