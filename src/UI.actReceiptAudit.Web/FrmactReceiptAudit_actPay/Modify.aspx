<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Modify.aspx.cs" Inherits="UI.actReceiptAudit.Web.FrmactReceiptAudit_actPay.Modify" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>審定減列</title>
    <script>
        function pick(keyArray, money) {
            document.getElementById('txtKeyArray').value = keyArray;
            document.getElementById('txtReceiptAuditMoney').value = money;
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="HidacmKidNumOption" runat="server" />
        <asp:FormView ID="FormView1" runat="server">
            <ItemTemplate>
                <asp:HiddenField ID="hdfacmYear" runat="server" Value='<%# Eval("acmYear") %>' />
                <asp:HiddenField ID="hdfacmNo" runat="server" Value='<%# Eval("acmNo") %>' />
                <asp:HiddenField ID="hdfacpPayYear" runat="server" Value='<%# Eval("acpPayYear") %>' />
                <asp:HiddenField ID="hdfacpPayNo" runat="server" Value='<%# Eval("acpPayNo") %>' />
                動支：<%# Eval("acmYear") %>-<%# Eval("acmNo") %> <%# Eval("acmWordNum") %> <%# Eval("acmMemo") %><br />
                受款人：<asp:TextBox ID="txtPayName" runat="server" Text='<%# Eval("PayName") %>' />
                核銷日期：<asp:TextBox ID="txtAcpMarkDate" runat="server" Text='<%# Eval("AcpMarkDate") %>' placeholder="yyyy/MM/dd" /><br />
                核銷事由：<asp:TextBox ID="txtMemo" runat="server" Text='<%# Eval("Memo") %>' />
                控帳事由：<asp:TextBox ID="txtSubMemo" runat="server" Text='<%# Eval("SubMemo") %>' /><br />
                審定減列金額：<asp:Label ID="lblAcpMoneyALL" runat="server" Text='<%# Eval("AcpMoneyALL", "{0:#,0.##}") %>' />
            </ItemTemplate>
        </asp:FormView>
        <div id="editDiv" runat="server">
            明細：<asp:TextBox ID="txtKeyArray" runat="server" />
            減列金額：<asp:TextBox ID="txtReceiptAuditMoney" runat="server" />
            <asp:Button ID="btnAddDtl" runat="server" Text="新增明細" OnClick="btnAddDtl_Click" Visible="false" />
            <asp:Button ID="btnModifyDtl" runat="server" Text="修改明細" OnClick="btnModifyDtl_Click" />
            <asp:Button ID="btnDeleteDtl" runat="server" Text="刪除明細" OnClick="btnDeleteDtl_Click" Visible="false" />
        </div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate><a href="#" onclick='return pick("<%# Eval("KeyArray") %>", "<%# Eval("ReceiptAuditMoney") %>")'>選取</a></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="acvNo" HeaderText="明細" />
                <asp:BoundField DataField="acvMemo" HeaderText="摘要" />
                <asp:BoundField DataField="acvPrePayFlag" HeaderText="預付" />
                <asp:BoundField DataField="acvMoney" HeaderText="動支金額" DataFormatString="{0:#,0.##}" />
                <asp:BoundField DataField="ReceiptAuditMoney" HeaderText="減列金額" DataFormatString="{0:#,0.##}" />
            </Columns>
        </asp:GridView>
        <asp:Panel ID="divPagination" runat="server" />
        <asp:Panel ID="Panel1" runat="server">
            <asp:Button ID="btnDelete" runat="server" Text="刪除" OnClick="btnDel_Click" OnClientClick="return confirm('確定刪除？');" />
            <asp:Button ID="btnSave" runat="server" Text="儲存" OnClick="btnSave_Click" />
            <asp:Button ID="btnClose" runat="server" Text="關閉" OnClientClick="parent.closeDlg(); return false;" />
        </asp:Panel>
    </form>
</body>
</html>
