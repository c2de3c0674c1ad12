<%@ Page Language="C#" AutoEventWireup="true" Inherits="SilverlightApplication2.Web._Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>SilverlightApplication2</title>
</head>
<body>
    <form id="form1" runat="server" style="height:100%">
        <object data="data:application/x-silverlight-2," type="application/x-silverlight-2" width="100%" height="100%">
            <param name="source" value="ClientBin/SilverlightApplication2.xap" />
            <param name="minRuntimeVersion" value="2.0.31005.0" />
        </object>
    </form>
</body>
</html>
