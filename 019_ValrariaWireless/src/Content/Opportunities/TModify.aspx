<%@ Page Language="C#" Inherits="Valraria.Wireless.Content.Opportunities.TModify" %>
<!DOCTYPE html>
<html>
<head>
  <meta name="viewport" content="width=device-width, initial-scale=1" />
  <title><%= interfaceBrowserTitle %></title>
</head>
<body>
  <form id="FormEditOpp" runat="server">
    <div class="nav">
      <a href="<%= stringBackUrl %>"><%= interfaceStringBack %></a>
      <a href="<%= strNavHomeUrl %>"><%= strTabGoTo %></a>
      <a href="<%= strNavABUrl %>"><%= strInterfaceNavAB %></a>
      <a href="<%= strNavOppUrl %>"><%= strInterfaceNavOPP %></a>
      <a href="<%= strNavCSUrl %>"><%= strInterfaceNavCS %></a>
      <a href="<%= strNavCalendarUrl %>"><%= strInterfaceNavCAL %></a>
    </div>
    <mobile:Image id="backLink" runat="server" ImageUrl="~/images/blank.png" />
    <mobile:Image id="mainLink" runat="server" ImageUrl="~/images/blank.png" />
    <asp:Literal id="erMsg" runat="server" />
    <h1><%= sTitle %></h1>
    <div><%= interfaceStringCompanyIndiv %> <a href="<%= strCompanyIndivUrl %>"><%= strCompanyIndiv %></a></div>
    <div><%= interfaceStringContact %> <a href="<%= strContactUrl %>"><%= strContact %></a></div>
    <div><%= interfaceStringStatus %> <%= strStatus %></div>
    <div><%= interfaceStringObjective %> <input type="text" id="tObjective" runat="server" /></div>
    <div><%= interfaceStringProcess %> <select id="process" onchange="loadStages();"><% foreach (System.Collections.ArrayList item in ProcessList) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode(((string)item[1]).Trim()) %>" <%= ((string)item[1]).Trim() == strProcess ? "selected=\"selected\"" : "" %>><%= item[0] %></option><% } %>
      </select></div>
    <div><%= interfaceStringStage %> <select id="stage"><% foreach (System.Collections.ArrayList item in StageList) { %>
        <option value="<%= HttpUtility.HtmlAttributeEncode(((string)item[1]).Trim()) %>" <%= ((string)item[1]).Trim() == strStage ? "selected=\"selected\"" : "" %>><%= item[0] %></option><% } %>
      </select></div>
    <div><%= interfaceStringConfidence %>
      <select id="confidence"><% foreach (System.Collections.ArrayList item in confidenceList) { string shown = (string)item[0] == "&nbsp" ? "" : (string)item[0]; %>
        <option value="<%= HttpUtility.HtmlAttributeEncode(shown) %>" <%= HttpUtility.JavaScriptStringEncode(shown) == strConfidence ? "selected=\"selected\"" : "" %>><%= item[0] %></option><% } %>
      </select></div>
    <div><%= interfaceStringProduct %> <%= strProduct %></div>
    <div><%= interfaceStringCategory %> <%= strCategory %></div>
    <div><%= interfaceStringDescription %></div>
    <textarea id="tDescription" rows="4" cols="30" runat="server"></textarea><br />
    <input type="hidden" id="textSelectedStage" runat="server" />
    <input type="hidden" id="textSelectedProcess" runat="server" />
    <input type="hidden" id="textSelectedConfidence" runat="server" />
    <asp:LinkButton id="btnOk" runat="server" OnClick="btnOk_OnClick" OnClientClick="copyChoices();"><%= interfaceStringOk %></asp:LinkButton>
    <asp:LinkButton id="btnCancel" runat="server" OnClick="btnCancel_OnClick"><%= interfaceStringCancel %></asp:LinkButton>
    <script type="text/javascript">
      // the stages of the chosen sales process, from the opportunity search page's GetStageItems (description: key)
      function loadStages() {
        var request = new XMLHttpRequest();
        request.open('POST', <%= oppGetStageItemsUrl %>);
        request.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
        request.onload = function () {
          var stages = JSON.parse(request.responseText).d, list = document.getElementById('stage');
          list.options.length = 0;
          for (var name in stages) list.add(new Option(name, stages[name]));
        };
        request.send(JSON.stringify({ salesProcessKey: document.getElementById('process').value, isSearch: 0 }));
      }
      // the choices go to the hidden fields the code-behind reads (the rating by its name)
      function copyChoices() {
        document.getElementById('textSelectedProcess').value = document.getElementById('process').value;
        document.getElementById('textSelectedStage').value = document.getElementById('stage').value;
        document.getElementById('textSelectedConfidence').value = document.getElementById('confidence').value;
      }
    </script>
  </form>
</body>
</html>
