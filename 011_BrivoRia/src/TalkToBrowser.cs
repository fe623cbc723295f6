/*
 * Exchanges text commands with a browser component over a local named pipe. GetResponse sends one
 * UTF-8 request, reads the reply and retries while the browser reports the request lost; the
 * public methods wrap it with fixed command words. GetCurrentRecordId splits a three-line reply
 * into base URL, table and record id. GetSelectedRecordIds collects '|'-separated ids page by page
 * until an empty reply arrives.
 */
using System.Collections;
using BrivoRia.NamedPipes;
using System.Text;
using System.Threading;
using System;

namespace BrivoRia
{
    class TalkToBrowser
    {
        /// <summary>
        /// Size of the reply buffer given to the pipe call; a longer reply cannot be received
        /// whole.
        /// </summary>
        private static uint BufferSize = 8192;
        /// <summary>
        /// Reply the browser sends when it did not get the request; GetResponse retries on it.
        /// </summary>
        private static string RequestLost = "No request received";

        private static string GetResponse(string Request)
        {
            Logger.Enter("GetResponse");
            
            byte[] szRequest = new byte[BufferSize];
            byte[] szResponse = new byte[BufferSize];
            byte[] lpBytesRead = new byte[4];
            String sResponse = "";
            // An empty request sends nothing and returns an empty string.
            if (Request.Length > 0)
            {
                // Up to five attempts. Only the lost-request reply causes another try, after a 200
                // ms pause, and if all five are lost the result is empty.
                for (int tries = 1+4; tries > 0; tries--)   // we may be asking the main channel when it is free but it was killed, retry a few times.
                {
                    szRequest = System.Text.Encoding.UTF8.GetBytes(Request);
                    String sTmp = "Sending request to browser: " +  System.Text.Encoding.UTF8.GetString(szRequest, 0, Request.Length);
                    Logger.Log(sTmp);
                    // Sends and receives through one call with a 1000 ms timeout. The response buffer
                    // is 8192 bytes, which caps the reply size.
                    if (NamedPipeNative.CallNamedPipe(@"\\.\pipe\ValrariaThinIEActiveX", szRequest, (uint)szRequest.Length, szResponse, BufferSize, lpBytesRead, 1000) == true)
                    {
                        // The pipe call stores the byte count in a four-byte buffer, read here as
                        // an Int32; the last byte counted is left out of the decoded text.
                        int byteReadCount = BitConverter.ToInt32(lpBytesRead, 0);
                        sResponse = System.Text.Encoding.UTF8.GetString(szResponse, 0, byteReadCount - 1);
                        sTmp = "Got the following response: " + sResponse;
                        Logger.Log(sTmp);
                        if (sResponse != RequestLost)
                            break;

                        sResponse = "";
                        Logger.Log("Request lost, retrying");
                        System.Threading.Thread.Sleep(200);
                    }
                    else
                    {
                        sResponse = "";
                        Logger.Log("Failed calling the named pipe");
                        // A failed pipe call ends the retries at once with an empty result.
                        break;
                    }
                }
            }

            Logger.Leave("GetResponse");
            return sResponse;
        }

        public static String GetTest()
        {
            return GetResponse("Test");
        }

        public static String GetURL()
        {
            return GetResponse("URL");
        }

        public static String GetLogin()
        {
            return GetResponse("Login");
        }

        public static String GetCurrentRecordId(out String BaseURL, out String Table)
        {
            Logger.Enter("GetCurrentRecordId");
            String sCurrentRecord = GetResponse("CurRec");
            String sRecordId = "";
            Char[] cSplit = { '\n' };
            // At most three parts, so any further newlines stay inside the record id. A reply of
            // "base\ntable\n42" gives BaseURL "base", Table "table" and returns "42"; fewer lines
            // leave all three empty.
            String[] sReponses = sCurrentRecord.Split(cSplit, 3);
            if (sReponses.Length != 3)
            {
                Logger.Log("Failed Tokens get current record id from the browser");
                BaseURL = "";
                Table = "";
            }
            else
            {
                BaseURL = sReponses[0];
                Table = sReponses[1];
                sRecordId = sReponses[2];
            }
            Logger.Log("Base URL = '" + BaseURL + "'; Table= '" + Table + "'; RecId = '" + sRecordId + "'");
            Logger.Leave("GetCurrentRecordId");
            return sRecordId;
        }

        public static ArrayList GetSelectedRecordIds()
        {
            Logger.Enter("GetSelectedRecordIds");
            ArrayList contactIds = new ArrayList();
            String sSelectedRecords;
            Char[] cSplit = { '|' };
            // The first page is asked for with "SelRec Reset" and each later page with plain
            // "SelRec".
            sSelectedRecords = GetResponse("SelRec Reset");
            Logger.Log(sSelectedRecords);
            String[] sIds = sSelectedRecords.Split(cSplit);
            // The counter is reset to 0 on every pass, so each page is copied whole. Split always
            // yields at least one element, so the loop ends only at the empty-reply break. Replies
            // "a|b", then "c", then "" give a, b, c.
            for (int tries = 0; tries < sIds.GetLength(0); tries = 0) // size is set to 0 to loop the would the number of records pages be large
            {
                for (int i = tries; i < sIds.GetLength(0); i++)
                {
                    contactIds.Add(sIds[i]);
                }
                sSelectedRecords = GetResponse("SelRec");
                if (sSelectedRecords.Length == 0)
                    break;
                sIds = sSelectedRecords.Split(cSplit);
            }

            Logger.Leave("GetSelectedRecordIds");
            return contactIds;
        }
    }
}
