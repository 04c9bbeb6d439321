/*
 * Writes plain-text trace logs, grouped into one folder per day under SdlDB.TraceFileDirectory.
 * NewTrace creates a file, writes its start time and URL, and returns its name relative to that
 * directory. Callers pass that name to AddText or AddTextList, which append timestamped blocks. No
 * file handle is kept between calls; each write reopens and closes the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace LANREVO
{
    public class Trace
    {
        public static void NewTrace(int pVenueID, int pChannelID, string pUrl, out string pTraceFileName)
        {
            // The directory is joined to the day folder with no separator, so the setting must end
            // with one.
            string TraceDirectory = SdlDB.TraceFileDirectory;

            if (!Directory.Exists(TraceDirectory + DateTime.Now.Date.ToString("dd-MMMM-yyyy")))
            {
                Directory.CreateDirectory(SdlDB.TraceFileDirectory + DateTime.Now.Date.ToString("dd-MMMM-yyyy"));
            }

            DateTime dt = DateTime.Now;

            // For venue 5 and channel 2, this gives the day folder plus Trace_LO5_ChannelID2_,
            // then the time to milliseconds and .txt. Month names follow the current culture.
            pTraceFileName = DateTime.Now.Date.ToString("dd-MMMM-yyyy") + "\\Trace_LO" + pVenueID.ToString()
                                                        + "_ChannelID" + pChannelID.ToString()
                                                        + "_" + dt.ToString("dd-MMMM-yyyy_H-mm-ss-fff")
                                                        + ".txt";

            // FileMode.Create overwrites any file that has the same name.
            FileStream fs = new FileStream(SdlDB.TraceFileDirectory + pTraceFileName, FileMode.Create, FileAccess.Write);
            StreamWriter sr = new StreamWriter(fs);

            sr.WriteLine("Trace Started DateTime : " + dt.ToString("dd-MMMM-yyyy H:mm:ss:fff"));
            sr.WriteLine("URL : " + pUrl);

            sr.Close();
            fs.Close();
        }

        public static void AddText(string pString, string pTraceFileName)
        {
            AddTextList(new List<string>() { pString }, pTraceFileName);
        }

        public static void AddTextList(List<string> pString, string pTraceFileName)
        {
            // An empty list writes nothing, not even a separator.
            if (pString.Count <= 0)
                return;

            FileStream fs = new FileStream(SdlDB.TraceFileDirectory + pTraceFileName, FileMode.Append, FileAccess.Write);
            StreamWriter sr = new StreamWriter(fs);

            addSpace(ref sr);
            sr.WriteLine("DateTime : " + DateTime.Now.ToString("dd-MMMM-yyyy H:mm:ss:fff"));
            sr.WriteLine("");
            foreach (string str in pString)
            {
                sr.WriteLine(str);
            }

            sr.Close();
            fs.Close();
        }

        private static void addSpace(ref StreamWriter sr)
        {
            sr.WriteLine("");
            sr.WriteLine("---------------------------------------------------------------");
            sr.WriteLine("");
        }
    }
}
