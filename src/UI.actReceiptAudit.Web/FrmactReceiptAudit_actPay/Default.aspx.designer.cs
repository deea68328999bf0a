namespace UI.actReceiptAudit.Web.FrmactReceiptAudit_actPay
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.HiddenField HidacmKidNumOption;
        protected global::System.Web.UI.WebControls.Panel pnlSearch;
        protected global::System.Web.UI.WebControls.TextBox txtacmWordNum;
        protected global::System.Web.UI.WebControls.TextBox txtacmMemo;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.Button btnSearchClear;
        protected global::System.Web.UI.WebControls.Button btnExport;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdfDownloadToken;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdfMenuID;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.HiddenField hdfPageIndex;
        protected global::System.Web.UI.WebControls.HiddenField hdfPageSize;
        protected global::System.Web.UI.WebControls.HiddenField hdfItemsCount;
        protected global::System.Web.UI.WebControls.HiddenField hdfSelectedIndex;
        protected global::System.Web.UI.WebControls.Panel divPagination;
        protected global::System.Web.UI.WebControls.Button btnPage;
    }
}
