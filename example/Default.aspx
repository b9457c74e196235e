<%@ Page Language="C#" %>
<%@ Import Namespace="YABlog.BLL" %>
<script runat="server">
    // Shows the site's name over the list of entries
    protected void Page_Load(object sender, EventArgs e)
    {
        MetaDataBO meta;
        new MetaDataAction().GetMetaData(out meta);
        SiteName.Text = meta.SITENAME;
        Subtitle.Text = meta.SUBTITLE;
        new EntriesAction().GetEntryList(Entries);
    }
</script>
<html>
<body>
    <h1><asp:Literal ID="SiteName" Mode="Encode" runat="server" /></h1>
    <p><asp:Literal ID="Subtitle" Mode="Encode" runat="server" /></p>
    <asp:Repeater ID="Entries" runat="server">
        <ItemTemplate>
            <h2><%# Server.HtmlEncode((string)Eval("Subject")) %></h2>
            <p><%# Eval("Date") %></p>
        </ItemTemplate>
    </asp:Repeater>
</body>
</html>
