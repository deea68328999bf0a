using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MyLibrary
{
    public static class WebControlExt
    {
        /// <summary>控制項 ID 去掉三碼型別前綴，如 txtMemo → Memo</summary>
        public static string GetKey(Control c) => c.ID.Substring(3);

        /// <summary>取得容器內各輸入控制項的值，以 GetKey 為鍵</summary>
        public static void GetControlsValue(Control ctrl, Dictionary<string, string> values)
        {
            foreach (Control c in ctrl.Controls)
            {
                if (c.ID != null && c.ID.Length > 3)
                {
                    if (c is ITextControl t) values[GetKey(c)] = t.Text.Trim();
                    else if (c is HiddenField h) values[GetKey(c)] = h.Value;
                }
                GetControlsValue(c, values);
            }
        }
    }

    public static class JavaScriptExt
    {
        public static void Alert(string msg)
        {
            var page = (Page)HttpContext.Current.Handler;
            page.ClientScript.RegisterStartupScript(page.GetType(), "alert", "alert(" + HttpUtility.JavaScriptStringEncode(msg, true) + ");", true);
        }
    }
}
