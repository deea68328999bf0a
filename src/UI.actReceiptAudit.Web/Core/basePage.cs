/*
 * Gives each page shared state. The paging bar lives in view state across postbacks, and search
 * conditions sit in a dictionary that is new for each page instance. The signed-in user's year,
 * unit and name come from session, and the mode and form status come from the query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using MyLibrary;
using ShareTable;

namespace Core.BaseForm
{
    /// <summary>頁面共用基底：分頁、查詢條件、登入者資料、表單狀態</summary>
    public class basePage : Page
    {
        public Core.Model.PageBar PageBar
        {
            // Returns null until the page assigns a PageBar, because the as cast yields null for a
            // missing view state entry.
            get { return ViewState["PageBar"] as Core.Model.PageBar; }
            set { ViewState["PageBar"] = value; }
        }

        public Dictionary<string, string> SearchValue { get; } = new Dictionary<string, string>();

        /// <summary>作業年度(民國年)，由登入時設定</summary>
        public int DefYear => Convert.ToInt32(Session["default_Year"]);
        public string UnitNo => Session["default_UnitNo"] as string;
        public string UserName => Session["default_UserName"] as string;
        /// <summary>
        /// Is empty rather than null when the query string has no Mod.
        /// </summary>
        public string Mod => Request.QueryString["Mod"] ?? "";

        /// <summary>
        /// Skips the null key that a bare value such as "?abc" produces, because a null dictionary
        /// key would throw.
        /// </summary>
        public Dictionary<string, string> QueryString =>
            Request.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => Request.QueryString[k]);

        /// <summary>
        /// Matches case-insensitively, so "modify" gives MODIFY. A missing FormStatus gives VIEWx,
        /// and any unmatched text makes Enum.Parse throw.
        /// </summary>
        public PageFormStatus FormStatus =>
            (PageFormStatus)Enum.Parse(typeof(PageFormStatus), Request.QueryString["FormStatus"] ?? "VIEWx", true);

        public void ShowErrorMsg(string action, Exception ex)
        {
            JavaScriptExt.Alert(action + "失敗：" + ex.Message);
        }
    }
}
