/*
 * Reads audit reductions, which are actPay rows with a negative amount, and builds the list and
 * edit views for them. The list query pages through acm records of one kind that have paid detail
 * lines and left-joins any reductions. The edit views find the reduction with getAudit. With no
 * reduction they fall back to an unsaved actPay and the record's paid lines at 0. Otherwise they
 * show the reduction's own actPayVisa and actPayVisa1 rows, with each line's paid ceiling summed
 * from PaidLines. The Set… methods build unsaved rows for a page to fill and add through this DAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBModel;
using Microsoft.EntityFrameworkCore;

namespace ShareTable.DAO
{
    /// <summary>審定減列：實支金額為負的 actPay 及其明細</summary>
    public class actReceiptAuditDAO : BaseDAO<actPay>
    {
        /// <summary>Default 的列，JSON 即 Modify 的 Keys</summary>
        [Serializable]
        public class actReceiptAudit
        {
            public short acmYear { get; set; }
            public int acmNo { get; set; }
            public short acmNoPrv { get; set; }
            public string acmWordNum { get; set; }
            public string acmMemo { get; set; }
            public short acpPayYear { get; set; }
            public short acpPayNoPrv { get; set; }
            public decimal? AuditMoney { get; set; }
        }

        [Serializable]
        public class ModifyFVShowView
        {
            public short acmYear { get; set; }
            public int acmNo { get; set; }
            public string acmWordNum { get; set; }
            public string acmMemo { get; set; }
            public short acpPayYear { get; set; }
            public short acpPayNo { get; set; }
            public string PayName { get; set; }
            public string Memo { get; set; }
            public string SubMemo { get; set; }
            public string AcpMarkDate { get; set; }
            public decimal? AcpMoneyALL { get; set; }
        }

        [Serializable]
        public class ModifyGVShowView
        {
            public short acmYear { get; set; }
            public int acmNo { get; set; }
            public short acvNo { get; set; }
            public short acmNo1 { get; set; }
            public short acmNo2 { get; set; }
            public short acpPayYear { get; set; }
            public short acpPayNo { get; set; }
            public string acvPrePayFlag { get; set; }
            public string acvMemo { get; set; }
            /// <summary>動支金額，減列不可大於此數</summary>
            public decimal? acvMoney { get; set; }
            public decimal? ReceiptAuditMoney { get; set; }
            public string KeyArray { get; set; }
            public string KeyArrayEdit { get; set; }
        }

        /// <summary>
        /// Returns one page of rows and sets total to the count of all matching rows before paging.
        /// </summary>
        public List<actReceiptAudit> get_Default_actReceiptAudit_GVData(Dictionary<string, string> SearchValue, string acmKidNumOption, int PageIndex, int PageSize, ref int total)
        {
            // A search key that is missing or empty leaves its filter off.
            string wordNum, memo;
            SearchValue.TryGetValue("acmWordNum", out wordNum);
            SearchValue.TryGetValue("acmMemo", out memo);
            // Keeps acm records of the chosen kind that have at least one positive actPayVisa
            // line. DefaultIfEmpty makes this a left join, so a record with no reduction still
            // yields one row.
            var q = from a in db.acm
                    where a.acmKidNum == acmKidNumOption
                       && db.actPayVisa.Any(v => v.acmYear == a.acmYear && v.acmNo == a.acmNo && v.acvMoney > 0)
                       && (string.IsNullOrEmpty(wordNum) || a.acmWordNum.Contains(wordNum))
                       && (string.IsNullOrEmpty(memo) || a.acmMemo.Contains(memo))
                    from p in db.actPay.Where(p => p.acmYear == a.acmYear && p.acmNo == a.acmNo && p.acpMoney < 0).DefaultIfEmpty()
                    orderby a.acmYear, a.acmNo, p.acpPayNoPrv
                    select new actReceiptAudit
                    {
                        // Runs as SQL, so a record with no reduction gets pay year and number 0
                        // and a null AuditMoney. A reduction of -500 shows as 500.
                        acmYear = a.acmYear,
                        acmNo = a.acmNo,
                        acmWordNum = a.acmWordNum,
                        acmMemo = a.acmMemo,
                        acpPayYear = p == null ? (short)0 : p.acpPayYear,
                        acpPayNoPrv = p == null ? (short)0 : p.acpPayNoPrv,
                        AuditMoney = -p.acpMoney
                    };
            // PageIndex is zero-based. PageIndex 2 with PageSize 10 skips 20 rows and returns rows
            // 21 to 30.
            total = q.Count();
            return q.Skip(PageIndex * PageSize).Take(PageSize).ToList();
        }

        /// <summary>
        /// Matches on acpPayNoPrv and not acpPayNo, and only negative amounts count, so a positive
        /// payment with the same numbers is never returned.
        /// </summary>
        private actPay getAudit(short acmYear, int acmNo, short acpPayYear, short acpPayNoPrv)
            => db.actPay.FirstOrDefault(p => p.acmYear == acmYear && p.acmNo == acmNo && p.acpPayYear == acpPayYear && p.acpPayNoPrv == acpPayNoPrv && p.acpMoney < 0);

        public ModifyFVShowView get_Modify_actReceiptAudit_FVData(short acmYear, int acmNo, short acmNoPrv, short acpPayYear, short acpPayNoPrv)
        {
            var a = db.acm.Find(acmYear, acmNo);
            // With no reduction, it falls back to an unsaved actPay with pay year acmYear and
            // number 0, so the form shows empty payment fields.
            var p = getAudit(acmYear, acmNo, acpPayYear, acpPayNoPrv) ?? SetActPayData(acmYear, acmNo, acmYear, 0);
            // The "/" in the date format becomes the current culture's date separator. AcpMoneyALL
            // adds up the grid's reduction amounts, skipping nulls, so a new reduction totals 0.
            return new ModifyFVShowView
            {
                acmYear = acmYear,
                acmNo = acmNo,
                acmWordNum = a.acmWordNum,
                acmMemo = a.acmMemo,
                acpPayYear = p.acpPayYear,
                acpPayNo = p.acpPayNo,
                PayName = p.acpPayName,
                Memo = p.acpMemo,
                SubMemo = p.acpSubMemo,
                AcpMarkDate = p.acpMarkDate?.ToString("yyyy/MM/dd"),
                AcpMoneyALL = get_Modify_actReceiptAudit_GVData(acmYear, acmNo, acmNoPrv, acpPayYear, acpPayNoPrv).Sum(x => x.ReceiptAuditMoney)
            };
        }

        /// <summary>新增時為該動支的實支明細(減列 0)；否則為該審定減列的明細</summary>
        public List<ModifyGVShowView> get_Modify_actReceiptAudit_GVData(short acmYear, int acmNo, short acmNoPrv, short acpPayYear, short acpPayNoPrv)
        {
            // No reduction means a new one, whose grid lists every paid line. Plain lines and
            // prepaid lines, shown with flag "1", each start with a reduction of 0 and no
            // KeyArrayEdit.
            var p = getAudit(acmYear, acmNo, acpPayYear, acpPayNoPrv);
            if (p == null)
                return SetActPayVisaData(acmYear, acmNo, acpPayYear, 0).Select(v => ToView(v, v.acvPrePayFlag, v.acvMoney, null, 0))
                    .Concat(SetActPayVisa1Data(acmYear, acmNo, acpPayYear, 0).Select(v => ToView(v, "1", v.acvMoney, null, 0))).ToList();
            // Loads the paid lines once, so the paid lambda filters them in memory for each grid
            // row.
            var lines = PaidLines(acmYear, acmNo);
            // Sums positive lines with the given flag, where a null flag counts as "0", that match
            // the row's acvNo, acmNo1, acvNo1, acmNo2 and acvNo2. Two matches of 300 and 200 give
            // a ceiling of 500.
            Func<actPayVisa, string, decimal?> paid = (v, flag) => lines.Where(x => (x.acvPrePayFlag ?? "0") == flag && x.acvNo == v.acvNo && x.acmNo1 == v.acmNo1
                && x.acvNo1 == v.acvNo1 && x.acmNo2 == v.acmNo2 && x.acvNo2 == v.acvNo2).Sum(x => x.acvMoney);
            // Reduction rows in actPayVisa are matched by acpPayYear and acpPayNo. Rows in
            // actPayVisa1 are matched by acpPayYear1 and acpPayNo1, and their KeyArrayEdit also
            // carries acpPayNo1 and acvSubNo1. Each row's reduction comes from acvAdjustMoney.
            return db.actPayVisa.Where(v => v.acmYear == acmYear && v.acmNo == acmNo && v.acpPayYear == p.acpPayYear && v.acpPayNo == p.acpPayNo).AsEnumerable()
                .Select(v => ToView(v, v.acvPrePayFlag, paid(v, "0"), KeyArray(v), v.acvAdjustMoney))
                .Concat(db.actPayVisa1.Where(v => v.acmYear == acmYear && v.acmNo == acmNo && v.acpPayYear1 == p.acpPayYear && v.acpPayNo1 == p.acpPayNo).AsEnumerable()
                .Select(v => ToView(v, "1", paid(v, "1"), KeyArray(v) + ":" + v.acpPayNo1 + ":" + v.acvSubNo1, v.acvAdjustMoney))).ToList();
        }

        /// <summary>
        /// Joins eleven fields with ':', such as "110:5:1:0:0:0:0:0:110:3:1". The list includes
        /// acmNoPrv, which is not part of actPayVisa's key.
        /// </summary>
        private static string KeyArray(actPayVisa v)
            => string.Join(":", v.acmYear, v.acmNo, v.acvNo, v.acmNo1, v.acvNo1, v.acmNo2, v.acvNo2, v.acmNoPrv, v.acpPayYear, v.acpPayNo, v.acvSubNo);

        /// <summary>
        /// The view's acvMoney holds the paid ceiling passed in, not the line's own amount, and
        /// ReceiptAuditMoney holds the given reduction.
        /// </summary>
        private static ModifyGVShowView ToView(actPayVisa v, string flag, decimal? paid, string keyArrayEdit, decimal? money) => new ModifyGVShowView
        {
            acmYear = v.acmYear,
            acmNo = v.acmNo,
            acvNo = v.acvNo,
            acmNo1 = v.acmNo1,
            acmNo2 = v.acmNo2,
            acpPayYear = v.acpPayYear,
            acpPayNo = v.acpPayNo,
            acvPrePayFlag = flag,
            acvMemo = v.acvMemo,
            acvMoney = paid,
            ReceiptAuditMoney = money,
            KeyArray = KeyArray(v),
            KeyArrayEdit = keyArrayEdit
        };

        /// <summary>該動支已實支的明細(金額為正)</summary>
        private List<actPayVisa> PaidLines(short acmYear, int acmNo)
            => db.actPayVisa.AsNoTracking().Where(v => v.acmYear == acmYear && v.acmNo == acmNo && v.acvMoney > 0).ToList();

        /// <summary>下一個實支編號</summary>
        public int getMaxactPayNo(int acmYear, int acmNo, int acpPayYear)
            => (db.actPay.Where(p => p.acmYear == acmYear && p.acmNo == acmNo && p.acpPayYear == acpPayYear).Max(p => (int?)p.acpPayNo) ?? 0) + 1;

        /// <summary>
        /// Builds an unsaved actPay that copies acmDate from its acm. Find reuses an acm already
        /// loaded by this context.
        /// </summary>
        public actPay SetActPayData(short acmYear, int acmNo, short acpPayYear, short acpPayNo)
            => new actPay { acmYear = acmYear, acmNo = acmNo, acpPayYear = acpPayYear, acpPayNo = acpPayNo, acmDate = db.acm.Find(acmYear, acmNo).acmDate };

        /// <summary>
        /// Returns paid lines whose flag is "0" or null. They are loaded untracked, so editing them
        /// changes no tracked row.
        /// </summary>
        public List<actPayVisa> SetActPayVisaData(short acmYear, int acmNo, short acpPayYear, short acpPayNo)
            => PaidLines(acmYear, acmNo).Where(v => (v.acvPrePayFlag ?? "0") == "0").ToList();

        /// <summary>預付(acvPrePayFlag 1)的待轉銷明細</summary>
        public List<actPayVisa1> SetActPayVisa1Data(short acmYear, int acmNo, short acpPayYear, short acpPayNo)
            => PaidLines(acmYear, acmNo).Where(v => v.acvPrePayFlag == "1").Select(v =>
            {
                // Fills a new actPayVisa1 with every property that actPayVisa declares or
                // inherits. Its own extra key parts, such as acpPayNo1 and acvSubNo1, stay 0 until
                // the caller sets them.
                var v1 = new actPayVisa1();
                foreach (var prop in typeof(actPayVisa).GetProperties()) prop.SetValue(v1, prop.GetValue(v));
                return v1;
            }).ToList();
    }
}
