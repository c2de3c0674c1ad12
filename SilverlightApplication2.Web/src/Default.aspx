<%@ Page Language="C#" Inherits="SilverlightApplication2.Web._Default" %>
<html>
<body>
    <form id="form1" runat="server">
        <object type="application/x-silverlight-2" width="100%" height="100%">
            <param name="source" value="ClientBin/SilverlightApplication2.xap" />
        </object>
    </form>
</body>
</html>
