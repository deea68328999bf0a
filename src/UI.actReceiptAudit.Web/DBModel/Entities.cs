/*
 * Plain data classes, one per table, whose property names are used as the column names. acm is the
 * commitment, and every other class carries its acmYear and acmNo, or in the tsb classes
 * tsbApplyNo, as the link back to it. actPayVisa1 inherits every actPayVisa property, so
 * reflection over it, as in DBFunc.ModelToDT, also yields the base-class columns. A nullable
 * property stands for a column that may be NULL.
 */
using System;

namespace DBModel
{
    /// <summary>動支主檔</summary>
    public class acm
    {
        /// <summary>
        /// Year in the Republic calendar. The tests use 115, which matches the sign-in stub's
        /// calendar year minus 1911.
        /// </summary>
        public short acmYear { get; set; }
        public int acmNo { get; set; }
        /// <summary>
        /// Modify.aspx receives this kind as the acmKidNumOption query value. In the tests a kind B
        /// save also writes actPay1, actPayVisa1 and the tsb tables, while kind A writes only
        /// actPay and actPayVisa.
        /// </summary>
        public string acmKidNum { get; set; }
        /// <summary>
        /// Holds text such as 府財字第001號. The list page's search matches part of it, so "003" finds
        /// 府財字第003號.
        /// </summary>
        public string acmWordNum { get; set; }
        /// <summary>
        /// The list page's memo search also matches on part of the text, so "郵資" finds the row
        /// whose memo contains it.
        /// </summary>
        public string acmMemo { get; set; }
        public DateTime? acmDate { get; set; }
    }

    /// <summary>選單，MenuMode 為「名稱=值;」</summary>
    public class sysMenuBase
    {
        public string MenuID { get; set; }
        public string MenuName { get; set; }
        public string MenuMode { get; set; }
    }

    /// <summary>實支主檔</summary>
    public class actPay
    {
        /// <summary>
        /// acmYear and acmNo tie the row to its acm. acpPayYear and acpPayNo number the payment
        /// under it, and an audit saved for acm 2 gets acpPayNo 2 in the tests.
        /// </summary>
        public short acmYear { get; set; }
        public int acmNo { get; set; }
        public short acpPayYear { get; set; }
        public short acpPayNo { get; set; }
        /// <summary>
        /// The Keys JSON sent to Modify.aspx carries acpPayNoPrv. It is 0 when adding, and 2 when
        /// opening the sample audit whose acpPayNo is 2.
        /// </summary>
        public short acpPayNoPrv { get; set; }
        public DateTime? acmDate { get; set; }
        public string acpPayName { get; set; }
        public string acpMemo { get; set; }
        public string acpSubMemo { get; set; }
        /// <summary>
        /// An audit reduction is stored as a negative amount, so a 300 reduction is saved as -300.
        /// </summary>
        public decimal? acpMoney { get; set; }
        /// <summary>
        /// Saving is refused when no mark date is posted.
        /// </summary>
        public DateTime? acpMarkDate { get; set; }
        public string acpMarkUnitNo { get; set; }
        public string acpMarkUserNo { get; set; }
        public DateTime? acpCreateDTime { get; set; }
        public string acpCreateUser { get; set; }
        public DateTime? acpModifyDTime { get; set; }
        public string acpModifyUser { get; set; }
        /// <summary>
        /// Pass flag, date, time and user go together as the pass record.
        /// </summary>
        public string acpPassFlag { get; set; }
        public DateTime? acpPassDate { get; set; }
        public DateTime? acpPassDTime { get; set; }
        public string acpPassUser { get; set; }
        public string acpProdVisaKind { get; set; }
        public string acpEtcPayment { get; set; }
        public string acpGroupNo { get; set; }
        public string acpEtcPayWordNum { get; set; }
    }

    /// <summary>實支明細</summary>
    public class actPayVisa
    {
        public short acmYear { get; set; }
        public int acmNo { get; set; }
        /// <summary>
        /// acvNo numbers this line within its acm. The numbered acmNo1/acvNo1 and acmNo2/acvNo2
        /// pairs are kept as they stand.
        /// </summary>
        public short acvNo { get; set; }
        public short acmNo1 { get; set; }
        public short acvNo1 { get; set; }
        public short acmNo2 { get; set; }
        public short acvNo2 { get; set; }
        public short acmNoPrv { get; set; }
        public short acpPayYear { get; set; }
        public short acpPayNo { get; set; }
        public short acvSubNo { get; set; }
        /// <summary>
        /// Nullable here, while actPay's acpPayNoPrv is not.
        /// </summary>
        public short? acpPayNoPrv { get; set; }
        public string acvPrePayFlag { get; set; }
        /// <summary>
        /// For an audit line, acvMoney holds the negated reduction and acvAdjustMoney the positive
        /// one, for example -300 and 300 after a 300 reduction.
        /// </summary>
        public decimal? acvMoney { get; set; }
        public decimal? acvAdjustMoney { get; set; }
        public string acvMemo { get; set; }
        /// <summary>
        /// The outlay, budget source, department, account kind, business and plan codes share their
        /// suffixes with tsbPayDtl's tsb-prefixed codes.
        /// </summary>
        public short? acvOutlayYear { get; set; }
        public string acvOutlayCode { get; set; }
        public string acvBgtSourceCode { get; set; }
        public string acvBgtDepCode { get; set; }
        public string acvAccKind { get; set; }
        public string acvBizCode { get; set; }
        public string acvPlanCode { get; set; }
        public string acvFinalKind { get; set; }
        public DateTime? acvFinalDate { get; set; }
        public DateTime? acvExchMakeDate { get; set; }
        public DateTime? acvExchPassDate { get; set; }
        /// <summary>
        /// Nullable foreign numbers that stay NULL when no link exists.
        /// </summary>
        public int? FK_VisaNo { get; set; }
        public int? FK_DetailNo { get; set; }
    }

    /// <summary>預付轉銷主檔</summary>
    public class actPay1
    {
        public short acmYear { get; set; }
        public int acmNo { get; set; }
        /// <summary>
        /// acpPayNo points to the prepaid payment and acpPayNo1 to the audit that reverses it. In
        /// the tests, reducing a prepayment line of acm 11 writes acpPayNo 1 with acpPayNo1 2.
        /// </summary>
        public short acmNo1 { get; set; }
        public short acpPayYear { get; set; }
        public short acpPayNo { get; set; }
        public short acpPayNo1 { get; set; }
        public short acpPayYear1 { get; set; }
        public short acpPayNoPrv { get; set; }
        public DateTime? acmDate { get; set; }
        public string acpMemo { get; set; }
        public string acpSubMemo { get; set; }
        /// <summary>
        /// Negative like actPay.acpMoney, so a 60 reduction of a prepayment line gives -60.
        /// </summary>
        public decimal? acpMoney { get; set; }
        public short? acpPayMonth { get; set; }
        public short? acpPayDay { get; set; }
        public DateTime? acpMarkDate { get; set; }
        public string acpIsAudit { get; set; }
        public string acpPassFlag { get; set; }
        public string acpUnitPassFlag { get; set; }
        public DateTime? acpPassDate { get; set; }
        public DateTime? acpPassDTime { get; set; }
        public string acpPassUser { get; set; }
        public DateTime? acpCreateDTime { get; set; }
        public string acpCreateUser { get; set; }
        public DateTime? acpModifyDTime { get; set; }
        public string acpModifyUser { get; set; }
    }

    /// <summary>預付轉銷明細</summary>
    public class actPayVisa1 : actPayVisa
    {
        /// <summary>
        /// Adds to the inherited actPayVisa keys the second payment number, year and sub number
        /// that match actPay1's acpPayNo1 and acpPayYear1.
        /// </summary>
        public short acpPayNo1 { get; set; }
        public short acpPayYear1 { get; set; }
        public short acvSubNo1 { get; set; }
    }

    /// <summary>支付主檔</summary>
    public class tsbPay
    {
        /// <summary>
        /// Its keys are int, unlike the short keys of the act classes. In the tests tsbApplyNo
        /// equals the acm's acmNo and tsbPayNo equals the audit's acpPayNo.
        /// </summary>
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbPayYear { get; set; }
        public int tsbPayNo { get; set; }
        public short? tspPayMonth { get; set; }
        public short? tspPayDay { get; set; }
        public DateTime? tsbMarkDate { get; set; }
        public string tsbMarkUnitNo { get; set; }
        public string tsbMarkUserNo { get; set; }
        /// <summary>
        /// Holds the sum of all audited lines of both kinds, so a 100 line plus a 60 prepayment
        /// line gives -160.
        /// </summary>
        public decimal? tsbMoney { get; set; }
        public string tsbMemo { get; set; }
        public DateTime? tsbCreateDTime { get; set; }
        public string tsbCreateUser { get; set; }
        public DateTime? tsbModifyDTime { get; set; }
        public string tsbModifyUser { get; set; }
        public string tsbPassFlag { get; set; }
        public DateTime? tsbPassDTime { get; set; }
        public string tsbPassUser { get; set; }
        public string tsbProdVisaKind { get; set; }
        public string isEtcPayment { get; set; }
        public string tsbGroupNo { get; set; }
        public string tsbEtcPayWordNum { get; set; }
        public string tsbIsAudit { get; set; }
    }

    /// <summary>支付明細</summary>
    public class tsbPayDtl
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        /// <summary>
        /// Orders the detail lines. The tests read the amounts by tsbApplySeq, with one row per
        /// audited line.
        /// </summary>
        public int tsbApplySeq { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbDecideSeq { get; set; }
        public int tsbPayYear { get; set; }
        public int tsbPayNo { get; set; }
        public string tsbPayeeNo { get; set; }
        public string tsbPayeeName { get; set; }
        public short? tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbBgtSourceCode { get; set; }
        public string tsbBgtDepCode { get; set; }
        public string tsbAccKind { get; set; }
        public string tsbBizCode { get; set; }
        public string tsbPlanCode { get; set; }
        /// <summary>
        /// The negated reduction of that one line, for example -100 for the first line and -60 for
        /// the second.
        /// </summary>
        public decimal? tsbMoney { get; set; }
        public decimal? tsbEstimateMoney { get; set; }
        public decimal? tsbFee { get; set; }
        public decimal? tsbPreMoney { get; set; }
        public decimal? tsbCash { get; set; }
        public string tsbMemo { get; set; }
        public string tsbFinalKind { get; set; }
        public DateTime? tsbFinalDate { get; set; }
        public string tsbExchNo { get; set; }
        public DateTime? tsbExchMakeDate { get; set; }
        public DateTime? tsbExchPassDate { get; set; }
        public string tsbExchNo1 { get; set; }
        public DateTime? tsbExchMakeDate1 { get; set; }
        public DateTime? tsbExchPassDate1 { get; set; }
        public int? FK_VisaNo1 { get; set; }
        public int? FK_DetailNo1 { get; set; }
        public int? tsbPayNoMapping { get; set; }
    }

    /// <summary>核定明細(受款人)</summary>
    public class tsbDecideDtl
    {
        /// <summary>
        /// Has the same first five key names as tsbPayDtl, and the same payee number and name
        /// properties.
        /// </summary>
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbApplySeq { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbDecideSeq { get; set; }
        public string tsbPayeeNo { get; set; }
        public string tsbPayeeName { get; set; }
    }
}
