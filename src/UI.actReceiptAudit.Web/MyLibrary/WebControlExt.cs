/*
 * Helpers for server control trees. Descendants yields every nested control depth-first, each
 * parent before its children. GetControlsValue uses that walk to copy text and hidden field values
 * into a dictionary keyed by control ID without its three-letter prefix. JavaScriptExt queues a
 * browser alert on the page that is handling the current request.
 */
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

        /// <summary>容器內所有層的控制項</summary>
        public static IEnumerable<Control> Descendants(ControlCollection ctrls)
        {
            foreach (Control c in ctrls)
            {
                yield return c;
                foreach (Control d in Descendants(c.Controls)) yield return d;
            }
        }

        /// <summary>取得容器內各輸入控制項的值，以 GetKey 為鍵</summary>
        public static void GetControlsValue(Control ctrl, Dictionary<string, string> values)
        {
            foreach (Control c in Descendants(ctrl.Controls))
            {
                // Skips IDs of three characters or fewer, because Substring(3) would give an empty
                // key or throw.
                if (c.ID == null || c.ID.Length <= 3) continue;
                // Two controls with the same key, such as txtMemo and lblMemo, overwrite each
                // other, and the one found later wins.
                if (c is ITextControl t) values[GetKey(c)] = t.Text.Trim();
                else if (c is HiddenField h) values[GetKey(c)] = h.Value;
            }
        }
    }

    public static class JavaScriptExt
    {
        public static void Alert(string msg)
        {
            var page = (Page)HttpContext.Current.Handler;
            // Passing true makes the encoder add the surrounding quotes. The fixed key "alert"
            // means a second alert in the same request is not registered again.
            page.ClientScript.RegisterStartupScript(page.GetType(), "alert", "alert(" + HttpUtility.JavaScriptStringEncode(msg, true) + ");", true);
        }
    }
}
