/*
 * Page helpers for search and edit areas. They collect search conditions from a container, reset
 * its text boxes and switch read-only or enabled state for every nested control. Each helper walks
 * the full control tree through WebControlExt.Descendants and keys controls by their
 * prefix-stripped IDs, as GetControlsValue does.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using MyLibrary;

namespace ShareFunc
{
    public static class DataFunc
    {
        /// <summary>由查詢區的控制項取得查詢條件，並帶入作業年度</summary>
        public static void SetSearchValue(Dictionary<string, string> searchValue, Control ctrl, string year)
        {
            // Clears first so that conditions from an earlier search do not carry over. Year is
            // set before the controls are read, so a control keyed Year overrides it.
            searchValue.Clear();
            searchValue["Year"] = year;
            WebControlExt.GetControlsValue(ctrl, searchValue);
        }

        /// <summary>清除查詢區，年度、單位、模式欄位回到預設值</summary>
        public static void ClearCtrlsData(ControlCollection ctrls, int year, string unitNo, string mod)
        {
            foreach (TextBox t in WebControlExt.Descendants(ctrls).OfType<TextBox>())
            {
                string key = WebControlExt.GetKey(t);
                // For example, txtYear gets the working year, txtUnitNo the unit and txtMod the
                // mode, and every other text box is emptied. Hidden fields and other control types
                // keep their values.
                t.Text = key == "Year" ? year.ToString() : key == "UnitNo" ? unitNo : key == "Mod" ? mod : "";
            }
        }

        public static void SetReadOnly(ControlCollection ctrls, bool value)
        {
            foreach (TextBox t in WebControlExt.Descendants(ctrls).OfType<TextBox>()) t.ReadOnly = value;
        }

        public static void SetEnabled(ControlCollection ctrls, bool value)
        {
            // Every WebControl in the tree is switched, containers as well as inputs.
            foreach (WebControl w in WebControlExt.Descendants(ctrls).OfType<WebControl>()) w.Enabled = value;
        }
    }
}
