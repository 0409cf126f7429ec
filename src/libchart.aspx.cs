/*
 * Renders library holdings figures as a bar-chart image that is written straight to the HTTP
 * response in place of HTML. Page_Load reads the rtype query value. YW parses fy and ty as
 * integers and requests year-wise rows, DW requests department-wise rows, and any other value
 * writes nothing. Both paths fetch a DataTable from CAPEmpDAL and pass it to DrawChart. DrawChart
 * expects XAxisCaption, NoOfTitles and NoOfVolumes columns and draws a titles bar and a volumes
 * bar for each row, with a numbered table of the same figures below the chart.
 * DrawYearWiseChartOld draws a similar JPEG with a fixed-width layout.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NsCAPDAL;
using System.Drawing;
using System.Drawing.Imaging;

public partial class Library_libchart : System.Web.UI.Page
{
    /// <summary>
    /// Each drawing method assigns a new instance before it queries, so no data-access object is
    /// reused between calls.
    /// </summary>
    private CAPEmpDAL objEmp = null;

    protected void Page_Load(object sender, EventArgs e)
    {
        string rpttype = "";
        // A missing rtype leaves rpttype empty, which matches neither branch, so the response
        // carries no image.
        if (Request.QueryString["rtype"] != null)
        {
            rpttype = Request.QueryString["rtype"];
        }
        if (rpttype == "YW")
        {
            // int.Parse throws on a missing or non-numeric fy or ty. The exception leaves
            // Page_Load directly, because the parse runs before the try blocks in DrawChart.
            int fy = int.Parse(Request.QueryString["fy"]);
            int ty = int.Parse(Request.QueryString["ty"]);
            DrawYearwiseChart(fy, ty, rpttype);
        }
        else if (rpttype == "DW")
        {
            DrawDepartmentChart();
        }
    }

    /// <summary>
    /// Splits a fixed 1200 by 700 canvas evenly among the rows. With 4 rows each slot is 1200 / 4 =
    /// 300 pixels wide and the first pair of bars is centred near x = 300.
    /// </summary>
    private void DrawYearWiseChartOld(int FromYear, int ToYear)
    {
        objEmp = new CAPEmpDAL();
        DataTable dt = objEmp.ShowYearwiseData(FromYear, ToYear, "YW");
        int Rcnt = dt == null ? 0 : dt.Rows.Count;
        if (dt != null && Rcnt > 0)
        {
            // Both bars in every slot are scaled against the largest NoofVolumes, so the tallest
            // volumes bar uses the full drawable height.
            int maxVolumes = Convert.ToInt32(dt.Compute("Max(NoofVolumes)", string.Empty));

            int Height = 700;
            int Width = 1200;

            int GraphWidth = Width / Rcnt;

            int Height2 = 800;
            // The baseline sits at 800 - 150 = 650, which is 50 pixels above the bottom edge of
            // the 700-pixel bitmap.
            int fBottomY = Height2 - 150;

            Bitmap bmp = new Bitmap(Width, Height);
            Graphics gfx = Graphics.FromImage(bmp);
            gfx.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.LightBlue), 0, 0, Width, Height2);
            // The x-axis runs along the baseline and the y-axis runs up from it at x = 100.
            gfx.DrawLine(new Pen(Brushes.Black), 100, fBottomY, Width, fBottomY);
            gfx.DrawLine(new Pen(Brushes.Black), 100, fBottomY, 100, 0);

            Font font = new Font("Arial", 10);
            // Captions are drawn 25 pixels below the baseline, starting one slot in.
            int fYvalue = fBottomY + 25;
            int fResult = GraphWidth;
            foreach (DataRow dr in dt.Rows)
            {
                gfx.DrawString(dr["XAxisCaption"].ToString(), font, Brushes.Blue, fResult, fYvalue);
                fResult = fResult + GraphWidth;
            }
            int fPcntPosY = 100;
            int fPcntPos = maxVolumes / 7;

            fResult = GraphWidth;
            fYvalue = fBottomY;
            Pen pen = new Pen(Brushes.Red);
            double fHeightVal = 0;
            double fDenominator = 0;
            double fNumerator = 0;
            int fValueToEnter = 0;
            foreach (DataRow dr in dt.Rows)
            {
                fHeightVal = Convert.ToDouble(dr["NoOfTitles"]);
                fDenominator = fHeightVal / maxVolumes;

                fNumerator = Height - fPcntPosY;

                // Worked example: 300 titles against a maximum of 600 volumes gives 0.5 * (700 -
                // 100) = 300, so that bar's top is at 650 - 300 = 350.
                fValueToEnter = Convert.ToInt32(fDenominator * fNumerator);
                fYvalue = fBottomY - fValueToEnter;
                // The titles bar starts 10 pixels left of the slot position and the volumes bar
                // starts 20 pixels right of it, so the two bars sit side by side.
                gfx.FillRectangle(Brushes.Red, fResult - 10, fYvalue, 20, fValueToEnter);
                gfx.DrawString(fHeightVal.ToString(), font, Brushes.Red, fResult - 10, fYvalue - 15);

                fHeightVal = Convert.ToDouble(dr["NoOfVolumes"]);
                fDenominator = fHeightVal / maxVolumes;

                fNumerator = Height - fPcntPosY;

                fValueToEnter = Convert.ToInt32(fDenominator * fNumerator);
                fYvalue = fBottomY - fValueToEnter;
                fValueToEnter = Convert.ToInt32(fDenominator * fNumerator);
                gfx.FillRectangle(Brushes.Blue, fResult + 20, fYvalue, 20, fValueToEnter);
                gfx.DrawString(fHeightVal.ToString(), font, Brushes.Red, fResult + 20, fYvalue - 15);

                fResult = fResult + GraphWidth;
            }
            // The content type is set before the bitmap is saved into the output stream.
            Response.ContentType = "image/jpeg";
            bmp.Save(Response.OutputStream, ImageFormat.Jpeg);
            gfx.Dispose();
            bmp.Dispose();

        }
    }

    private void DrawYearwiseChart(int FromYear, int ToYear, string ReportType)
    {
        objEmp = new CAPEmpDAL();
        DataTable dt = objEmp.ShowYearwiseData(FromYear, ToYear, ReportType);
        DrawChart("YW", dt);
    }

    private void DrawDepartmentChart()
    {
        objEmp = new CAPEmpDAL();
        DataTable dt = objEmp.ShowDepartmentwiseData();
        DrawChart("DW", dt);
    }

    /// <summary>
    /// Builds an image whose width grows with the row count: a pink plot area on top, then a
    /// legend, then a row-per-record table, written out as GIF. A null or empty table writes
    /// nothing. A failure while drawing clears the response and returns status 500 with the
    /// message.
    /// </summary>
    private void DrawChart(string ReportType, DataTable _dtData)
    {

        try
        {
            int Cnt = _dtData == null ? 0 : _dtData.Rows.Count; //To get rows count
            #region -do-
            if (_dtData != null && Cnt > 0)
            {
                try
                {
                    #region -do -

                    int BarWidth = 20;
                    int OffSet = 75;

                    int Height = 400;
                    int MarginBottom = 25;
                    int XAxisHeightGap = 30;
                    int FooterHeight = 50;
                    // Each row is allotted two 20-pixel bars, each followed by a 5-pixel gap, plus
                    // a 75-pixel offset, which is 125 pixels. A final 75-pixel margin is added, so
                    // 3 rows give 125 * 3 + 75 = 450 pixels.
                    int GrpWidth = ((BarWidth + 5) * 2 + OffSet) * _dtData.Rows.Count + OffSet;

                    int maxVolumes = 0;

                    // 400 + 30 + 50 + 75 = 555 pixels cover the plot, the caption gap, the footer
                    // and the legend.
                    int BackGroundHeight = Height + XAxisHeightGap + FooterHeight + 75;

                    // The table area is never below 500 pixels. It grows by 20 pixels per row from
                    // 21 rows on, so 30 rows give 100 + 600 = 700.
                    int DetailsHeight = Math.Max(500, 100 + 20 * Cnt);

                    Bitmap bmp = new Bitmap(GrpWidth, BackGroundHeight + DetailsHeight);
                    Graphics gfx = Graphics.FromImage(bmp);
                    gfx.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.LightBlue), 0, 0, GrpWidth, BackGroundHeight + DetailsHeight);
                    // Bars grow upward from y = 400, the bottom of this pink area.
                    gfx.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.Pink), 0, 0, GrpWidth, Height);

                    #region -draw legends-
                    // The legend starts at 555 - 75 = 480. The Volumes entry is 20 pixels lower,
                    // at 500.
                    int iLegendHeight = BackGroundHeight - 75;
                    Font font = new Font("Arial", 9, FontStyle.Bold);

                    gfx.FillRectangle(Brushes.Red, 10, iLegendHeight, 15, 15);
                    gfx.DrawString(" Titles", font, Brushes.Green, 28, iLegendHeight);
                    iLegendHeight = iLegendHeight + 20;
                    gfx.FillRectangle(Brushes.Blue, 10, iLegendHeight, 15, 15);
                    gfx.DrawString(" Volumes", font, Brushes.Green, 28, iLegendHeight);

                    #endregion

                    maxVolumes = Convert.ToInt32(_dtData.Compute("Max(NoOfVolumes)", string.Empty));
                    // A zero maximum would make each ratio below infinite or NaN, which
                    // Convert.ToInt32 cannot convert. Using 10 keeps the division finite when
                    // every volume count is zero.
                    maxVolumes = (maxVolumes == 0 ? 10 : maxVolumes);

                    int StartPos = OffSet; 
                    double iHeightVal;

                    SolidBrush drawBrush = new SolidBrush(System.Drawing.Color.Red);
                    Font xFont = new Font("Arial", 10, FontStyle.Bold);
                    Font yFont = new Font("Arial", 8);
                    Font uFont = new Font("Arial", 24);

                    int iLeftPos = 10;
                    // The table header is drawn at 555 + 75 = 630, and each data row is 20 pixels
                    // below the one before.
                    int iRowHeight = BackGroundHeight + 75;
                    Pen blackPen = new Pen(Brushes.Black);

                    // Table columns are drawn at x = 10, 110, 210 and 310.
                    int iColWidth = 100;
                    SolidBrush blackBrush = new SolidBrush(System.Drawing.Color.Black);

                    #region -Draw ColHeaders-

                    #region -SlNo-
                    gfx.DrawString("Sl.No", xFont, blackBrush, iLeftPos, iRowHeight);

                    #endregion

                    #region -COLHEADER-
                    
                    iLeftPos = iLeftPos + iColWidth ;
                    // A ReportType other than YW or DW leaves the second column header blank.
                    if (ReportType == "YW")
                    { 
                        gfx.DrawString("Year", xFont, blackBrush, iLeftPos, iRowHeight);
                    }
                    else if (ReportType == "DW")
                    {
                        gfx.DrawString("Department", xFont, blackBrush, iLeftPos, iRowHeight);
                    }

                    #endregion

                    #region -No.of Titles -
                    iLeftPos = iLeftPos + iColWidth;
                    gfx.DrawString("No.Of.Titles", xFont, blackBrush, iLeftPos, iRowHeight);

                    #endregion

                    #region -No.of Volumes -
                    iLeftPos = iLeftPos + iColWidth;
                    gfx.DrawString("No.Of.Volumes", xFont, blackBrush, iLeftPos, iRowHeight);

                    #endregion

                    #endregion

                    #region -Draw Data-

                    int SlNo = 1;
                    foreach (DataRow dr in _dtData.Rows)
                    {
                        // The caption is placed 10 pixels below the plot bottom, under the titles
                        // bar.
                        gfx.DrawString(dr["XAxisCaption"].ToString(), xFont, Brushes.Maroon, StartPos, Height + 10);

                        //No of Titles
                        iHeightVal = Convert.ToDouble(dr["NoOfTitles"]);
                        // Bar height is value / maxVolumes * 375. For example, 150 titles against
                        // 300 volumes gives 187.5, which Convert.ToInt32 rounds to the even
                        // integer 188.
                        double fDenominator = iHeightVal / maxVolumes;
                        double fNumerator = Height - MarginBottom;
                        int fValueToEnter = Convert.ToInt32(fDenominator * fNumerator);

                        gfx.FillRectangle(drawBrush, StartPos, Height - fValueToEnter, BarWidth, fValueToEnter);
                        // The value label is drawn 15 pixels above the bar top.
                        gfx.DrawString(iHeightVal.ToString(), yFont, drawBrush, StartPos, Height - fValueToEnter - 15);
                        
                        // Moves 25 pixels right so the volumes bar sits just after the titles bar.
                        StartPos = StartPos + BarWidth + 5; 
                        iHeightVal = Convert.ToDouble(dr["NoOfVolumes"]);

                        fDenominator = iHeightVal / maxVolumes;
                        fNumerator = Height - MarginBottom;
                        fValueToEnter = Convert.ToInt32(fDenominator * fNumerator);

                        gfx.FillRectangle(Brushes.Blue, StartPos, Height - fValueToEnter, BarWidth, fValueToEnter);
                        gfx.DrawString(iHeightVal.ToString(), yFont, Brushes.Green, StartPos, Height - fValueToEnter - 15);

                        #region -detail1 coloumns-

                        // The column position is reset for each table row, while the row position
                        // keeps moving down.
                        iLeftPos = 10;
                        iRowHeight = iRowHeight + 20;

                        gfx.DrawString(SlNo.ToString(), yFont, blackBrush, iLeftPos, iRowHeight);
                        
                        iLeftPos = iLeftPos + iColWidth;
                        gfx.DrawString(dr["XAxisCaption"].ToString(), yFont, blackBrush, iLeftPos, iRowHeight);
                        
                        iLeftPos = iLeftPos + iColWidth;
                        gfx.DrawString(dr["NoOfTitles"].ToString(), yFont, blackBrush, iLeftPos, iRowHeight);

                        iLeftPos = iLeftPos + iColWidth;
                        gfx.DrawString(dr["NoOfVolumes"].ToString(), yFont, blackBrush, iLeftPos, iRowHeight);
                        
                        #endregion

                        SlNo = SlNo + 1;
                        // The next titles bar starts 100 pixels after the previous one, so bars
                        // begin at 75, 175, 275 and so on.
                        StartPos = StartPos + OffSet;
                    }
                    #endregion

                    // Only the GIF encoding is written. gfx and bmp are disposed afterwards on the
                    // success path.
                    bmp.Save(Response.OutputStream, ImageFormat.Gif);
                    gfx.Dispose();
                    bmp.Dispose();
                    #endregion
                }
                catch (Exception ex)
                {
                    // Clear discards any output already buffered, so the client receives only the
                    // status and the error text.
                    Response.Clear();
                    Response.StatusCode = 500;
                    Response.Write("Error:" + ex.Message);
                }
            }
            #endregion
        }
        catch (Exception ex)
        {
            // The outer handler writes the message without changing the status code.
            Response.Write(ex.Message);
        }
    }

}
