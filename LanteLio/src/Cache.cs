/*
 * Holds two unrelated helpers: a constructor that creates one instance of each listed lookup class
 * and keeps none of them, and a pair of static methods that store and read one global message in a
 * text file at a fixed path. Line breaks are stored as <br/> markers, so the message sits on a
 * single line of the file.
 */
using System;
using System.IO;

namespace LanteLio
{
    public class Cache
    {
        public Cache()
        {
            ContactMethods Methods = new ContactMethods();

            TicketPriorities Priorities = new TicketPriorities();

            TicketStatuses statuses = new TicketStatuses();

            VenueStatuses Vstatus = new VenueStatuses();

            ProspectStatuses Propectstatuses = new ProspectStatuses();

            ContactTypes ContactTypes = new ContactTypes();

            LanteLio.Users Users = new Users();

            SupportAreas Areas = new SupportAreas();

            SdlCountries SdlCountries = new SdlCountries();

            PaymentMethods Payments = new PaymentMethods();

            Partners Partners = new Partners();

            Products Products = new Products();
        }

        public static Boolean UpdateGlobalMessage(String pMessage)
        {
            try
            {
                // Turns each \n into <br/> and drops every \r, so "a\r\nb" is saved as "a<br/>b".
                // FileMode.Create replaces any earlier message.
                pMessage = pMessage.Replace("\n", "<br/>");
                pMessage = pMessage.Replace("\r", "");
                string filename = "E:\\LordaliaServices\\GlobalMessage.txt";
                FileStream mlog = new FileStream(filename, FileMode.Create, FileAccess.Write);
                StreamWriter fileout = new StreamWriter(mlog);

                fileout.WriteLine(pMessage);
                fileout.Close();
                mlog.Close();
            }
            catch
            {
                // Any failure, including a null message, is reported only as a false result.
                return false;
            }
            return true;
        }

        public static String GetGlobalMessage()
        {
            string retValue = "";            
            string filename = "E:\\LordaliaServices\\GlobalMessage.txt";
            FileStream mLogfile = null;
            StreamReader mStream = null;

            // A missing file yields an empty string. Other I/O errors are not caught here and
            // reach the caller.
            if (!File.Exists(filename))
            {
                return "";
            }
            mLogfile = new FileStream(filename, FileMode.Open, FileAccess.Read);
            mStream = new StreamReader(mLogfile);

            while (mStream.Peek() > 0)
            {
                // Each line gets a trailing \n before the markers are turned back into newlines,
                // so a stored a<br/>b comes back as "a\nb\n".
                retValue += mStream.ReadLine() + "\n";
            }
            mStream.Close();
            mLogfile.Close();

            retValue = retValue.Replace("<br/>", "\n");

            return retValue;
        }
    }
}
