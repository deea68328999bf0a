/*
 * Lists receipt-audit records in a paged grid and exports the same query as a CSV file. Search
 * criteria are read from pnlSearch into SearchValue. The menu's acmKidNumOption setting is looked
 * up from the MenuID query string, kept in ViewState and passed with the criteria to
 * actReceiptAuditDAO. Paging state lives in PageBar and is mirrored into hidden fields, so the
 * client pager posts it back through btnPage. A search resets to the first page, while a page
 * click reloads with the posted state.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using ShareTable.DAO;
using ShareFunc;
using MyLibrary;
using Core.Model;
using System.Transactions;
using ShareTable;

namespace UI.actReceiptAudit.Web.FrmactReceiptAudit_actPay
{
    public partial class Default : Core.BaseForm.basePage
    {
        public string acmKidNumOption
        {
            get
            {
                // Yields null until PreRender has stored a value in this page's ViewState.
                return ViewState["acmKidNumOption"] != null ? ViewState["acmKidNumOption"] as string : null;
            }
            set
            {
                ViewState["acmKidNumOption"] = value;
            }
        }
        protected void Page_PreRender(object sender, EventArgs e)
        {
            string menuid = Request.QueryString["MenuID"];//取得MenuID
            // Runs on every request, but button handlers fire before PreRender, so on a postback
            // they use the value saved by the previous request.
            acmKidNumOption = new sysMenuBaseDAO().getMenuMode(menuid, "acmKidNumOption");
            this.HidacmKidNumOption.Value = acmKidNumOption;
            if (!IsPostBack)
            {
                this.ReLoad();
            }

        }
        public void ReLoad(bool ResetFlag = true)
        {
            if (ResetFlag)
            {
                // A reset starts at page index 0 with the configured page size; ItemsCount is
                // filled from the query total below.
                PageBar = new PageBar
                {
                    PageSize = ConfigExt.GetAppConfig("PageSize").ToInt(),
                    PageIndex = 0,
                    ItemsCount = 0,
                    SelectedIndex = 1
                };
            }

            ShareFunc.DataFunc.SetSearchValue(SearchValue, pnlSearch, DefYear.ToString());

            int total = 0;
            using (actReceiptAuditDAO dao = new actReceiptAuditDAO())
            {
                var choice = dao.get_Default_actReceiptAudit_GVData(SearchValue, acmKidNumOption, PageBar.PageIndex, PageBar.PageSize, ref total);

                var gridvw = ShareFunc.DBFunc.ModelToDT(choice);
                GridView1.DataSource = gridvw;
                GridView1.DataBind();

                PageBar.ItemsCount = total;
            }
            // These hidden fields carry the paging state to the client and back into
            // btnPage_Click.
            this.hdfPageSize.Value = PageBar.PageSize.ToString();
            this.hdfPageIndex.Value = PageBar.PageIndex.ToString();
            this.hdfItemsCount.Value = PageBar.ItemsCount.ToString();
            this.hdfSelectedIndex.Value = PageBar.SelectedIndex.ToString();
        }
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                ReLoad();
            }
            catch (Exception ex)
            {
                ShowErrorMsg("查詢", ex);
            }
        }

        protected void btnPage_Click(object sender, EventArgs e)
        {
            PageBar = new PageBar
            {
                PageSize = this.hdfPageSize.Value.ToInt(),
                PageIndex = this.hdfPageIndex.Value.ToInt(),
                ItemsCount = this.hdfItemsCount.Value.ToInt(),
                SelectedIndex = this.hdfSelectedIndex.Value.ToInt(),
            };

            // Passing false keeps the posted PageBar instead of jumping back to the first page.
            ReLoad(false);

            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ucCB", "upCallBack();", true);
        }
        protected void btnSearchClear_Click(object sender, EventArgs e)
        {
            DataFunc.ClearCtrlsData(pnlSearch.Controls, DefYear, UnitNo, Mod);
        }

        protected void btnExport_Click(object sender, EventArgs e)
        {
            ShareFunc.DataFunc.SetSearchValue(SearchValue, pnlSearch, DefYear.ToString());
            int total = 0;
            using (actReceiptAuditDAO dao = new actReceiptAuditDAO())
            {
                //查詢條件的全部資料，欄位標題同清單
                var gridvw = ShareFunc.DBFunc.ModelToDT(dao.get_Default_actReceiptAudit_GVData(SearchValue, acmKidNumOption, 0, int.MaxValue, ref total));
                // The query above uses page 0 with size int.MaxValue, so it fetches every matching
                // row; the CSV headers and columns follow the grid's BoundFields.
                var cols = GridView1.Columns.OfType<BoundField>().ToList();
                StringBuilder csv = new StringBuilder(string.Join(",", cols.Select(c => c.HeaderText)) + "\r\n");
                // Each value is quoted with inner quotes doubled, so ab"c is written as "ab""c"
                // and commas stay inside the field.
                foreach (System.Data.DataRow row in gridvw.Rows)
                    csv.Append(string.Join(",", cols.Select(c => "\"" + Convert.ToString(row[c.DataField]).Replace("\"", "\"\"") + "\"")) + "\r\n");

                Response.Clear();
                Response.ContentType = "text/csv";
                Response.AddHeader("Content-Disposition", "attachment; filename=actReceiptAudit.csv");
                Response.Cookies.Add(new HttpCookie("DownloadToken", hdfDownloadToken.Value));
                // The UTF-8 byte order mark goes before the text so readers detect the encoding of
                // non-ASCII headers and values.
                Response.BinaryWrite(Encoding.UTF8.GetPreamble());
                Response.Write(csv.ToString());
                // Ends the response so no page markup is appended after the CSV.
                Response.End();
            }
        }

    }
}
