<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="Library_projectsnew" ClientIDMode="Static" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
  Course <asp:DropDownList ID="ddlCourse" runat="server" />
  Branch <span id="spanBranch"></span>
  Batch <asp:DropDownList ID="ddlBatch" runat="server" />
  Type <select id="ddlType" onchange="_clearData()"><option value="P">Main project</option><option value="M">Mini project</option></select>
  <input type="button" value="Show" onclick="_showData()" />
  <div id="divProjects"></div>
  <input type="button" value="Submit in library" onclick="_submitProjects()" />
  <div id="divStudents"></div>
  <p>
    Title <input id="txtTitle" size="40" />
    Department <asp:DropDownList ID="ddlDept" runat="server" />
    Guide <span id="spanGuide"></span>
    Acc.No <input id="txtAccNo" size="8" />
    Report <input type="file" id="fileReport" />
    <input type="button" value="Save" onclick="_save()" />
    <input type="button" value="New" onclick="_newProject()" />
  </p>
  <span id="spanMsg"></span>
  <script>
    var projectId = 0, oldExt = '';
    function $(id) { return document.getElementById(id); }
    function _checkedIds(tableId, prefix) {
      var ids = '', boxes = $(tableId) ? $(tableId).getElementsByTagName('input') : [];
      for (var i = 0; i < boxes.length; i++) if (boxes[i].checked && !boxes[i].disabled) ids += prefix + boxes[i].title + ',';
      return ids;
    }
    function _onBodyLoad() { _fillBranches(); _fillFaculty(); }
    function _fillBranches() {
      _clearData();
      Library_projectsnew.FillBranches($('ddlCourse').value, function (html) { $('spanBranch').innerHTML = html; });
    }
    function _fillFaculty(guideId) {
      Library_projectsnew.FillFaculty($('ddlDept').value, function (html) { $('spanGuide').innerHTML = html; if (guideId) $('ddlGuide').value = guideId; });
    }
    function _clearData() { $('divProjects').innerHTML = ''; $('divStudents').innerHTML = ''; }
    function _showData() {
      Library_projectsnew.ShowData($('ddlCourse').value, $('ddlBranch').value, $('ddlBatch').value, $('ddlType').value, function (r) {
        var parts = r.split('~');
        $('divProjects').innerHTML = parts[0]; $('divStudents').innerHTML = parts[1] || '';
      });
    }
    function _newProject() { projectId = 0; oldExt = ''; $('txtTitle').value = ''; $('txtAccNo').value = ''; $('fileReport').value = ''; }
    function _onEditClick(rowIndex, id, projecttype, accno) {
      var cells = $('tblProjects').rows[rowIndex].cells, rows = $('tblStudents') ? $('tblStudents').rows : [];
      projectId = id; oldExt = cells[2].title;
      $('txtTitle').value = cells[0].innerText; $('txtAccNo').value = accno; $('ddlType').value = projecttype;
      $('ddlDept').value = cells[0].title; _fillFaculty(cells[1].title);
      for (var i = 1; i < rows.length; i++) {
        var box = rows[i].cells[0].firstChild;
        box.checked = rows[i].title != '0'; box.disabled = box.checked && rows[i].title != id;
      }
    }
    function _save() {
      var file = $('fileReport').files[0], ext = file ? (/\.[^.]*$/.exec(file.name) || [''])[0] : oldExt;
      var save = function () {
        Library_projectsnew.SaveProject(projectId, $('txtTitle').value, _checkedIds('tblStudents', projectId + '-'), $('ddlCourse').value,
          $('ddlBranch').value, $('ddlGuide').value, $('ddlBatch').value, ext, oldExt, $('ddlType').value, $('txtAccNo').value, function (r) {
            $('spanMsg').innerHTML = r == '' ? 'Saved.' : r;
            if (r == '') _newProject();
            _showData();
          });
      };
      if (!file) return save();
      var data = new FormData(), x = new XMLHttpRequest();
      data.append('report', file);
      x.open('POST', 'upload.ashx'); x.onload = save; x.send(data);
    }
    function _submitProjects() {
      Library_projectsnew.UpdateProjectStatus(_checkedIds('tblProjects', ''), function (r) { $('spanMsg').innerHTML = r == '' ? 'Submitted.' : r; _showData(); });
    }
  </script>
</asp:Content>
