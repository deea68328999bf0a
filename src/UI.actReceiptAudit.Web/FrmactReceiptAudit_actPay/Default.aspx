<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="UI.actReceiptAudit.Web.FrmactReceiptAudit_actPay.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>審定減列</title>
    <style>
        #dlg { display: none; position: fixed; top: 5%; left: 5%; width: 90%; height: 85%; background: #fff; border: 1px solid #888; }
        #dlg iframe { width: 100%; height: 100%; border: 0; }
        #divPagination a, #divPagination b { margin: 0 3px; }
    </style>
    <script>
        function openDlg(a, status) {
            var k = a.parentNode.getAttribute('data-k').split(',');
            var keys = JSON.stringify({ acmYear: +k[0], acmNo: +k[1], acmNoPrv: +k[2], acpPayYear: +k[3], acpPayNoPrv: +k[4] });
            document.getElementById('dlgFrame').src = 'Modify.aspx?FormStatus=' + status + '&Keys=' + encodeURIComponent(keys)
                + '&acmKidNumOption=' + document.getElementById('HidacmKidNumOption').value;
            document.getElementById('dlg').style.display = 'block';
            return false;
        }
        function closeDlg() {
            document.getElementById('dlg').style.display = 'none';
            document.getElementById('dlgFrame').src = 'about:blank';
        }
        function closeDlgAndRefresh(msg, btn) {
            closeDlg();
            if (msg) alert(msg);
            document.getElementById(btn).click();
        }
        // 依 hdfPage* 產生分頁連結
        function upCallBack() {
            var size = +document.getElementById('hdfPageSize').value, count = +document.getElementById('hdfItemsCount').value;
            var sel = +document.getElementById('hdfSelectedIndex').value, html = '';
            for (var i = 1; i <= Math.ceil(count / size); i++)
                html += i == sel ? '<b>' + i + '</b>' : '<a href="#" onclick="return goPage(' + i + ')">' + i + '</a>';
            document.getElementById('divPagination').innerHTML = html + ' 共 ' + count + ' 筆';
        }
        function goPage(i) {
            document.getElementById('hdfPageIndex').value = i - 1;
            document.getElementById('hdfSelectedIndex').value = i;
            document.getElementById('btnPage').click();
            return false;
        }
        window.onload = upCallBack;
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="HidacmKidNumOption" runat="server" />
        <asp:Panel ID="pnlSearch" runat="server">
            字號：<asp:TextBox ID="txtacmWordNum" runat="server" />
            事由：<asp:TextBox ID="txtacmMemo" runat="server" />
            <asp:Button ID="btnSearch" runat="server" Text="查詢" OnClick="btnSearch_Click" />
            <asp:Button ID="btnSearchClear" runat="server" Text="清除" OnClick="btnSearchClear_Click" />
            <asp:Button ID="btnExport" runat="server" Text="匯出" OnClick="btnExport_Click" />
            <input type="hidden" id="hdfDownloadToken" runat="server" />
            <input type="hidden" id="hdfMenuID" runat="server" />
        </asp:Panel>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" EmptyDataText="查無資料">
            <Columns>
                <asp:TemplateField HeaderText="功能">
                    <ItemTemplate>
                        <span data-k='<%# string.Join(",", Eval("acmYear"), Eval("acmNo"), Eval("acmNoPrv"), Eval("acpPayYear"), Eval("acpPayNoPrv")) %>'>
                            <a href="#" onclick="return openDlg(this, 'ADD')">新增</a>
                            <asp:PlaceHolder runat="server" Visible='<%# (short)Eval("acpPayNoPrv") > 0 %>'>
                                <a href="#" onclick="return openDlg(this, 'MODIFY')">修改</a>
                                <a href="#" onclick="return openDlg(this, 'DELETE')">刪除</a>
                                <a href="#" onclick="return openDlg(this, 'VIEWx')">檢視</a>
                            </asp:PlaceHolder>
                        </span>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="acmYear" HeaderText="年度" />
                <asp:BoundField DataField="acmNo" HeaderText="動支編號" />
                <asp:BoundField DataField="acmWordNum" HeaderText="字號" />
                <asp:BoundField DataField="acmMemo" HeaderText="事由" />
                <asp:BoundField DataField="acpPayNoPrv" HeaderText="實支編號" />
                <asp:BoundField DataField="AuditMoney" HeaderText="審定減列金額" DataFormatString="{0:#,0.##}" />
            </Columns>
        </asp:GridView>
        <asp:HiddenField ID="hdfPageIndex" runat="server" />
        <asp:HiddenField ID="hdfPageSize" runat="server" />
        <asp:HiddenField ID="hdfItemsCount" runat="server" />
        <asp:HiddenField ID="hdfSelectedIndex" runat="server" />
        <asp:Panel ID="divPagination" runat="server" />
        <asp:Button ID="btnPage" runat="server" OnClick="btnPage_Click" style="display: none" />
        <div id="dlg"><iframe id="dlgFrame"></iframe></div>
    </form>
</body>
</html>
