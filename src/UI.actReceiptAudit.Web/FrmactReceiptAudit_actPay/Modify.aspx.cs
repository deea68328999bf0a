/*
 * Records, edits or removes reduction amounts against a payment. FormView1 shows one header record
 * and GridView1 shows its lines; the user sets a positive reduction per line, and the page then
 * writes the matching actPay, actPayVisa, actPay1 and actPayVisa1 rows, plus tsbPay and tsbPayDtl
 * rows when the category option is "B". Page_PreRender loads both views on the first request and
 * keeps the header and line data in ViewState, which btnModifyDtl_Click, btnSave_Click and
 * btnDel_Click later read back instead of querying again. Lines are split by acvPrePayFlag: rows
 * with "0" or null go to actPay/actPayVisa, and rows with "1" go to actPay1/actPayVisa1. Save and
 * delete run their DAO writes inside one TransactionScope and, after completing it, write a script
 * that calls parent.closeDlgAndRefresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ShareFunc;
using MyLibrary;
using ShareTable;
using ShareTable.DAO;
using DBModel;
using Newtonsoft.Json;
using System.Transactions;

namespace UI.actReceiptAudit.Web.FrmactReceiptAudit_actPay
{
    public partial class Modify : Core.BaseForm.basePage
    {
        /// <summary>
        /// Runs on every request, after the control event handlers. On the first request it loads
        /// the data. On postbacks it only reapplies control visibility through SetControlsStatus,
        /// so the grid stays as the event handlers rebound it.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                //主表Key
                string Keys = "";

                // Keys is a JSON string. It is deserialized below into the model whose key fields
                // select the header and its lines.
                QueryString.TryGetValue("Keys", out Keys);

                //取得此次主動帳管理類別
                string acmKidNumOption = "";
                QueryString.TryGetValue("acmKidNumOption", out acmKidNumOption);
                // The option is copied into a hidden field so it survives postbacks. btnSave_Click
                // and btnDel_Click read it back and treat the exact value "B" as the case that
                // also writes or removes tsbPay and tsbPayDtl records.
                HidacmKidNumOption.Value = acmKidNumOption;

                var theModel = JsonConvert.DeserializeObject<actReceiptAuditDAO.actReceiptAudit>(Keys);

                using (actReceiptAuditDAO reDAO = new actReceiptAuditDAO())
                {
                    // In ADD mode these three keys are zeroed before the lookups, so both DAO
                    // queries receive 0 for them whatever the JSON carried.
                    if (FormStatus == PageFormStatus.ADD)
                    {
                        theModel.acmNoPrv = 0;
                        theModel.acpPayYear = 0;
                        theModel.acpPayNoPrv = 0;
                    }

                    var vFVData = reDAO.get_Modify_actReceiptAudit_FVData(theModel.acmYear, theModel.acmNo, theModel.acmNoPrv, theModel.acpPayYear, theModel.acpPayNoPrv);
                    // FormView binds to an enumerable source, so the single header view is wrapped
                    // in a one-element list.
                    List<actReceiptAuditDAO.ModifyFVShowView> ModelFV = new List<actReceiptAuditDAO.ModifyFVShowView>() { vFVData };
                    FormView1.DataSource = ModelFV;
                    FormView1.DataBind();

                    // The lines are fetched with the same five key values as the header.
                    var vGvData = reDAO.get_Modify_actReceiptAudit_GVData(theModel.acmYear, theModel.acmNo, theModel.acmNoPrv, theModel.acpPayYear, theModel.acpPayNoPrv);
                    GridView1.DataSource = vGvData;
                    GridView1.DataBind();

                    // Both results are kept in ViewState so later postbacks can use them without
                    // reading the database again, which requires the view types to be
                    // serializable. btnModifyDtl_Click edits the stored line list in place, and
                    // btnSave_Click and btnDel_Click build their writes from it.
                    ViewState["FViewData"] = vFVData;
                    ViewState["GViewData"] = vGvData;
                }
            }

            // Called outside the IsPostBack test so visibility is reapplied on every request.
            SetControlsStatus();
        }

        /// <summary>
        /// Maps FormStatus to the visible actions: ADD and MODIFY hide the delete button, DELETE
        /// hides saving and the edit area, and VIEWx hides save, delete and the edit area.
        /// </summary>
        private void SetControlsStatus()
        {

            // In VIEWx mode the FormView's controls are also passed through the DataFunc read-only
            // and enabled helpers before the buttons are hidden below.
            if (FormStatus == PageFormStatus.VIEWx)
            {
                DataFunc.SetReadOnly(FormView1.Controls, false);
                DataFunc.SetEnabled(FormView1.Controls, false);
            }

            if (PageFormStatus.ADD == this.FormStatus)
            {
                btnDelete.Visible = false;
            }
            else if (PageFormStatus.MODIFY == this.FormStatus)
            {
                btnDelete.Visible = false;
            }
            else if (PageFormStatus.DELETE == this.FormStatus)
            {
                btnSave.Visible = false;
                editDiv.Visible = false;
            }
            else if (PageFormStatus.VIEWx == this.FormStatus)
            {
                btnSave.Visible = false;
                btnDelete.Visible = false;
                editDiv.Visible = false;
            }
        }

        /// <summary>
        /// Validates the form, then inside one TransactionScope either inserts (ADD) or updates
        /// (MODIFY) the header and line records, plus the tsbPay records for option "B". Any other
        /// FormStatus skips both branches but still completes the scope and writes the success
        /// script. Grid amounts are held as positive numbers and are signed only here, when stored.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            List<actReceiptAuditDAO.ModifyGVShowView> vGvData = ViewState["GViewData"] as List<actReceiptAuditDAO.ModifyGVShowView>;
            // Rows are split on acvPrePayFlag, with null counted as "0". A row holding any other
            // value lands in neither list. Both lists are materialized with ToList so they can be
            // counted and enumerated more than once.
            List<actReceiptAuditDAO.ModifyGVShowView> NoPrePayGVData = vGvData.Where(x=>(x.acvPrePayFlag??"0") =="0").ToList();
            List<actReceiptAuditDAO.ModifyGVShowView> PrePayGVData = vGvData.Where(x => (x.acvPrePayFlag ?? "0") == "1").ToList();
            Dictionary<string, string> tmpDIM = new Dictionary<string, string>();
            // Collects the FormView's input values into tmpDIM by key. The Dictionary indexer
            // throws KeyNotFoundException if a key read below, such as AcpMarkDate or acmYear, was
            // not collected.
            WebControlExt.GetControlsValue(FormView1, tmpDIM);
            // Only the exact value "B" turns on the tsbPay/tsbPayDtl writes in this handler.
            bool isMinus = HidacmKidNumOption.Value.Equals("B");
            List<actPayVisa> insList = new List<actPayVisa>();
            List<actPayVisa1> ins1List = new List<actPayVisa1>();
            List<tsbPayDtl> insDtlList = new List<tsbPayDtl>();
            // Stored amounts are multiplied by this -1. A reduction typed as 500 is saved in
            // acvMoney as -500, while acvAdjustMoney keeps the absolute value 500.
            int UserSavePNFlag = -1;

            // These checks run before the transaction starts, so a failed check writes nothing and
            // keeps the dialog open with an alert.
            if (!(tmpDIM["AcpMarkDate"].Length > 0))
            {
                JavaScriptExt.Alert("請點選一筆核銷日期");
                return;
            }
            if (!(tmpDIM["Memo"].Length > 0))
            {
                JavaScriptExt.Alert("核銷事由不可空白");
                return;
            }
            if (!(tmpDIM["SubMemo"].Length > 0))
            {
                JavaScriptExt.Alert("控帳事由不可空白");
                return;
            }
            // lblAcpMoneyALL shows the total that btnModifyDtl_Click recomputes over all grid
            // rows, prepay rows included. That total must be positive before anything is saved.
            if ((ShareFunc.DBConver.ToDecimal((FormView1.FindControl("lblAcpMoneyALL") as Label).Text))<= 0)
            {
                JavaScriptExt.Alert("審定減列金額不可小於等於零");
                return;
            }

            // The DAO saves below run inside this ambient scope. Any return before tx.Complete
            // leaves the scope uncommitted when the using block disposes it, and this includes the
            // early returns on amount checks inside the loops.
            using (TransactionScope tx = new TransactionScope())
            {
                try
                {
                    if (FormStatus == PageFormStatus.ADD)
                    {
                        actReceiptAuditDAO acaDAO = new actReceiptAuditDAO();

                        // The value returned by getMaxactPayNo for the form's acmYear, acmNo and
                        // acpPayYear becomes both acpPayNo and acpPayNoPrv of the new header. It
                        // is also stamped on the matched lines and used as the tsbPay pay number.
                        short SyncTablacpPayNo = DBConver.ToShort(acaDAO.getMaxactPayNo(DBConver.ToInt(tmpDIM["acmYear"]), DBConver.ToInt(tmpDIM["acmNo"]), DBConver.ToInt(tmpDIM["acpPayYear"])));

                        //1寫入主檔
                        actPay tmpactPay = acaDAO.SetActPayData(DBConver.ToShort(tmpDIM["acmYear"]),
                                                         DBConver.ToInt(tmpDIM["acmNo"]),
                                                         DBConver.ToShort(tmpDIM["acpPayYear"]),
                                                         DBConver.ToShort(tmpDIM["acpPayNo"]));

                        // SetActPayData builds the header from the form's key values. The
                        // assignments below then set its texts, users, dates and total, and
                        // replace acpPayNo with the number fetched above.
                        tmpactPay.acpPayName = tmpDIM["PayName"];
                        tmpactPay.acpMemo = tmpDIM["Memo"];
                        tmpactPay.acpSubMemo = tmpDIM["SubMemo"];
                        // The mark unit and user names come from Session. A missing session entry
                        // makes ToString throw, and the catch block reports it.
                        tmpactPay.acpMarkUnitNo = Session["default_UnitNo"].ToString();
                        tmpactPay.acpMarkUserNo = Session["default_UserName"].ToString();
                        tmpactPay.acpCreateUser = Session["default_UserName"].ToString();
                        tmpactPay.acpModifyUser = Session["default_UserName"].ToString();
                        tmpactPay.acpCreateDTime = System.DateTime.Now;
                        tmpactPay.acpPassUser = Session["default_UserName"].ToString();
                        tmpactPay.acpPayName = tmpDIM["PayName"];
                        tmpactPay.acpMarkDate = DBConver.ToDate(tmpDIM["AcpMarkDate"]);
                        // The header total covers non-prepay rows only, while prepay rows are
                        // totalled per group on actPay1 records further down. Example: flag-0 rows
                        // of 300 and 200 give acpMoney -500.
                        tmpactPay.acpMoney = NoPrePayGVData.Sum(x => x.ReceiptAuditMoney) * UserSavePNFlag;
                        // acpPassDate is 31 December of year DefYear + 1911. With DefYear 112 the
                        // parsed string is "2023/12/31".
                        tmpactPay.acpPassDate = Convert.ToDateTime((this.DefYear + 1911).ToString() + "/12/31");
                        tmpactPay.acpPayNo = SyncTablacpPayNo;
                        tmpactPay.acpPayNoPrv = SyncTablacpPayNo;

                        using (actPayDAO apDAO = new actPayDAO())
                        {
                            // The header is saved before its lines are built, still inside the
                            // same transaction.
                            apDAO.Add(tmpactPay);
                            apDAO.Save();
                            apDAO.Dispose();
                        }

                        //2寫入明細檔
                        List<actPayVisa> actpvList = acaDAO.SetActPayVisaData(DBConver.ToShort(tmpDIM["acmYear"]),
                                                         DBConver.ToInt(tmpDIM["acmNo"]),
                                                         DBConver.ToShort(tmpDIM["acpPayYear"]),
                                                         DBConver.ToShort(tmpDIM["acpPayNo"]));
                        // Numbering for lines whose acvSubNo comes back as 0: the first such line
                        // gets 1, the next 2, and so on. Lines with a nonzero acvSubNo keep it.
                        short subid = 1;
                        foreach (var item in NoPrePayGVData)
                        {
                            //審定金額不可大於動支金額
                            if (Math.Abs(DBConver.ToDecimal(item.ReceiptAuditMoney)) > item.acvMoney) 
                            {
                                // A reduction whose absolute value exceeds the row's acvMoney
                                // stops the save; for example, 600 against 500. Because this
                                // returns before tx.Complete, the header saved above is not
                                // committed either.
                                JavaScriptExt.Alert("審定金額不可大於動支金額");
                                return;
                            }

                            // KeyArray is colon-separated. Its eleven positions are, in order,
                            // acmYear, acmNo, acvNo, acmNo1, acvNo1, acmNo2, acvNo2, acmNoPrv,
                            // acpPayYear, acpPayNo and acvSubNo, as the match below shows. A key
                            // that matches no entry leaves actpv null, so the next assignment
                            // throws into the catch block.
                            string[] tmpKeyArray = item.KeyArray.Split(':');
                            actPayVisa actpv = actpvList.Where
                                    (x => x.acmYear == DBConver.ToShort(tmpKeyArray[0]) &&
                                     x.acmNo == DBConver.ToShort(tmpKeyArray[1]) &&
                                     x.acvNo == DBConver.ToShort(tmpKeyArray[2]) &&
                                     x.acmNo1 == DBConver.ToShort(tmpKeyArray[3]) &&
                                     x.acvNo1 == DBConver.ToShort(tmpKeyArray[4]) &&
                                     x.acmNo2 == DBConver.ToShort(tmpKeyArray[5]) &&
                                     x.acvNo2 == DBConver.ToShort(tmpKeyArray[6]) &&
                                     x.acmNoPrv == DBConver.ToShort(tmpKeyArray[7]) &&
                                     x.acpPayYear == DBConver.ToShort(tmpKeyArray[8]) &&
                                     x.acpPayNo == DBConver.ToShort(tmpKeyArray[9]) &&
                                     x.acvSubNo == DBConver.ToShort(tmpKeyArray[10])).FirstOrDefault();

                            actpv.acvMoney = item.ReceiptAuditMoney * UserSavePNFlag; //審核增列為正，審核減列為負
                            actpv.acvAdjustMoney = Math.Abs(DBConver.ToDecimal(item.ReceiptAuditMoney));
                            // The line is moved onto the new pay number and year, and its closing
                            // kind, closing date and both FK_ fields are cleared.
                            actpv.acpPayNo = SyncTablacpPayNo;
                            actpv.acpPayYear = tmpactPay.acpPayYear;
                            actpv.acpPayNoPrv = tmpactPay.acpPayNoPrv;
                            actpv.acvFinalKind = null;
                            actpv.acvFinalDate = null;
                            actpv.FK_VisaNo = 0;
                            actpv.FK_DetailNo = 0;
                            if (actpv.acvSubNo == 0)
                            {
                                actpv.acvSubNo = subid++;
                            }
                        }

                        using (actPayVisaDAO apvDAO = new actPayVisaDAO())
                        {
                            // Every actPayVisa built by SetActPayVisaData whose flag is null or
                            // "0" is inserted, whether or not a grid row matched it. Its flag is
                            // written as null on insert.
                            foreach (var item in actpvList.Where(x => (x.acvPrePayFlag ?? "0") == "0"))
                            {
                                item.acvPrePayFlag = null;
                                apvDAO.Add(item);
                                insList.Add(item);
                            }
                            apvDAO.Save();
                            apvDAO.Dispose();
                        }

                        //並一併將[待轉銷項目]顯示部分也一併寫入明細檔
                        tsbPay tp = new tsbPay();

                        // For option "B" a tsbPay header mirrors the new actPay. Unlike acpMoney,
                        // its tsbMoney totals all grid rows, prepay included. Example: flag-0 rows
                        // of 300 and a flag-1 row of 200 give acpMoney -300 but tsbMoney -500.
                        if (isMinus)
                        {
                            tp.tsbYear = tmpactPay.acmYear;
                            tp.tsbApplyNo = tmpactPay.acmNo;
                            tp.tsbDecideNo = 1;
                            tp.tsbPayYear = tmpactPay.acpPayYear;
                            tp.tsbPayNo = tmpactPay.acpPayNo;
                            // Month and day are split out of the header's acmDate. This method
                            // never sets acmDate, so it holds whatever SetActPayData put there.
                            tp.tspPayMonth = DBConver.ToShort(Convert.ToDateTime(tmpactPay.acmDate).Month);
                            tp.tspPayDay = DBConver.ToShort(Convert.ToDateTime(tmpactPay.acmDate).Day);
                            tp.tsbMarkDate = tmpactPay.acmDate;
                            tp.tsbMarkUnitNo = tmpactPay.acpMarkUnitNo;
                            tp.tsbMarkUserNo = tmpactPay.acpMarkUserNo;
                            tp.tsbMoney = DBConver.ToDecimal(vGvData.Sum(x => x.ReceiptAuditMoney)) * UserSavePNFlag;
                            tp.tsbMemo = tmpactPay.acpMemo;
                            tp.tsbCreateDTime = tmpactPay.acpCreateDTime;
                            tp.tsbCreateUser = tmpactPay.acpCreateUser;
                            tp.tsbModifyDTime = tmpactPay.acpModifyDTime;
                            tp.tsbModifyUser = tmpactPay.acpModifyUser;
                            tp.tsbPassFlag = tmpactPay.acpPassFlag;
                            tp.tsbPassDTime = tmpactPay.acpPassDTime;
                            tp.tsbPassUser = tmpactPay.acpPassUser;
                            tp.tsbProdVisaKind = tmpactPay.acpProdVisaKind;
                            tp.isEtcPayment = tmpactPay.acpEtcPayment;
                            tp.tsbGroupNo = tmpactPay.acpGroupNo;
                            tp.tsbEtcPayWordNum = tmpactPay.acpEtcPayWordNum;
                            tp.tsbIsAudit = "1";

                            // The tsbPay header is saved now. Its detail rows are only collected
                            // in insDtlList and are saved after aggregation at the end of this
                            // branch.
                            using (tsbPayDAO tpDAO = new tsbPayDAO())
                            {
                                tpDAO.Add(tp);
                                tpDAO.Save();
                                tpDAO.Dispose();
                            }

                            // Builds one tsbPayDtl per inserted non-prepay line. The amount goes
                            // to tsbMoney, tsbFee and tsbCash, and tsbPreMoney is 0. acvMoney is
                            // already negative, so Abs followed by the flag keeps it negative:
                            // -300 stays -300.
                            foreach (var item in actpvList.Where(x => (x.acvPrePayFlag ?? "0") == "0"))
                            {
                                tsbPayDtl tpd = new tsbPayDtl();
                                tpd.tsbYear = item.acmYear;
                                tpd.tsbApplyNo = item.acmNo;
                                tpd.tsbDecideNo = 1;
                                tpd.tsbPayYear = item.acpPayYear;
                                tpd.tsbPayNo = DBConver.ToInt(item.acpPayNo);
                                tpd.tsbApplySeq = DBConver.ToInt(item.acvNo);
                                tpd.tsbDecideSeq = item.acmNo2;
                                tpd.tsbPayeeName = tmpDIM["PayName"];
                                tpd.tsbOutlayYear = item.acvOutlayYear;
                                tpd.tsbOutlayCode = item.acvOutlayCode;
                                tpd.tsbBgtSourceCode = item.acvBgtSourceCode;
                                tpd.tsbAccKind = item.acvAccKind ?? "0";
                                tpd.tsbBizCode = item.acvBizCode ?? "";
                                tpd.tsbMoney = Math.Abs(DBConver.ToDecimal(item.acvMoney)) * UserSavePNFlag;
                                tpd.tsbEstimateMoney = 0;
                                tpd.tsbFee = Math.Abs(DBConver.ToDecimal(tpd.tsbMoney)) *UserSavePNFlag;
                                tpd.tsbPreMoney = 0;
                                tpd.tsbCash = Math.Abs(DBConver.ToDecimal(item.acvMoney)) * UserSavePNFlag;
                                tpd.tsbMemo = item.acvMemo;
                                tpd.tsbFinalKind = item.acvFinalKind ?? "0";
                                tpd.tsbFinalDate = item.acvFinalDate;
                                tpd.tsbPlanCode = item.acvPlanCode;
                                tpd.tsbExchMakeDate = item.acvExchMakeDate;
                                tpd.tsbExchPassDate = item.acvExchPassDate;
                                tpd.FK_VisaNo1 = item.FK_VisaNo;
                                tpd.FK_DetailNo1 = item.FK_DetailNo;
                                tpd.tsbBgtDepCode = item.acvBgtDepCode;
                                tpd.tsbPayNoMapping = DBConver.ToInt(item.acpPayNo);

                                insDtlList.Add(tpd);
                            }
                        }


                        //若為代轉銷項目則寫入actPay1和actPayVisa1
                        if (PrePayGVData.Count() > 0)
                        {
                            // Prepay rows are grouped by acmYear, acmNo, acmNo1 (converted to
                            // short), acpPayYear and acpPayNo. Each group becomes one actPay1
                            // whose acpMoney is the group total times the flag, and whose
                            // acpPayNo1, acpPayNoPrv and acpPayYear1 point at the new header.
                            // acmDate joins the group's acmYear plus 1911 with today's month and
                            // day padded to two digits; for example, acmYear 112 on 5 March gives
                            // "2023/03/05".
                            var actp1List = PrePayGVData.GroupBy(x => new { x.acmYear, x.acmNo, acmNo1 = DBConver.ToShort(x.acmNo1), x.acpPayYear, x.acpPayNo }).Select(g => new actPay1()
                            {
                                acmYear = g.Key.acmYear,
                                acmNo = g.Key.acmNo,
                                acmNo1 = g.Key.acmNo1,
                                acpPassFlag = "1",
                                acpUnitPassFlag = "1",
                                acpCreateDTime = System.DateTime.Now,
                                acpCreateUser = this.UserName,
                                acpPayYear = g.Key.acpPayYear,
                                acpPayNo = g.Key.acpPayNo,
                                acpMoney = g.Sum(x => x.ReceiptAuditMoney) * UserSavePNFlag,
                                acpPayNo1= tmpactPay.acpPayNo,
                                acpPayNoPrv = tmpactPay.acpPayNo,
                                acpPayYear1= tmpactPay.acpPayYear,
                                acpMarkDate = DBConver.ToDate(tmpDIM["AcpMarkDate"]),
                                acpPassDate = Convert.ToDateTime((this.DefYear + 1911).ToString() + "/12/31"),
                                acpIsAudit = "1",
                                acpPayMonth = DBConver.ToShort(DateTime.Now.Month),
                                acpPayDay = DBConver.ToShort(DateTime.Now.Day),
                                acpPassDTime = System.DateTime.Now,
                                acpPassUser = Session["default_UserName"].ToString(),
                                acmDate = Convert.ToDateTime((g.Key.acmYear+1911).ToString() + "/"+ System.DateTime.Now.Month.ToString().PadLeft(2,'0') +"/"+ System.DateTime.Now.Day.ToString().PadLeft(2, '0')),
                                acpSubMemo = tmpDIM["SubMemo"],
                                acpMemo = tmpDIM["Memo"]
                            }).ToList();

                            // All actPay1 groups are inserted and saved together before their
                            // lines are processed.
                            using (actPay1DAO apDAO = new actPay1DAO())
                            {
                                foreach (var item in actp1List)
                                {
                                    apDAO.Add(item);
                                }
                                apDAO.Save();
                                apDAO.Dispose();
                            }

                            // The candidate actPayVisa1 rows come from SetActPayVisa1Data, called
                            // with the same four form keys used for the non-prepay lines.
                            List<actPayVisa1> actpv1List = acaDAO.SetActPayVisa1Data(DBConver.ToShort(tmpDIM["acmYear"]),
                                                         DBConver.ToInt(tmpDIM["acmNo"]),
                                                         DBConver.ToShort(tmpDIM["acpPayYear"]),
                                                         DBConver.ToShort(tmpDIM["acpPayNo"]));
                            // Unlike acvSubNo above, acvSubNo1 is reassigned on every matched
                            // prepay line in grid order, starting at 1, whatever value it had
                            // before.
                            short subid1 = 1;
                            foreach (var item in PrePayGVData)
                            {
                                //審定金額不可大於動支金額
                                if (Math.Abs(DBConver.ToDecimal(item.ReceiptAuditMoney)) > item.acvMoney)
                                {
                                    JavaScriptExt.Alert("審定金額不可大於動支金額");
                                    return;
                                }

                                // Matching uses the same eleven-position KeyArray layout as the
                                // non-prepay loop, so an unmatched key throws the same way.
                                string[] tmpKeyArray = item.KeyArray.Split(':');
                                actPayVisa1 actpv = actpv1List.Where
                                        (x => x.acmYear == DBConver.ToShort(tmpKeyArray[0]) &&
                                         x.acmNo == DBConver.ToShort(tmpKeyArray[1]) &&
                                         x.acvNo == DBConver.ToShort(tmpKeyArray[2]) &&
                                         x.acmNo1 == DBConver.ToShort(tmpKeyArray[3]) &&
                                         x.acvNo1 == DBConver.ToShort(tmpKeyArray[4]) &&
                                         x.acmNo2 == DBConver.ToShort(tmpKeyArray[5]) &&
                                         x.acvNo2 == DBConver.ToShort(tmpKeyArray[6]) &&
                                         x.acmNoPrv == DBConver.ToShort(tmpKeyArray[7]) &&
                                         x.acpPayYear == DBConver.ToShort(tmpKeyArray[8]) &&
                                         x.acpPayNo == DBConver.ToShort(tmpKeyArray[9]) &&
                                         x.acvSubNo == DBConver.ToShort(tmpKeyArray[10])).FirstOrDefault();

                                actpv.acvSubNo1 = subid1++;
                                actpv.acvMoney = item.ReceiptAuditMoney * UserSavePNFlag; //審核增列為正，審核減列為負

                                actpv.acvAdjustMoney = Math.Abs(DBConver.ToDecimal(item.ReceiptAuditMoney));
                                // The line is linked to the new header through acpPayNo1 and
                                // acpPayYear1, while its own acpPayNo and acpPayYear are left
                                // unchanged.
                                actpv.acpPayNo1 = tmpactPay.acpPayNo;
                                actpv.acpPayYear1 = tmpactPay.acpPayYear;
                                actpv.acpPayNoPrv = tmpactPay.acpPayNoPrv;
                                actpv.acvFinalKind = "0";
                                actpv.acvFinalDate = null;
                            }

                            using (actPayVisa1DAO apvDAO = new actPayVisa1DAO())
                            {
                                // Inserted entries need flag "1" and a positive acpPayNo1. Lines
                                // stamped above pass when the new pay number is positive; an
                                // unmatched entry passes only if it already carried a positive
                                // value. The flag is written as "0" on insert, and the inserted
                                // rows feed the tsbPayDtl loop below.
                                foreach (var item in actpv1List.Where(x =>x.acvPrePayFlag=="1" && ShareFunc.DBConver.ToShort(x.acpPayNo1) >0))
                                {
                                    item.acvPrePayFlag = "0";
                                    apvDAO.Add(item);
                                    ins1List.Add(item);
                                }
                                apvDAO.Save();
                                apvDAO.Dispose();
                            }

                            if (isMinus)
                            {
                                // Prepay details put the amount in tsbMoney, tsbFee and
                                // tsbPreMoney with tsbCash 0, the reverse of the non-prepay split.
                                // They take the tsbPay header's pay number, but tsbPayYear comes
                                // from the line's own acpPayYear.
                                foreach (var item in ins1List)
                                {
                                    tsbPayDtl tpd = new tsbPayDtl();
                                    tpd.tsbYear = item.acmYear;
                                    tpd.tsbApplyNo = item.acmNo;
                                    tpd.tsbDecideNo = 1;
                                    tpd.tsbPayYear = item.acpPayYear;
                                    tpd.tsbPayNo = tp.tsbPayNo;
                                    tpd.tsbApplySeq = DBConver.ToInt(item.acvNo);
                                    tpd.tsbDecideSeq = item.acmNo2;
                                    tpd.tsbPayeeName = tmpactPay.acpPayName;
                                    tpd.tsbOutlayYear = item.acvOutlayYear;
                                    tpd.tsbOutlayCode = item.acvOutlayCode;
                                    tpd.tsbBgtSourceCode = item.acvBgtSourceCode;
                                    tpd.tsbAccKind = item.acvAccKind ?? "0";
                                    tpd.tsbBizCode = item.acvBizCode ?? "";
                                    tpd.tsbMoney = Math.Abs(DBConver.ToDecimal(item.acvMoney)) * UserSavePNFlag;
                                    tpd.tsbEstimateMoney = 0;
                                    tpd.tsbFee = Math.Abs(DBConver.ToDecimal(item.acvMoney)) * UserSavePNFlag;
                                    tpd.tsbPreMoney = Math.Abs(DBConver.ToDecimal(item.acvMoney)) * UserSavePNFlag;
                                    tpd.tsbCash = 0;
                                    tpd.tsbMemo = item.acvMemo;
                                    tpd.tsbFinalKind = item.acvFinalKind ?? "0";
                                    tpd.tsbFinalDate = item.acvFinalDate;
                                    tpd.tsbPlanCode = item.acvPlanCode;
                                    tpd.tsbExchMakeDate = item.acvExchMakeDate;
                                    tpd.tsbExchPassDate = item.acvExchPassDate;
                                    tpd.FK_VisaNo1 = item.FK_VisaNo;
                                    tpd.FK_DetailNo1 = item.FK_DetailNo;
                                    tpd.tsbBgtDepCode = item.acvBgtDepCode;
                                    tpd.tsbPayNoMapping = tp.tsbPayNo;

                                    insDtlList.Add(tpd);
                                }
                            }
                        }

                        if (isMinus)
                        {
                            // Details from both loops are merged on the seven-part key, and their
                            // amounts are summed with nulls counted as 0. Example: a non-prepay
                            // detail of -300 (cash -300) and a prepay detail of -200 (pre -200)
                            // under one key give money -500, fee -500, pre -200 and cash -300.
                            // Details merge only when all seven key values agree.
                            var tpdList = insDtlList.GroupBy(x => new { x.tsbYear, x.tsbApplyNo, x.tsbDecideNo, x.tsbPayYear, x.tsbPayNo, x.tsbApplySeq, x.tsbDecideSeq }).Select(g => new tsbPayDtl()
                            {
                                tsbYear = g.Key.tsbYear,
                                tsbApplyNo = g.Key.tsbApplyNo,
                                tsbDecideNo = g.Key.tsbDecideNo,
                                tsbPayYear = g.Key.tsbPayYear,
                                tsbPayNo = g.Key.tsbPayNo,
                                tsbApplySeq = g.Key.tsbApplySeq,
                                tsbDecideSeq = g.Key.tsbDecideSeq,

                                tsbMoney = g.Sum(x => (x.tsbMoney == null ? 0 : x.tsbMoney)),
                                tsbEstimateMoney = g.Sum(x => (x.tsbEstimateMoney == null ? 0 : x.tsbEstimateMoney)),
                                tsbFee= g.Sum(x => (x.tsbFee == null ? 0 : x.tsbFee)),
                                tsbPreMoney = g.Sum(x => (x.tsbPreMoney == null ? 0 : x.tsbPreMoney)),
                                tsbCash = g.Sum(x => (x.tsbCash == null ? 0 : x.tsbCash))
                            }).ToList();
                            // Payee name and number come from the tsbDecideDtl row for the merged
                            // key's year, apply number, apply sequence, decide number and decide
                            // sequence. A missing row leaves tmpdd null, and the payee assignments
                            // below then throw into the catch block.
                            tsbDecideDtlDAO tsbDecideDtlDAO = new tsbDecideDtlDAO();
                            using (tsbPayDtlDAO tpdDAO = new tsbPayDtlDAO())
                            {
                                foreach (var tmpinfo in tpdList)
                                {
                                    // The descriptive fields are copied from the first collected
                                    // detail with the same key. Every group was formed from
                                    // insDtlList, so at least one exists.
                                    var tmpExen = insDtlList.Where(x => x.tsbYear == tmpinfo.tsbYear &&
                                                    x.tsbApplyNo == tmpinfo.tsbApplyNo &&
                                                    x.tsbDecideNo == tmpinfo.tsbDecideNo &&
                                                    x.tsbPayYear == tmpinfo.tsbPayYear &&
                                                    x.tsbPayNo == tmpinfo.tsbPayNo &&
                                                    x.tsbApplySeq == tmpinfo.tsbApplySeq &&
                                                    x.tsbDecideSeq == tmpinfo.tsbDecideSeq).FirstOrDefault();

                                    var tmpdd = tsbDecideDtlDAO.getData(DBConver.ToInt(tmpinfo.tsbYear),tmpinfo.tsbApplyNo, tmpinfo.tsbApplySeq,tmpinfo.tsbDecideNo , tmpinfo.tsbDecideSeq);

                                    tmpinfo.tsbOutlayYear = tmpExen.tsbOutlayYear;
                                    tmpinfo.tsbOutlayCode = tmpExen.tsbOutlayCode;
                                    tmpinfo.tsbBgtSourceCode = tmpExen.tsbBgtSourceCode;
                                    tmpinfo.tsbAccKind = tmpExen.tsbAccKind;
                                    tmpinfo.tsbBizCode = tmpExen.tsbBizCode;
                                    tmpinfo.tsbMemo = tmpExen.tsbMemo;
                                    tmpinfo.tsbFinalKind = null;
                                    tmpinfo.tsbFinalDate = null;
                                    tmpinfo.tsbPlanCode = tmpExen.tsbPlanCode;
                                    tmpinfo.tsbExchMakeDate = tmpExen.tsbExchMakeDate;
                                    tmpinfo.tsbExchPassDate = tmpExen.tsbExchPassDate;
                                    tmpinfo.tsbBgtDepCode = tmpExen.tsbBgtDepCode;
                                    tmpinfo.tsbPayNoMapping = tmpExen.tsbPayNoMapping;
                                    tmpinfo.tsbPayeeName = tmpdd.tsbPayeeName;
                                    tmpinfo.tsbPayeeNo = tmpdd.tsbPayeeNo
                                        ;

                                    // The exchange number is set to "000000" and both exchange
                                    // dates to the year end of DefYear, replacing the dates copied
                                    // from tmpExen just above.
                                    tmpinfo.tsbExchNo = "000000";
                                    tmpinfo.tsbExchMakeDate = Convert.ToDateTime((this.DefYear + 1911).ToString() + "/12/31");
                                    tmpinfo.tsbExchPassDate = Convert.ToDateTime((this.DefYear + 1911).ToString() + "/12/31");


                                    // The second exchange set is filled only when the merged
                                    // tsbPreMoney is negative. With the -1 flag, that happens when
                                    // the key includes a nonzero prepay amount.
                                    if (tmpinfo.tsbPreMoney < 0)
                                    {
                                        tmpinfo.tsbExchNo1 = "000000";
                                        tmpinfo.tsbExchMakeDate1 = Convert.ToDateTime((this.DefYear + 1911).ToString() + "/12/31");
                                        tmpinfo.tsbExchPassDate1 = Convert.ToDateTime((this.DefYear + 1911).ToString() + "/12/31");
                                    }
                                    tpdDAO.Add(tmpinfo);
                                }
                                tpdDAO.Save();

                                tpdDAO.Dispose();
                            }
                        }
                    }
                    else if (FormStatus == PageFormStatus.MODIFY)
                    {
                        // MODIFY updates existing rows instead of inserting new ones: the header,
                        // its lines, the tsbPay total, the actPay1 groups and prepay lines and,
                        // for "B", the tsbPayDtl amounts.
                        actReceiptAuditDAO acaDAO = new actReceiptAuditDAO();
                        actPay tmpactPay;

                        using (actPayDAO apDAO = new actPayDAO())
                        {
                            // This getData takes acmNo, acmYear, acpPayNo and acpPayYear in that
                            // order, which differs from SetActPayData. A missing header shows an
                            // alert and returns before Complete, so nothing in the scope is
                            // committed.
                            tmpactPay = apDAO.getData(DBConver.ToInt(tmpDIM["acmNo"]), DBConver.ToShort(tmpDIM["acmYear"])
                                                        , DBConver.ToShort(tmpDIM["acpPayNo"]), DBConver.ToShort(tmpDIM["acpPayYear"]));

                            if (tmpactPay == null)
                            {
                                JavaScriptExt.Alert("找不到實支主檔");
                                return;
                            }

                            tmpactPay.acpPayName = tmpDIM["PayName"];
                            tmpactPay.acpMemo = tmpDIM["Memo"];
                            tmpactPay.acpSubMemo = tmpDIM["SubMemo"];
                            tmpactPay.acpModifyUser = Session["default_UserName"].ToString();
                            tmpactPay.acpModifyDTime = System.DateTime.Now;
                            // The header total is recalculated from the non-prepay rows as in ADD.
                            // The changes are saved through the same DAO instance that loaded the
                            // row.
                            tmpactPay.acpMoney = NoPrePayGVData.Sum(x => x.ReceiptAuditMoney) * UserSavePNFlag;
                            tmpactPay.acpMarkDate = DBConver.ToDate(tmpDIM["AcpMarkDate"]);
                            apDAO.Save();
                            apDAO.Dispose();
                        }

                        using (actPayVisaDAO apvDAO = new actPayVisaDAO())
                        {
                            foreach (var item in NoPrePayGVData)
                            {
                                //審定金額不可大於動支金額
                                if (Math.Abs(DBConver.ToDecimal(item.ReceiptAuditMoney)) > item.acvMoney)
                                {
                                    JavaScriptExt.Alert("審定金額不可大於動支金額");
                                    return;
                                }

                                // KeyArrayEdit carries the stored row's key rather than KeyArray.
                                // getData receives its positions in the order 1, 3, 5, 0, 9, 8, 2,
                                // 4, 6, 10, skipping position 7.
                                string[] tmpKeyArray = item.KeyArrayEdit.Split(':');

                                if (tmpKeyArray.Length > 0)
                                {
                                    actPayVisa vaactpv = apvDAO.getData(
                                        DBConver.ToInt(tmpKeyArray[1])
                                        , DBConver.ToShort(tmpKeyArray[3])
                                        , DBConver.ToShort(tmpKeyArray[5])
                                        , DBConver.ToShort(tmpKeyArray[0])
                                        , DBConver.ToShort(tmpKeyArray[9])
                                        , DBConver.ToShort(tmpKeyArray[8])
                                        , DBConver.ToShort(tmpKeyArray[2])
                                        , DBConver.ToShort(tmpKeyArray[4])
                                        , DBConver.ToShort(tmpKeyArray[6])
                                        , DBConver.ToShort(tmpKeyArray[10])
                                        );

                                    if (tmpactPay != null)
                                    {
                                        // Only the two amount fields change on the loaded line.
                                        // apvDAO.Save after the loop writes them.
                                        vaactpv.acvMoney = item.ReceiptAuditMoney * UserSavePNFlag; //審核增列為正，審核減列為負
                                        vaactpv.acvAdjustMoney = Math.Abs(DBConver.ToDecimal(item.ReceiptAuditMoney));
                                        insList.Add(vaactpv);
                                    }
                                }
                            }
                            apvDAO.Save();
                            apvDAO.Dispose();
                        }

                        if (isMinus)
                        {
                            using (tsbPayDAO tpDAO = new tsbPayDAO())
                            {
                                // The tsbPay header is found by acmYear, acmNo, decide number 1,
                                // pay year and pay number. Its total is recomputed over all grid
                                // rows, prepay included.
                                tsbPay tp = tpDAO.getData(DBConver.ToInt(tmpactPay.acmYear), tmpactPay.acmNo, 1
                                                    , DBConver.ToInt(tmpactPay.acpPayYear), DBConver.ToInt(tmpactPay.acpPayNo));
                                if (tmpactPay == null)
                                {
                                    JavaScriptExt.Alert("找不到實支主檔");
                                    return;
                                }
                                tp.tsbMoney = DBConver.ToDecimal(vGvData.Sum(x => x.ReceiptAuditMoney)) * UserSavePNFlag;
                                tpDAO.Save();
                                tpDAO.Dispose();
                            }
                        }


                        if (PrePayGVData.Count() > 0)
                        {
                            // The groups are built as in ADD, but here they serve only as lookup
                            // keys and amounts, and no actPay1 is inserted.
                            var actp1List = PrePayGVData.GroupBy(x => new { x.acmYear, x.acmNo, acmNo1 = DBConver.ToShort(x.acmNo1), x.acpPayYear, x.acpPayNo }).Select(g => new actPay1()
                            {
                                acmYear = g.Key.acmYear,
                                acmNo = g.Key.acmNo,
                                acmNo1 = g.Key.acmNo1,
                                acpPassFlag = "1",
                                acpUnitPassFlag = "1",
                                acpCreateDTime = System.DateTime.Now,
                                acpCreateUser = this.UserName,
                                acpPayYear = g.Key.acpPayYear,
                                acpPayNo = g.Key.acpPayNo,
                                acpMoney = g.Sum(x => x.ReceiptAuditMoney) * UserSavePNFlag,
                                acpPayNo1 = tmpactPay.acpPayNo,
                                acpPayNoPrv = tmpactPay.acpPayNo,
                                acpPayYear1 = tmpactPay.acpPayYear,
                                acpMarkDate = DBConver.ToDate(tmpDIM["AcpMarkDate"]),
                                acpPassDate = Convert.ToDateTime((this.DefYear + 1911).ToString() + "/12/31"),
                                acpIsAudit = "1",
                                acpSubMemo = tmpDIM["SubMemo"],
                                acpMemo = tmpDIM["Memo"]
                            }).ToList();

                            using (actPay1DAO apDAO = new actPay1DAO())
                            {
                                foreach (var item in actp1List)
                                {
                                    // Each existing actPay1 is fetched with the form's acmNo and
                                    // acmYear, the group's acpPayNo, the header's pay number as
                                    // acpPayNo1, and the group's acpPayYear. Its amount, mark date
                                    // and modify fields are then overwritten.
                                    var actp = apDAO.getData(DBConver.ToInt(tmpDIM["acmNo"]), DBConver.ToShort(tmpDIM["acmYear"]), item.acpPayNo, item.acpPayNo1, item.acpPayYear);
                                    actp.acpMoney = item.acpMoney;
                                    actp.acpMarkDate = DBConver.ToDate(tmpDIM["AcpMarkDate"]);
                                    actp.acpModifyDTime = System.DateTime.Now;
                                    actp.acpModifyUser = Session["default_UserName"].ToString();
                                }
                                apDAO.Save();
                                apDAO.Dispose();
                            }

                            using (actPayVisa1DAO apvDAO = new actPayVisa1DAO())
                            {
                                foreach (var item in PrePayGVData)
                                {
                                    //審定金額不可大於動支金額
                                    if (Math.Abs(DBConver.ToDecimal(item.ReceiptAuditMoney)) > item.acvMoney)
                                    {
                                        JavaScriptExt.Alert("審定金額不可大於動支金額");
                                        return;
                                    }

                                    // Prepay KeyArrayEdit has thirteen positions: 11 is acpPayNo1
                                    // and 12 is acvSubNo1. Both are passed to the twelve-argument
                                    // getData along with the usual positions.
                                    string[] tmpKeyArray = item.KeyArrayEdit.Split(':');

                                    if (tmpKeyArray.Length > 0)
                                    {
                                        actPayVisa1 vaactpv = apvDAO.getData(
                                            DBConver.ToInt(tmpKeyArray[1])
                                            , DBConver.ToShort(tmpKeyArray[3])
                                            , DBConver.ToShort(tmpKeyArray[5])
                                            , DBConver.ToShort(tmpKeyArray[0])
                                            , DBConver.ToShort(tmpKeyArray[9])
                                            , DBConver.ToShort(tmpKeyArray[11])
                                            , DBConver.ToShort(tmpKeyArray[8])
                                            , DBConver.ToShort(tmpKeyArray[2])
                                            , DBConver.ToShort(tmpKeyArray[4])
                                            , DBConver.ToShort(tmpKeyArray[6])
                                            , DBConver.ToShort(tmpKeyArray[10])
                                            , DBConver.ToShort(tmpKeyArray[12])
                                            );

                                        if (tmpactPay != null)
                                        {
                                            vaactpv.acvMoney = item.ReceiptAuditMoney * UserSavePNFlag; //審核增列為正，審核減列為負
                                            vaactpv.acvAdjustMoney = Math.Abs(DBConver.ToDecimal(item.ReceiptAuditMoney));
                                            ins1List.Add(vaactpv);
                                        }
                                    }
                                }
                                apvDAO.Save();
                                apvDAO.Dispose();
                            }
                        }

                        if (isMinus)
                        {
                            // Details are recomputed from the grid rather than merged from
                            // collected rows. Rows are grouped by acmYear, acmNo, acvNo and
                            // acmNo2, pay year and number come from the form, and cash is money
                            // minus the prepay part. Example: 300 on a flag-0 row and 200 on a
                            // flag-1 row give money -500, pre -200 and cash -300, the same figures
                            // ADD would produce.
                            var tpdList = vGvData.GroupBy(x => new { x.acmYear, x.acmNo, x.acvNo, x.acmNo2 }).Select(g => new tsbPayDtl()
                            {
                                tsbYear= g.Key.acmYear,
                                tsbApplyNo= g.Key.acmNo,
                                tsbDecideNo= 1,
                                tsbPayYear= DBConver.ToShort(tmpDIM["acpPayYear"]),
                                tsbPayNo= DBConver.ToShort(tmpDIM["acpPayNo"]),
                                tsbApplySeq= DBConver.ToInt(g.Key.acvNo),
                                tsbDecideSeq= g.Key.acmNo2,

                                tsbMoney = g.Sum(x=>(x.ReceiptAuditMoney == null ? 0 : x.ReceiptAuditMoney)) * UserSavePNFlag,
                                tsbEstimateMoney = 0,
                                tsbFee = g.Sum(x=>(x.ReceiptAuditMoney == null ? 0 : x.ReceiptAuditMoney)) * UserSavePNFlag,
                                tsbPreMoney = g.Where(y=>y.acvPrePayFlag=="1").Sum(x => (x.ReceiptAuditMoney == null ? 0 : x.ReceiptAuditMoney)) * UserSavePNFlag,
                                tsbCash = g.Sum(x => (x.ReceiptAuditMoney == null ? 0 : x.ReceiptAuditMoney)) * UserSavePNFlag- 
                                g.Where(y => y.acvPrePayFlag == "1").Sum(x => (x.ReceiptAuditMoney == null ? 0 : x.ReceiptAuditMoney)) * UserSavePNFlag
                            }).ToList();
                            using (tsbPayDtlDAO tpdDAO = new tsbPayDtlDAO())
                            {
                                foreach (var tmpinfo in tpdList)
                                {
                                    // The existing detail is fetched by year, apply number, apply
                                    // sequence, decide number, decide sequence, pay year and pay
                                    // number. Only its five amount fields are overwritten.
                                    var tmpdtl = tpdDAO.getData(tmpinfo.tsbYear, tmpinfo.tsbApplyNo, tmpinfo.tsbApplySeq, tmpinfo.tsbDecideNo,
                                        tmpinfo.tsbDecideSeq, tmpinfo.tsbPayYear, tmpinfo.tsbPayNo);
                                    tmpdtl.tsbMoney = tmpinfo.tsbMoney;
                                    tmpdtl.tsbEstimateMoney = tmpinfo.tsbEstimateMoney;
                                    tmpdtl.tsbFee = tmpinfo.tsbFee;
                                    tmpdtl.tsbPreMoney = tmpinfo.tsbPreMoney;
                                    tmpdtl.tsbCash = tmpinfo.tsbCash;
                                }
                                
                                tpdDAO.Save();

                                tpdDAO.Dispose();
                            }
                        }
                    }
                    // Complete marks the scope for commit, which happens when the using block
                    // disposes it. The script then calls parent.closeDlgAndRefresh with the
                    // success message and 'btnPage'.
                    tx.Complete();
                    string result = @"
                    <script>
                    parent.closeDlgAndRefresh('儲存成功', 'btnPage');
                    </script>";
                    Response.Write(result);
                    Response.End();
                }
                catch (Exception ex)
                {
                    // An exception inside the try skips Complete, so the scope is disposed without
                    // committing, and ShowErrorMsg reports the error under the save label.
                    ShowErrorMsg("儲存", ex);
                }
            }
        }

        /// <summary>
        /// Deletes the header, its lines, the prepay groups and lines, and for option "B" the
        /// tsbPay header and matching details, all inside one TransactionScope. The deleted line
        /// objects are kept in delList and del1List so the tsbPayDtl keys can be rebuilt from them
        /// after their own rows are removed.
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            using (TransactionScope tx = new TransactionScope())
            {
                try
                {
                    List<actReceiptAuditDAO.ModifyGVShowView> vGvData = ViewState["GViewData"] as List<actReceiptAuditDAO.ModifyGVShowView>;
                    // These are lazy Where queries over the ViewState list, so they are re-run
                    // each time they are counted or enumerated.
                    IEnumerable<actReceiptAuditDAO.ModifyGVShowView> NoPrePayGVData = vGvData.Where(x => (x.acvPrePayFlag ?? "0") == "0");
                    IEnumerable<actReceiptAuditDAO.ModifyGVShowView> PrePayGVData = vGvData.Where(x => (x.acvPrePayFlag ?? "0") == "1");
                    Dictionary<string, string> tmpDIM = new Dictionary<string, string>();
                    WebControlExt.GetControlsValue(FormView1, tmpDIM);
                    bool isMinus = HidacmKidNumOption.Value.Equals("B");
                    List<actPayVisa> delList = new List<actPayVisa>();
                    List<actPayVisa1> del1List = new List<actPayVisa1>();
                    actPay tmpactPay;

                    using (actPayDAO apDAO = new actPayDAO())
                    {
                        // The header is found with the same key order as in MODIFY and deleted
                        // first.
                        tmpactPay = apDAO.getData(DBConver.ToInt(tmpDIM["acmNo"]), DBConver.ToShort(tmpDIM["acmYear"])
                                                    , DBConver.ToShort(tmpDIM["acpPayNo"]), DBConver.ToShort(tmpDIM["acpPayYear"]));
                        apDAO.Del(tmpactPay);
                        apDAO.Save();
                        apDAO.Dispose();
                    }
                    using (actPayVisaDAO apvDAO = new actPayVisaDAO())
                    {
                        foreach (var item in NoPrePayGVData)
                        {
                            string[] tmpKeyArray = item.KeyArrayEdit.Split(':');

                            if (tmpKeyArray.Length > 0)
                            {
                                actPayVisa vaactpv = apvDAO.getData(
                                    DBConver.ToInt(tmpKeyArray[1])
                                    , DBConver.ToShort(tmpKeyArray[3])
                                    , DBConver.ToShort(tmpKeyArray[5])
                                    , DBConver.ToShort(tmpKeyArray[0])
                                    , DBConver.ToShort(tmpKeyArray[9])
                                    , DBConver.ToShort(tmpKeyArray[8])
                                    , DBConver.ToShort(tmpKeyArray[2])
                                    , DBConver.ToShort(tmpKeyArray[4])
                                    , DBConver.ToShort(tmpKeyArray[6])
                                    , DBConver.ToShort(tmpKeyArray[10])
                                    );
                                // The fetched line is recorded before deletion because its
                                // acmYear, acmNo, acvNo, acmNo2, acpPayYear and acpPayNo later
                                // locate its tsbPayDtl.
                                delList.Add(vaactpv);
                                apvDAO.Del(vaactpv);
                            }
                        }
                        apvDAO.Save();
                        apvDAO.Dispose();
                    }
                    

                    if (PrePayGVData.Count() > 0)
                    {
                        using (actPay1DAO apDAO = new actPay1DAO())
                        {
                            // Only prepay rows with a non-empty KeyArrayEdit are grouped, and the
                            // group key includes KeyArrayEdit itself, so rows with different edit
                            // keys form separate groups. acpPayNo1 is read from position 11 of
                            // that key, and groups whose actPay1 is not found are skipped.
                            var actp1List = PrePayGVData.Where(x=>(x.KeyArrayEdit??"").Length>0).GroupBy(x => new { x.acmYear, x.acmNo, acmNo1 = DBConver.ToShort(x.acmNo1), x.acpPayYear, x.acpPayNo,x.KeyArrayEdit }).Select(g => new actPay1()
                            {
                                acmYear = g.Key.acmYear,
                                acmNo = g.Key.acmNo,
                                acmNo1 = g.Key.acmNo1,
                                acpPayYear = g.Key.acpPayYear,
                                acpPayNo = g.Key.acpPayNo,
                                acpMoney = g.Sum(x => x.ReceiptAuditMoney),
                                acpIsAudit = "1",
                                acpPayNoPrv = tmpactPay.acpPayNo,
                                acpPayNo1 = DBConver.ToShort(g.Key.KeyArrayEdit.Split(':')[11])
                            }).ToList();

                            foreach (var item in actp1List)
                            {
                                var actp = apDAO.getData(item.acmNo, item.acmYear, item.acpPayNo, item.acpPayNo1, item.acpPayYear);
                                if (actp != null)
                                    apDAO.Del(actp);
                            }
                            apDAO.Save();
                            apDAO.Dispose();
                        }

                        using (actPayVisa1DAO apvDAO = new actPayVisa1DAO())
                        {
                            foreach (var item in PrePayGVData)
                            {
                                // Every prepay row is visited here, not only those kept by the
                                // grouping filter above. Each line is fetched by its
                                // thirteen-position key and deleted.
                                string[] tmpKeyArray = item.KeyArrayEdit.Split(':');

                                if (tmpKeyArray.Length > 0)
                                {
                                    actPayVisa1 vaactpv = apvDAO.getData(
                                        DBConver.ToInt(tmpKeyArray[1])
                                        , DBConver.ToShort(tmpKeyArray[3])
                                        , DBConver.ToShort(tmpKeyArray[5])
                                        , DBConver.ToShort(tmpKeyArray[0])
                                        , DBConver.ToShort(tmpKeyArray[9]) //acpPayNo
                                        , DBConver.ToShort(tmpKeyArray[11]) //acpPayNo1
                                        , DBConver.ToShort(tmpKeyArray[8])//acpPayYear
                                        , DBConver.ToShort(tmpKeyArray[2]) //acvNo
                                        , DBConver.ToShort(tmpKeyArray[4]) //acvNo1
                                        , DBConver.ToShort(tmpKeyArray[6]) //acvNo2
                                        , DBConver.ToShort(tmpKeyArray[10])//acvSubNo
                                        , DBConver.ToShort(tmpKeyArray[12])//acvSubNo1
                                        );
                                    // The prepay line is recorded so its tsbPayDtl can be found
                                    // through acpPayNo1 below.
                                    del1List.Add(vaactpv);
                                    apvDAO.Del(vaactpv);
                                }
                            }
                            apvDAO.Save();
                            apvDAO.Dispose();
                        }
                    }

                    if (isMinus)
                    {
                        using (tsbPayDAO tpDAO = new tsbPayDAO())
                        {
                            // For option "B" the tsbPay header is located the same way as in
                            // MODIFY and then removed.
                            tsbPay tp = tpDAO.getData(DBConver.ToInt(tmpactPay.acmYear), tmpactPay.acmNo, 1
                                                , DBConver.ToInt(tmpactPay.acpPayYear), DBConver.ToInt(tmpactPay.acpPayNo));
                            if (tmpactPay == null)
                            {
                                JavaScriptExt.Alert("找不到實支主檔");
                                return;
                            }
                            tpDAO.Del(tp);
                            tpDAO.Save();
                            tpDAO.Dispose();
                        }

                        using (tsbPayDtlDAO tpdDAO = new tsbPayDtlDAO())
                        {
                            foreach (var item in delList)
                            {
                                // Details are looked up with the deleted line's acvNo as apply
                                // sequence and acmNo2 as decide sequence, under decide number 1.
                                // Keys with no detail are skipped.
                                tsbPayDtl tpd = tpdDAO.getData(item.acmYear, item.acmNo, item.acvNo, 1, item.acmNo2, item.acpPayYear, item.acpPayNo);
                                if (tpd != null)
                                    tpdDAO.Del(tpd);
                            }

                            foreach (var item in del1List)
                            {
                                // Prepay lines use acpPayNo1 as the pay number, matching the
                                // tsbPay pay number their details were written under in ADD.
                                tsbPayDtl tpd = tpdDAO.getData(item.acmYear, item.acmNo, item.acvNo, 1, item.acmNo2, item.acpPayYear, item.acpPayNo1);
                                if (tpd != null)
                                    tpdDAO.Del(tpd);
                            }
                            tpdDAO.Save();
                            tpdDAO.Dispose();
                        }
                    }

                    // As in save, the success script is written only after Complete. Any exception
                    // goes to ShowErrorMsg under the delete label instead.
                    tx.Complete();
                    string result = @"
<script>
parent.closeDlgAndRefresh('刪除成功', 'btnPage');
</script>";
                    Response.Write(result);
                    Response.End();
                }
                catch (Exception ex)
                {
                    ShowErrorMsg("刪除", ex);
                }
            }
        }

        /// <summary>
        /// Rebinds the grid from the line list in ViewState without changing it.
        /// </summary>
        protected void btnAddDtl_Click(object sender, EventArgs e)
        {
            List<actReceiptAuditDAO.ModifyGVShowView> tsbViewList = (List<actReceiptAuditDAO.ModifyGVShowView>)ViewState["GViewData"];
            ViewState["GViewData"] = tsbViewList;
            GridView1.DataSource = tsbViewList;
            GridView1.DataBind();
        }
        /// <summary>
        /// Applies the amount typed in txtReceiptAuditMoney to the line whose KeyArray equals the
        /// trimmed txtKeyArray. It then stores the list back in ViewState, rebinds the grid and
        /// refreshes lblAcpMoneyALL, which btnSave_Click checks.
        /// </summary>
        protected void btnModifyDtl_Click(object sender, EventArgs e)
        {
            List<actReceiptAuditDAO.ModifyGVShowView> vGvData = (List<actReceiptAuditDAO.ModifyGVShowView>)ViewState["GViewData"];
            if (vGvData!=null && vGvData.Count>0)
            {
                // The lookup uses the exact KeyArray text, and only the first match is edited.
                var TmpGVData = vGvData.Where(x => x.KeyArray == txtKeyArray.Text.Trim()).FirstOrDefault();

                if (TmpGVData == null)
                {
                    JavaScriptExt.Alert("尚未選擇要修改的項目！");
                    return;
                }
                else
                {
                    // Zero is accepted and negatives are rejected. btnSave_Click applies the sign
                    // later, so reductions are entered here as positive numbers.
                    decimal tmpReceiptAuditMoney = DBConver.ToDecimal(txtReceiptAuditMoney.Text);
                    if(tmpReceiptAuditMoney<0)
                    {
                        JavaScriptExt.Alert("減列金額不可輸入負值");
                        return;
                    }
                    else
                    {
                        // The row object is changed in place, and storing the list again keeps
                        // ViewState holding the edited version. Example: lines of 300 and 200 set
                        // the label to their sum, 500, formatted by DBConver.ToMoney.
                        TmpGVData.ReceiptAuditMoney = tmpReceiptAuditMoney;
                        ViewState["GViewData"] = vGvData;
                        GridView1.DataSource = vGvData;
                        GridView1.DataBind();
                        (FormView1.FindControl("lblAcpMoneyALL") as Label).Text = DBConver.ToMoney(vGvData.Sum(x=>x.ReceiptAuditMoney));
                    }
                }
            }
            else
            {
                JavaScriptExt.Alert("尚未點選要修改的核定明細！");
                return;
            }
        }

        protected void btnDeleteDtl_Click(object sender, EventArgs e)
        {

        }
    }
}
