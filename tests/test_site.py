#!/usr/bin/env python3
# Builds the site, starts a copy of it with a fresh database holding tests/data.sql on other ports,
# checks each page's jobs over HTTP as the page's script calls them, and stops the copy.
import datetime, http.cookiejar, os, re, shutil, signal, struct, subprocess, sys, tempfile, time, traceback
import urllib.parse, urllib.request

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
PORT = os.environ.get("TEST_PORT", "8181")
BASE = "http://127.0.0.1:%s/" % PORT
SITE = os.path.join(tempfile.mkdtemp(), "site")
DB = os.path.join(SITE, "App_Data", "library.db")
opener = urllib.request.build_opener(urllib.request.HTTPCookieProcessor(http.cookiejar.CookieJar()))


def get(path):
    with opener.open(BASE + path) as response:
        return response.headers.get_content_type(), response.read()


def call(page, method, *args):
    data = urllib.parse.urlencode({"a%d" % i: a for i, a in enumerate(args)}).encode()
    with opener.open("%sajax/%s.ashx?m=%s" % (BASE, page, method), data) as response:
        return response.read().decode()


def journal(method, *args):
    return call("Library_journalreport", method, *args)


def projects(method, *args):
    return call("Library_projectsnew", method, *args)


def upload(name, body):
    data = (b'--b\r\nContent-Disposition: form-data; name="report"; filename="%s"\r\n\r\n%s\r\n--b--\r\n'
            % (name.encode(), body))
    opener.open(urllib.request.Request(BASE + "upload.ashx", data, {"Content-Type": "multipart/form-data; boundary=b"})).read()


def sql(query):
    return subprocess.run(["sqlite3", DB, query], capture_output=True, text=True, check=True).stdout.split()


def options(html):
    return re.findall(r">([^<]+)</option>", html)


def gif_size(path):
    kind, body = get(path)
    assert kind == "image/gif" and body[:6] == b"GIF87a" and body[-1:] == b";", (kind, body[:40])
    return struct.unpack("<HH", body[6:10])


def test_journal_report_opens_with_lists():
    page = get("journalreport.aspx")[1].decode()
    for text in ("-Select-", ">Computer Science<", ">Monthly<", ">Journal<", ">Magazine<", "/ajax/Library_journalreport.ashx"):
        assert text in page, text
    assert ">Book<" not in page


def test_fill_titles_filters():
    assert options(journal("FillTitles", 1, 0, "0", "A")) == ["IEEE Computer", "Nature"]
    assert options(journal("FillTitles", 0, 0, "MG", "A")) == ["Electronics For You"]
    assert options(journal("FillTitles", 0, 0, "0", "F")) == ["IEEE Computer"]


def test_search_subscriptions():
    html = journal("SearchSubscriptions", 0, 0, 1, "JN", "Journal", "IEEE Computer", "A")
    assert re.search("1200.*General.*National Journal.*1500.*Technical.*International Journal", html), html
    assert "No data found !" in journal("SearchSubscriptions", 0, 0, 3, "JN", "Journal", "Nature", "A")


def test_show_details_names_accessories():
    html = journal("ShowDetails", 1, "IEEE Computer", "Journal")
    assert re.search("Audio Casette.*Floppy.*Video Casette.*<td>CD</td>", html), html
    assert "colspan='8'" not in html


def test_charts_are_gifs_sized_by_rows():
    # DrawChart: ((BarWidth + 5) * 2 + OffSet) * rows + OffSet wide; 2020 and 2022 have books, as do 2 departments.
    assert gif_size("libchart.aspx?rtype=YW&fy=2019&ty=2023") == (2 * 125 + 75, 1055)
    assert gif_size("libchart.aspx?rtype=DW") == (2 * 125 + 75, 1055)
    assert get("libchart.aspx?rtype=YW&fy=2010&ty=2011")[1] == b""


def test_projects_page_opens_with_lists():
    page = get("projectsnew.aspx")[1].decode()
    year = (datetime.datetime.utcnow() + datetime.timedelta(hours=5, minutes=30)).year
    for text in [">B.Tech<", ">Computer Science<"] + [">%d<" % (year - i) for i in range(6)]:
        assert text in page, text
    assert ">%d<" % (year - 6) not in page


def test_fill_branches():
    assert options(projects("FillBranches", 1)) == ["-Select-", "CSE", "ECE"]
    assert options(projects("FillBranches", 0)) == ["-Select-"]


def test_fill_faculty_groups_present_and_relieved():
    html = projects("FillFaculty", 1)
    assert "'Present Staff'><option value='1'>Rao</option></optgroup><optgroup label='Relieved Staff'><option value='2'>Devi<" in html, html


def test_show_data():
    found, students = projects("ShowData", 1, 1, 2024, "P").split("~")
    assert "Library Portal" in found and "Rao" in found
    assert "checked='checked' disabled='disabled' title='1'/></td><td>24CS01" in students
    assert "<input type='checkbox'  title='2'/></td><td>24CS02" in students
    assert projects("ShowData", 1, 2, 2024, "P") == "~<span class='style24'>No students !</span>"


def test_save_project_with_report_then_edit():
    reports = os.path.join(SITE, "ProjectReports")
    upload("report.pdf", b"%PDF")
    assert projects("SaveProject", 0, "smart attendance SYSTEM", "0-2,0-3,", 1, 1, 1, 2024, ".pdf", "", "P", "B7") == ""
    pid = int(sql("SELECT ProjectId FROM Projects WHERE ProjectName = 'Smart Attendance System'")[0])
    assert sql("SELECT StudentId FROM ProjectStudents WHERE ProjectId = %d ORDER BY 1" % pid) == ["2", "3"]
    assert os.listdir(reports) == ["PR%d.pdf" % pid] and os.listdir(os.path.join(SITE, "TempPhotos")) == []
    upload("report.docx", b"doc")
    assert projects("SaveProject", pid, "smart attendance & rfid", "%d-3," % pid, 1, 1, 1, 2024, ".docx", ".pdf", "P", "B'7") == ""
    listed = projects("ShowData", 1, 1, 2024, "P").split("~")[0]
    assert ">Smart Attendance &amp; Rfid</td>" in listed and "_onEditClick(2,%d,'P','B\\u00277')" % pid in listed, listed
    assert sql("SELECT StudentId FROM ProjectStudents WHERE ProjectId = %d" % pid) == ["3"]
    assert sql("SELECT ReportFileExt FROM Projects WHERE ProjectId = %d" % pid) == [".docx"]
    assert os.listdir(reports) == ["PR%d.docx" % pid]


def test_update_project_status():
    assert projects("UpdateProjectStatus", "1,") == ""
    found = projects("ShowData", 1, 1, 2024, "P").split("~")[0]
    assert "checked='checked' disabled='disabled' title='1'" in found
    assert "<input type='checkbox'  title='2'/>" in found


def test_database_errors_are_reported():
    sql("DROP TABLE JournalIssues; DROP TABLE ProjectStudents")
    assert journal("ShowDetails", 1, "IEEE Computer", "Journal") == "<span class='style24'>Sorry, database error !</span>"
    assert "ProjectStudents" in projects("SaveProject", 0, "x", "0-1,", 1, 1, 1, 2024, "", "", "P", "")


def main():
    subprocess.run(["dotnet", "build", os.path.join(ROOT, "src")], check=True, stdout=subprocess.DEVNULL)
    shutil.copytree(os.path.join(ROOT, "src"), SITE, ignore=shutil.ignore_patterns("obj", "*.db", "TempPhotos", "ProjectReports"))
    with open(os.path.join(ROOT, "src", "App_Data", "schema.sql")) as schema, open(os.path.join(ROOT, "tests", "data.sql")) as data:
        subprocess.run(["sqlite3", DB], input=schema.read() + data.read(), text=True, check=True)
    env = dict(os.environ, SITE=SITE, PORT=PORT, FASTCGI_PORT=os.environ.get("TEST_FASTCGI_PORT", "9181"))
    server = subprocess.Popen(["bash", os.path.join(ROOT, "start.sh")], env=env, start_new_session=True,
                              stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)
    passed = failed = 0
    try:
        for _ in range(120):
            try:
                get("journalreport.aspx")
                break
            except OSError:
                time.sleep(1)
        for name, test in [(n, t) for n, t in globals().items() if n.startswith("test_")]:
            try:
                test()
                passed += 1
                print("ok", name)
            except Exception:
                failed += 1
                print("FAIL", name)
                traceback.print_exc()
    finally:
        os.killpg(server.pid, signal.SIGTERM)
        server.wait()
        shutil.rmtree(os.path.dirname(SITE))
    print("%d passed, %d failed" % (passed, failed))
    sys.exit(1 if failed else 0)


if __name__ == "__main__":
    main()
