/*
 * Tests the audit form Modify.aspx. Each test opens the form with a FormStatus, the row keys and a
 * kind, sets line reductions through btnModifyDtl, then saves or deletes. The tests check the page
 * messages and query the tables directly for the results. Saved reductions appear as negative
 * amounts in every table they reach. Each test starts from reloaded seed data.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace tests
{
    public class ModifyTests
    {
        public ModifyTests() => Db.Reset();

        /// <summary>
        /// Keys is the JSON that the list page passes to the form, escaped for the query string.
        /// acpPayNoPrv is 0 when adding and 2 for the sample audits.
        /// </summary>
        static Browser Open(string status, int acmNo, int acpPayNoPrv, string kind) => new Browser().Get("Modify.aspx?FormStatus=" + status
            + "&Keys=" + Uri.EscapeDataString("{\"acmYear\":115,\"acmNo\":" + acmNo + ",\"acmNoPrv\":0,\"acpPayYear\":115,\"acpPayNoPrv\":" + acpPayNoPrv + "}")
            + "&acmKidNumOption=" + kind);

        /// <summary>第 line 筆明細 (選取連結帶的 KeyArray) 設定減列金額</summary>
        static Browser SetLine(Browser page, int line, string money)
            => page.Post("btnModifyDtl", "txtKeyArray", Regex.Matches(page.Html, "pick\\(\"([^\"]*)\"")[line].Groups[1].Value, "txtReceiptAuditMoney", money);

        /// <summary>
        /// The defaults are all valid, so a test can leave exactly one of them blank to reach that
        /// field's message.
        /// </summary>
        static Browser Save(Browser page, string markDate = "2026/07/01", string memo = "審定減列", string subMemo = "控帳")
            => page.Post("btnSave", "FormView1$txtAcpMarkDate", markDate, "FormView1$txtMemo", memo, "FormView1$txtSubMemo", subMemo);

        /// <summary>
        /// Convert.ToString turns a NULL result into an empty string, so comparing it with "0"
        /// still works.
        /// </summary>
        static string Sql(string sql) => Convert.ToString(Db.Scalar(sql));

        /// <summary>
        /// Reads the displayed total of all reductions from the FormView label.
        /// </summary>
        static string Total(Browser page) => Regex.Match(page.Html, "id=\"FormView1_lblAcpMoneyALL\"[^>]*>([^<]*)<").Groups[1].Value;

        [Theory]
        [InlineData("ADD", 0, "0", "0", true, false)]
        [InlineData("MODIFY", 2, "100", "100", true, false)]
        [InlineData("DELETE", 2, "100", "100", false, true)]
        public void Show_FormLinesAndButtonsOfEachStatus(string status, int payNo, string line1, string total, bool save, bool delete)
        {
            var page = Open(status, 1, payNo, "A");
            Assert.Contains("府財字第001號", page.Html);
            Assert.Matches("<td>1</td><td>文具</td><td>[^<]*</td><td>1,000</td><td>" + line1 + "</td>", page.Html);
            Assert.Equal(total, Total(page));
            Assert.Equal(save, page.Html.Contains("name=\"btnSave\""));
            Assert.Equal(delete, page.Html.Contains("name=\"btnDelete\""));
            Assert.Equal(save, page.Html.Contains("name=\"btnModifyDtl\""));
        }

        [Fact]
        public void View_ShowsTheAuditDisabled_WithoutSaveOrDelete()
        {
            // A kind B view shows both the normal and the prepaid lines, and its total adds them:
            // 200 plus 50 gives 250.
            var page = Open("VIEWx", 12, 2, "B");
            Assert.Contains("value=\"關懷費減列\" name=\"FormView1$txtSubMemo\" disabled=\"disabled\"", page.Html);
            Assert.Contains("<td>1,500</td><td>200</td>", page.Html);
            Assert.Contains("<td>預付餐費</td><td>1</td><td>400</td><td>50</td>", page.Html);
            Assert.Equal("250", Total(page));
            Assert.DoesNotContain("btnSave", page.Html);
            Assert.DoesNotContain("btnDelete", page.Html);
        }

        [Fact]
        public void ModifyDtl_SetsTheLineAndTotal_RejectsNoLineAndNegative()
        {
            // Sets the second line, which has an amount of 500, to 120. The total follows at 120.
            var page = SetLine(Open("ADD", 1, 0, "A"), 1, "120");
            Assert.Contains("<td>500</td><td>120</td>", page.Html);
            Assert.Equal("120", Total(page));
            // An empty KeyArray is refused before any amount is read.
            Assert.Contains("尚未選擇要修改的項目！", page.Post("btnModifyDtl", "txtKeyArray", "").Html);
            Assert.Contains("減列金額不可輸入負值", SetLine(page, 0, "-5").Html);
            // Setting the same line again replaces its amount rather than adding to it, so the
            // total stays 120 and not 240.
            Assert.Equal("120", Total(SetLine(page, 1, "120")));
        }

        [Fact]
        public void SaveAdd_KindA_WritesActPayAndLines()
        {
            // A 300 reduction on acm 2 becomes a new audit numbered 2, with -300 in actPay and in
            // acvMoney and +300 in acvAdjustMoney.
            var page = Save(SetLine(Open("ADD", 2, 0, "A"), 0, "300"));
            Assert.Contains("parent.closeDlgAndRefresh('儲存成功', 'btnPage')", page.Html);
            Assert.Equal("-300", Sql("SELECT \"acpMoney\" FROM \"actPay\" WHERE \"acmNo\" = 2 AND \"acpPayNo\" = 2"));
            Assert.Equal("-300 300", Sql("SELECT \"acvMoney\" || ' ' || \"acvAdjustMoney\" FROM \"actPayVisa\" WHERE \"acmNo\" = 2 AND \"acpPayNo\" = 2"));
        }

        [Fact]
        public void SaveAdd_Messages_AndOverPaidAmountLeavesTheDatabase()
        {
            var page = Open("ADD", 2, 0, "A");
            // With no line reduced, the total is 0, and it is rejected before the date and memo
            // checks.
            Assert.Contains("審定減列金額不可小於等於零", Save(page).Html);
            page = SetLine(page, 0, "300");
            Assert.Contains("請點選一筆核銷日期", Save(page, markDate: "").Html);
            Assert.Contains("核銷事由不可空白", Save(page, memo: "").Html);
            Assert.Contains("控帳事由不可空白", Save(page, subMemo: "").Html);
            // A 900 reduction is more than the commitment amount. After all the refused saves,
            // only the one seed row for acm 2 is left in actPay.
            Assert.Contains("審定金額不可大於動支金額", Save(SetLine(page, 0, "900")).Html);
            Assert.Equal("1", Sql("SELECT count(*) FROM \"actPay\" WHERE \"acmNo\" = 2"));
        }

        [Fact]
        public void SaveAdd_KindB_WithPrepayment_AlsoWritesTsbAndActPay1()
        {
            var page = Save(SetLine(SetLine(Open("ADD", 11, 0, "B"), 0, "100"), 1, "60"));
            Assert.Contains("儲存成功", page.Html);
            Assert.Equal("-100", Sql("SELECT \"acpMoney\" FROM \"actPay\" WHERE \"acmNo\" = 11 AND \"acpPayNo\" = 2"));
            Assert.Equal("-100", Sql("SELECT \"acvMoney\" FROM \"actPayVisa\" WHERE \"acmNo\" = 11 AND \"acpPayNo\" = 2"));
            Assert.Equal("-60", Sql("SELECT \"acpMoney\" FROM \"actPay1\" WHERE \"acmNo\" = 11 AND \"acpPayNo\" = 1 AND \"acpPayNo1\" = 2"));
            Assert.Equal("-60", Sql("SELECT \"acvMoney\" FROM \"actPayVisa1\" WHERE \"acmNo\" = 11 AND \"acpPayNo1\" = 2"));
            Assert.Equal("-160", Sql("SELECT \"tsbMoney\" FROM \"tsbPay\" WHERE \"tsbApplyNo\" = 11 AND \"tsbPayNo\" = 2"));
            Assert.Equal("-100 里辦公處 -60 活動中心", Sql("SELECT string_agg(\"tsbMoney\" || ' ' || \"tsbPayeeName\", ' ' ORDER BY \"tsbApplySeq\") FROM \"tsbPayDtl\" WHERE \"tsbApplyNo\" = 11"));
        }

        [Fact]
        public void SaveModify_NewAmountsStandInEveryTable()
        {
            // The earlier 200 and 50 are replaced by 300 and 80, not added to them, and tsbPay
            // becomes -380.
            var page = Save(SetLine(SetLine(Open("MODIFY", 12, 2, "B"), 0, "300"), 1, "80"));
            Assert.Contains("儲存成功", page.Html);
            Assert.Equal("-300", Sql("SELECT \"acpMoney\" FROM \"actPay\" WHERE \"acmNo\" = 12 AND \"acpPayNo\" = 2"));
            Assert.Equal("-300", Sql("SELECT \"acvMoney\" FROM \"actPayVisa\" WHERE \"acmNo\" = 12 AND \"acpPayNo\" = 2"));
            Assert.Equal("-80", Sql("SELECT \"acpMoney\" FROM \"actPay1\" WHERE \"acmNo\" = 12"));
            Assert.Equal("-80", Sql("SELECT \"acvMoney\" FROM \"actPayVisa1\" WHERE \"acmNo\" = 12"));
            Assert.Equal("-380", Sql("SELECT \"tsbMoney\" FROM \"tsbPay\" WHERE \"tsbApplyNo\" = 12"));
            Assert.Equal("-300 -80", Sql("SELECT string_agg(\"tsbMoney\"::text, ' ' ORDER BY \"tsbApplySeq\") FROM \"tsbPayDtl\" WHERE \"tsbApplyNo\" = 12"));
        }

        [Theory]
        [InlineData(1, "A")]
        [InlineData(12, "B")]
        public void Delete_RemovesTheAuditsRows(int acmNo, string kind)
        {
            // Deleting clears the audit's rows in all six tables. For kind A the four tables of
            // the prepayment and tsb side have no rows to begin with.
            var page = Open("DELETE", acmNo, 2, kind).Post("btnDelete");
            Assert.Contains("parent.closeDlgAndRefresh('刪除成功', 'btnPage')", page.Html);
            // {0} is the table, {1} the key column and {2} an extra condition. "true" counts every
            // row for that key.
            string count = "(SELECT count(*) FROM \"{0}\" WHERE \"{1}\" = " + acmNo + " AND {2})";
            Assert.Equal("0", Sql("SELECT " + string.Format(count, "actPay", "acmNo", "\"acpPayNo\" = 2") + " + " + string.Format(count, "actPayVisa", "acmNo", "\"acpPayNo\" = 2")
                + " + " + string.Format(count, "actPay1", "acmNo", "true") + " + " + string.Format(count, "actPayVisa1", "acmNo", "true")
                + " + " + string.Format(count, "tsbPay", "tsbApplyNo", "true") + " + " + string.Format(count, "tsbPayDtl", "tsbApplyNo", "true")));
        }
    }
}
