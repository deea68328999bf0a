using System;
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

            ReLoad(false);

            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ucCB", "upCallBack();", true);
        }
        protected void btnSearchClear_Click(object sender, EventArgs e)
        {
            DataFunc.ClearCtrlsData(pnlSearch.Controls, (int)DefYear, UnitNo, Mod);
        }

        protected void btnExport_Click(object sender, EventArgs e)
        {
        }

    }
}
