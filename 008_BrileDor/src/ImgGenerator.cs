/*
 * Keeps indicator images keyed by runtime ID, groups them per dashboard, and builds a dashboard's
 * HTML table from them. AddIndicatorImage stores a visible image, replaces an earlier entry with
 * the same runtime ID or with the same indicator ID on that dashboard, and passes it the value
 * overrides. SetIndicatorValue fills those overrides, and GetIndicatorImgBytesStream hands them to
 * an image again right before returning its bytes. GenerateHTMLPage sorts a dashboard's entries by
 * display order and lays them out as columns, with image URLs built from the database, user ID and
 * base URL given to the setters, so those setters should be called before it. Close and Init empty
 * the image map but leave the per-dashboard lists and the overrides in place.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Valraria.Data.DataPortal;
using DataColumn = System.Data.DataColumn;
using Regex = System.Text.RegularExpressions.Regex;

namespace BrileDor
{
    [ClassInterface(ClassInterfaceType.AutoDual),
     GuidAttribute("5C970147-2819-426d-96CF-6120BE81A5AE"),
     ProgId("BrileDor.ImgGenerator"),
     ComVisible(true),
     Serializable]
    public class ImgGenerator : IImgGenerator
    {
        string m_sUserID = "";
        string m_sDB = "";
        string m_sImgBaseRefURL = "";
        private struct MaxFieldOwnerType
        {
            public const string AbEntry = "ABENTRY";
            public const string Opportunity = "OPPORTUNITY";
            public const string CustomerCase = "CSCASE";
            public const string Task = "TASK";
            public const string Campaign = "CAMPAIGN";
            public const string Activities = "ACTIVITIES";
            public const string Quota = "QUOTA";
        }

        /// <summary>
        /// Runtime ID to image; SortedList throws on reading a missing key, which is why every
        /// lookup is guarded by ContainsKey.
        /// </summary>
        SortedList<string, IndicatorImg> m_listIndicatorImgs = new SortedList<string, IndicatorImg>();
        /// <summary>
        /// Dashboard ID to a list of (runtime ID, indicator ID) pairs; AddIndicatorImage keeps at
        /// most one pair per indicator ID in each list.
        /// </summary>
        SortedList<string, List<KeyValuePair<string,string>>> m_mapDashboardIndicators = new SortedList<string, List<KeyValuePair<string, string>>>();

        // Indicator value overrides
        SortedList<string, string> m_mapIndicatorValues = new SortedList<string, string>();

        private const string CLICK_THROUGH_PRODUCE_LIST = "CLICK_THROUGH_LIST=";
        private const string CLICK_THROUGH_DASHBOARD = "CLICK_THROUGH_DASHBOARD=";

        #region IImgGenerator Members

        public void SetDB(string s)
        {
            m_sDB = s;
        }

        public void SetUserID(string sID)
        {
            m_sUserID = sID;
        }

        public void SetImgBaseRefURL(string s)
        {
            // GenerateHTMLPage swaps "Default.aspx" in this value for "Image.aspx" when building
            // image URLs; a value without it is used as it stands.
            m_sImgBaseRefURL = s;
        }

        public void Close()
        {
            // Calls Clear on each stored image, then empties the map; the loop ends when the
            // current entry's value is null.
            IEnumerator<KeyValuePair<string, IndicatorImg>> enumerator = m_listIndicatorImgs.GetEnumerator();
            enumerator.MoveNext();
            while (enumerator.Current.Value != null)
            {
                enumerator.Current.Value.Clear();
                enumerator.MoveNext();
            }
            m_listIndicatorImgs.Clear();
        }

        public void Init()
        {
            // Starts from an empty image map by reusing Close.
            Close();
        }

        public void AddIndicatorImage(string sDashboardID, string sRuntimeID, IndicatorImg newimg)
        {
            IndicatorImg img = null;
            // A previous image under this runtime ID is cleared first, and its slot is overwritten
            // further down.
            if (m_listIndicatorImgs.ContainsKey(sRuntimeID))
            {
                img = m_listIndicatorImgs[sRuntimeID];
            }

            // In case indicator had new runtime id after refresh, remove the old imgdata after new one has been created
            if (img != null)
            {
                img.Clear();
                // Reset to null so the add branch below still runs after an old image was cleared.
                img = null;
            }

            // A null or invisible image is not stored, and the dashboard list is left unchanged.
            if ((img == null) && (newimg != null) && newimg.IsVisible())
            {
                m_listIndicatorImgs[sRuntimeID] = newimg;
                // Passes the whole override map, not only this indicator's value.
                newimg.SetValue(m_mapIndicatorValues);

                List<KeyValuePair<string, string>> sharedDashboardIndicators = null;
                if (m_mapDashboardIndicators.ContainsKey(sDashboardID))
                {
                    sharedDashboardIndicators = m_mapDashboardIndicators[sDashboardID];
                }
                else
                {
                    // A dashboard's list is created the first time one of its indicators is added.
                    sharedDashboardIndicators = new List<KeyValuePair<string, string>>();
                    m_mapDashboardIndicators[sDashboardID] = sharedDashboardIndicators;
                }

                if (sharedDashboardIndicators != null)
                {
                    string sIndicatorID = newimg.GetIndicatorID();
                    KeyValuePair<string, string> indicatorIDPair = new KeyValuePair<string, string>(sRuntimeID, sIndicatorID);

                    // In case an indicator has been refreshed, should remove the old one with the same indiid
                    for (int i = 0; i < sharedDashboardIndicators.Count; i++)
                    {
                        // Example: if R1 held indicator X and X is added again as R2, R1's image
                        // is cleared and removed from the map, its pair dropped, and (R2, X)
                        // appended; when the runtime ID is unchanged only the pair is dropped,
                        // since the map slot was already replaced.
                        if (sharedDashboardIndicators[i].Value == sIndicatorID)
                        {
                            string sOldRuntimeID = sharedDashboardIndicators[i].Key;
                            if (sOldRuntimeID != sRuntimeID && m_listIndicatorImgs.ContainsKey(sOldRuntimeID))
                            {
                                IndicatorImg oldimg = m_listIndicatorImgs[sOldRuntimeID];
                                if (oldimg != null && oldimg != newimg)
                                {
                                    oldimg.Clear();
                                }
                                m_listIndicatorImgs.Remove(sOldRuntimeID);
                            }
                            sharedDashboardIndicators.RemoveAt(i);
                            // Only the first match is removed, which is enough while each list
                            // holds at most one pair per indicator ID.
                            break;
                        }
                    }
                    sharedDashboardIndicators.Add(indicatorIDPair);
                }
            }
        }

        public SortedList<string, IndicatorImg> GetIndicatorImgs()
        {
             // Returns the live map, so changes made by the caller affect this generator.
             return m_listIndicatorImgs;
        }

        public IndicatorImg GetIndicatorImg(string sRuntimeID)
        {
            // Returns null for an unknown runtime ID instead of throwing.
            IndicatorImg img = null;
            if (m_listIndicatorImgs.ContainsKey(sRuntimeID))
            {
                img = m_listIndicatorImgs[sRuntimeID];
            }
            return img;
        }

        public byte[] GetIndicatorImgBytesStream(string sRuntimeID)
        {
            IndicatorImg img = null;
            if (m_listIndicatorImgs.ContainsKey(sRuntimeID))
            {
                img = m_listIndicatorImgs[sRuntimeID];
            }

            if (img != null)
            {
                // JS bar and pie charts get the whole override map; other types get only the value
                // keyed by their own indicator ID, and none if no override exists.
                IndicatorImg.IndicatorType indicatortype = img.GetIndicatorType();
                if (indicatortype == IndicatorImg.IndicatorType.TypeJSBarChart
                    || indicatortype == IndicatorImg.IndicatorType.TypeJSPieChart)
                {
                    img.SetValue(m_mapIndicatorValues); // Pass the value overrides to Indicator
                }
                else
                {
                    if (m_mapIndicatorValues.ContainsKey(img.GetIndicatorID()))
                    {
                        img.SetValue(m_mapIndicatorValues[img.GetIndicatorID()]);
                    }
                }
                return img.GetImgBytesStream();
            }
            // An unknown runtime ID yields null rather than bytes.
            return null;
        }

        /// <summary>
        /// Load indicator's value overrides vie string: "indiid1=value1;indiid2=value2;...;indiidn=valuen"
        /// </summary>
        /// <param name="sValuePairs"></param>
        public void SetIndicatorValue(string sValuePairs)
        {
            // Example: "a=1;;b=;c=2=3;d=4" stores a=1 and d=4; empty pieces, empty sides and
            // pieces with more than one '=' are skipped, later duplicates overwrite earlier ones,
            // and overrides not named stay as they were.
            char[] split = { ';' };
            string[] sValues = sValuePairs.Split(split);
            char[] splitPair = { '=' };
            for (int i = 0; i < sValues.Length; i++)
            {
                string sPair = sValues[i];
                if (sPair.Length > 0)
                {
                    string[] sIDandValue = sPair.Split(splitPair);
                    if ((sIDandValue.Length == 2)
                        && (sIDandValue[0].Length > 0)
                        && (sIDandValue[1].Length > 0))
                    {
                        string sIndicatorID = sIDandValue[0];
                        string sValue = sIDandValue[1];
                        m_mapIndicatorValues[sIndicatorID] = sValue;
                    }
                }

            }
        }

        /// <summary>
        /// Set a single indicator's value override
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetIndicatorValue(string name, string value)
        {
            // Overwrites any existing override for the same name.
            m_mapIndicatorValues[name] = value;
        }

        private int SortIndicatorOrder(KeyValuePair<string, string> pair1, KeyValuePair<string, string> pair2)
        {
            // Orders pairs by their images' display order, smaller first; pairs whose runtime ID
            // is missing from the map or maps to null compare as equal.
            int result = 0;
            string sRuntimeID1 = pair1.Key;
            string sRuntimeID2 = pair2.Key;

            if (m_listIndicatorImgs.ContainsKey(sRuntimeID1) && m_listIndicatorImgs.ContainsKey(sRuntimeID2))
            {
                IndicatorImg img1 = m_listIndicatorImgs[sRuntimeID1];
                IndicatorImg img2 = m_listIndicatorImgs[sRuntimeID2];
                if (img1 != null && img2 != null)
                {
                    result = img1.GetDisplayOrder() > img2.GetDisplayOrder() ? 1 : (img1.GetDisplayOrder() == img2.GetDisplayOrder() ? 0 : -1);
                }
            }
            return result;
        }

        public String GenerateHTMLPage(string sDashboardID, DashboardPageType eType, int refreshInterval, string loginString, string sMode)
        {
            string dashboardHTML = "";
            string indicatorClickMapHTML = "";

            List<KeyValuePair<string, string>> sharedDashboardIndicators = null;
            // An unknown dashboard ID skips all the layout and returns an empty string.
            if (m_mapDashboardIndicators.ContainsKey(sDashboardID))
            {
                sharedDashboardIndicators = m_mapDashboardIndicators[sDashboardID];
            }

            if (sharedDashboardIndicators != null)
            {
                // Sort by indicator ordering
                Comparison<KeyValuePair<string, string>> comparison = new Comparison<KeyValuePair<string, string>>(SortIndicatorOrder);
                // Sorts the stored list itself, so the dashboard keeps this order after the call.
                sharedDashboardIndicators.Sort(comparison);

                dashboardHTML += "\r\n<TABLE id=\"DDTargetTable\" cellspacing=\"5\">";
                dashboardHTML += "\r\n<TR style=\"border-width:0px;\">";

                // newcolumncounts numbers the column cells, and maxcolumnwidth tracks the widest
                // image in the current column.
                int newcolumncounts = 0;
                bool bfirst = true;
                int imgcounts = 0;
                int maxcolumnwidth = 0;
                foreach (KeyValuePair<string, string> indicatorItem in sharedDashboardIndicators)
                {
                    string sRuntimeID = indicatorItem.Key;
                    if (m_listIndicatorImgs.ContainsKey(sRuntimeID))
                    {
                        IndicatorImg img = m_listIndicatorImgs[sRuntimeID];

                        // A new cell opens for the first image and whenever an image asks to start
                        // a new row; each such cell is a further column inside the single table
                        // row.
                        if (bfirst || img.IsStartAtNewRow())
                        {
                            if (!bfirst)
                            {
                                dashboardHTML += "\r\n</TD>";
                                // Before the next cell opens, the width placeholder written so far
                                // becomes the finished column's widest image plus 5, e.g. widths
                                // 200 and 240 give 245; later cells add their placeholder after
                                // this Replace, so each column gets its own value.
                                dashboardHTML = dashboardHTML.Replace("MaximumKeyIndicatorImageWidth", ((maxcolumnwidth + 5).ToString()));
                                newcolumncounts++;
                            }

                            // The new column starts with this image's width, raised below if a
                            // wider image follows.
                            maxcolumnwidth = img.GetImgWidth();
                            string sTargetID = "TargetTD_" + newcolumncounts.ToString();
                            dashboardHTML += string.Format("\r\n<TD id=\"{0}\" classname=\"dragtd\" valign=\"top\" maxtype=\"maxcolumn\" width=\"MaximumKeyIndicatorImageWidth\">", sTargetID);
                            bfirst = false;
                        }

                        int iWidthPixels = 0;
                        int iHeightPixels = 0;

                        iWidthPixels = img.GetImgWidth();
                        iHeightPixels = img.GetImgHeight();


                        string sIndicatorTag = "";
                        string sIndicator = "";
                        string sImgURL = "";
                        string sClassType = "";
                        string sImgBaseRefURL = m_sImgBaseRefURL;
                        bool bEnableIndicatorProperties = false;

                        // Centers a 32-pixel loading image: for a 300 by 200 indicator, top is
                        // (200-32)/2 = 84 and left is (300-32)/2 = 134.
                        string sLoadingDiv = String.Format("<div id=\"loadingDiv_{0}\" style=\"position:absolute;top:0px;left:0px;width:100%;height:100%;margin:0px;filter:alpha(opacity=20);opacity:0.2;background:#000;text-align:center;display:inline;\">" +
                                                                        "<img id=\"loadingImg_{1}\" src=\"../images/ajax_progress.gif\" style=\"position:absolute;top:{2}px;left:{3}px;border-style:none;\"/>" +

                                                            "</div>", img.GetIndicatorID(), img.GetIndicatorID(), (iHeightPixels - 32) / 2, (iWidthPixels - 32) / 2);
                        string sImgOnLoad = string.Format("onload=\"ImgOnload('{0}')\"", img.GetIndicatorID());
                        string sLoading = "";
                        string sLoadingOnLoad = "";
                        // Mobile pages get a URL but no overlay or properties menu, Vista gadget
                        // pages get no image URL at all, and web access gets URL, overlay and
                        // properties menu.
                        switch (eType)
                        {
                            case DashboardPageType.DSPType_MobileDevice:
                                sClassType = "mobile";
                                bEnableIndicatorProperties = false;
                                // The URL points at Image.aspx instead of Default.aspx and carries
                                // the database, user and runtime ID as query parameters.
                                sImgBaseRefURL = m_sImgBaseRefURL.Replace("Default.aspx", "Image.aspx");
                                sImgURL = string.Format("{0}?GetIndicatorImg=yes&DashboardType={1}&Workspace={2}&UserID={3}&RuntimeID={4}", sImgBaseRefURL, sClassType, m_sDB, m_sUserID, img.GetRuntimeID());
                                break;
                            case DashboardPageType.DSPType_VistaGadget:
                                sClassType = "vistagadget";
                                break;
                            case DashboardPageType.DSPType_WebAccess:
                                sClassType = "webaccess";
                                bEnableIndicatorProperties = true;
                                sImgBaseRefURL = m_sImgBaseRefURL.Replace("Default.aspx", "Image.aspx");
                                sImgURL = string.Format("{0}?GetIndicatorImg=yes&DashboardType={1}&Workspace={2}&UserID={3}&RuntimeID={4}", sImgBaseRefURL, sClassType, m_sDB, m_sUserID, img.GetRuntimeID());
                                sLoading = sLoadingDiv;
                                sLoadingOnLoad = sImgOnLoad;
                                break;
                            default:
                                sClassType = "windowsaccess";
                                // Any other page type is rendered as Windows access, with the
                                // properties menu turned off in print mode.
                                bEnableIndicatorProperties = (sMode != "print");
                                sImgBaseRefURL = m_sImgBaseRefURL.Replace("Default.aspx", "Image.aspx");
                                sImgURL = string.Format("{0}?GetIndicatorImg=yes&DashboardType={1}&Workspace={2}&UserID={3}&RuntimeID={4}", sImgBaseRefURL, sClassType, m_sDB, m_sUserID, img.GetRuntimeID());
                                sLoading = sLoadingDiv;
                                sLoadingOnLoad = sImgOnLoad;
                                break;
                        }

                        string sUseMap = "";
                        string sIndicatorImgMap = img.GetClickMap();
                        // The image map is referenced only outside print mode; the map HTML itself
                        // is appended after the table.
                        if (!string.IsNullOrEmpty(sIndicatorImgMap) && sMode != "print")
                        {
                            sUseMap = string.Format("usemap=\"#{0}\"", img.GetIndicatorID());
                        }

                        string sIndicatorDesc = img.GetIndicatorDesc();
                        // Falls back to the indicator name, then to an empty string, and is
                        // HTML-encoded for use in both alt and title.
                        sIndicatorDesc = sIndicatorDesc == null ? img.GetIndicatorName() : sIndicatorDesc;
                        sIndicatorDesc = sIndicatorDesc == null ? "" : sIndicatorDesc;
                        sIndicatorDesc = System.Net.WebUtility.HtmlEncode(sIndicatorDesc);
                        string sClickThru = "";
                        IndicatorImg.IndicatorType indicatortype = img.GetIndicatorType();

                        // Private indicators and print mode get no click-through link, and JS bar
                        // and pie charts never get the wrapping link.
                        if (!img.GetPrivateIndicator() && sMode != "print")
                        {
                            sClickThru = img.GetIndicatorClickThru();
                        }

                        if (!string.IsNullOrEmpty(sClickThru)
                            && indicatortype != IndicatorImg.IndicatorType.TypeJSBarChart
                            && indicatortype != IndicatorImg.IndicatorType.TypeJSPieChart)
                        {
                            sLoading += string.Format("<a href=\"{0}\"><img id=\"indicatorImg_{1}\" border=\"0\" src=\"{2}\" alt=\"{3}\" title=\"{4}\" {5} {6}/></a>",
                                                                System.Net.WebUtility.HtmlEncode(sClickThru),
                                                                img.GetIndicatorID(),
                                                                sImgURL,
                                                                sIndicatorDesc,
                                                                sIndicatorDesc,
                                                                sUseMap,
                                                                sLoadingOnLoad);
                        }
                        else
                        {
                            sLoading += string.Format("<img id=\"indicatorImg_{0}\" border=\"0\" src=\"{1}\" alt=\"{2}\" title=\"{3}\" {4} {5}/>",
                                                                img.GetIndicatorID(),
                                                                sImgURL,
                                                                sIndicatorDesc,
                                                                sIndicatorDesc,
                                                                sUseMap,
                                                                sLoadingOnLoad);
                        }
                        sIndicator = string.Format("{0}", sLoading);

                        sIndicatorTag += sIndicator;

                        string sPopupMenu = "";
                        string szIndicatorType = indicatortype.ToString();

                        string sContextMenu = "";
                        // Private indicators and page types without properties only suppress the
                        // browser menu; otherwise right-click opens properties unless the
                        // indicator is still loading.
                        if (img.GetPrivateIndicator() || !bEnableIndicatorProperties)
                        {
                            sContextMenu = "return false;";
                        }
                        else
                        {
                            sContextMenu = "if (!isIndicatorLoading(this)) {IndicatorProperties('" + szIndicatorType + "', '" + img.GetIndicatorID() + "');} return false;";
                        }

                        string sIsResizable = "yes";
                        // Private, read-only and printed indicators are marked as not resizable.
                        if (img.GetPrivateIndicator() || img.GetReadOnlyIndicator() || sMode == "print")
                        {
                            sIsResizable = "no";
                        }

                        // An image with zero or negative size gets no DIV and does not widen its
                        // column, but its click map is still appended below.
                        if ((iWidthPixels > 0) && (iHeightPixels > 0))
                        {
                            string dashboardIndiHTML = string.Format("\r\n<DIV ID=\"indicator_div_{0}\" maxtype=\"maxindicator\" indicatorType=\"{1}\" oncontextmenu=\"{2}\" resizable=\"{3}\" style=\"float:left;position:relative;margin:2px;padding-bottom:0px;overflow:hidden;height:{4}px;width:{5}px;{6}\">{7}</DIV>", img.GetIndicatorID(), szIndicatorType, sContextMenu, sIsResizable, iHeightPixels, iWidthPixels, sPopupMenu, sIndicatorTag);
                            dashboardHTML += dashboardIndiHTML;

                            if (refreshInterval > 0 && eType != DashboardPageType.DSPType_MobileDevice && sMode != "print") // refreshImage means real clientside image refresh while other refresh timers are refreshing dashboard
                            {
                                dashboardHTML += "<script type=\"text/javascript\">$(function() { refreshImage(\"indicator_div_" + img.GetIndicatorID() + "\", " + refreshInterval + "); });</script>";
                            }

                            if (iWidthPixels > maxcolumnwidth)
                            {
                                maxcolumnwidth = iWidthPixels;
                            }
                        }

                        img.ClearBitmaps();

                        indicatorClickMapHTML += sIndicatorImgMap;
                        imgcounts++;
                    }
                }
                // Closes the last column; the Replace below then sets that column's width.
                dashboardHTML += "\r\n</TD>";
                dashboardHTML += "\r\n</TR>";
                dashboardHTML += "\r\n</TABLE>";

                dashboardHTML += indicatorClickMapHTML;

                dashboardHTML = dashboardHTML.Replace("MaximumKeyIndicatorImageWidth", ((maxcolumnwidth + 5).ToString()));
            }

            // Holds the table followed by all collected click maps, or an empty string for an
            // unknown dashboard.
            return dashboardHTML;
        }

        #endregion
    }
}
