<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="Library_journalreport" ClientIDMode="Static" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
  <div id="divSearch">
    Department <asp:DropDownList ID="ddlDept" runat="server" />
    Periodicity <asp:DropDownList ID="ddlPeriodicity" runat="server" />
    Entry type <asp:DropDownList ID="ddlEntry" runat="server" />
    Coverage <select id="ddlCoverage" onchange="_fillTitles()">
      <option value="A">Both</option><option value="I">National</option><option value="F">International</option>
    </select>
    <div id="divTitles"></div>
    <input type="button" value="Search" onclick="_search()" />
  </div>
  <div id="divSubscriptions"></div>
  <div id="divDetails"></div>
  <script>
    var title = '';
    function $(id) { return document.getElementById(id); }
    function _text(list) { return list.options[list.selectedIndex].text; }
    function ResizeIFrame() { if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px'; }
    function _onBodyLoad() { _fillTitles(); }
    function _fillTitles() {
      Library_journalreport.FillTitles($('ddlDept').value, $('ddlPeriodicity').value, $('ddlEntry').value, $('ddlCoverage').value,
        function (html) { $('divTitles').innerHTML = html; ResizeIFrame(); });
    }
    function _search() {
      var list = $('ddlTitle');
      if (list.selectedIndex < 0) { alert('Choose a title'); return; }
      title = _text(list);
      Library_journalreport.SearchSubscriptions($('ddlDept').value, $('ddlPeriodicity').value, list.value, $('ddlEntry').value,
        _text($('ddlEntry')), title, $('ddlCoverage').value, function (html) {
          divSearch.style.display = 'none'; divSubscriptions.innerHTML = html; divSubscriptions.style.display = 'block'; ResizeIFrame();
        });
    }
    function _showDetails(slNo) {
      Library_journalreport.ShowDetails(slNo, title, _text($('ddlEntry')), function (html) {
        divSubscriptions.style.display = 'none'; divDetails.innerHTML = html; ResizeIFrame();
      });
    }
    function _showSearch() {
      divSubscriptions.innerHTML = ''; divDetails.innerHTML = ''; divSearch.style.display = 'block'; ResizeIFrame();
    }
  </script>
</asp:Content>
