/*
 * Fetches the current time shifted to UTC+8 from network sources, and falls back to a sentinel
 * date when no source gives one. GetBeijingTime wraps GetBeijingTime2, which tries a fixed
 * sequence of daytime-protocol servers over TCP port 13. It parses the first reply that has enough
 * space-separated fields and adds eight hours. If its outer setup throws, it asks a web service
 * instead. isInvalidDate lets callers tell a real result from the sentinel.
 */
using TalteNix.GlsCommon2;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class TimeTool
{
    /// <summary>
    /// 判断时间是否合法
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public static bool isInvalidDate(DateTime dt)
    {
        bool flag = false;
        // Returns false only for the sentinel date and true for any other date, so true means a
        // time was obtained.
        if ((dt.Year == 2000) && (dt.Month == 1) && (dt.Day == 1))
        {
            flag = false;
        }
        else
        {
            flag = true;
        }
        return flag;
    }

    //从时间服务器获得标准北京时间2
    public static DateTime GetBeijingTime2(out string errorMsg)
    {
        // The sentinel means no time was obtained; callers detect it with isInvalidDate.
        DateTime civilTime = DateTime.Parse("2000-1-1");
        errorMsg = "";
        try
        {
            string[,] servers = new string[14, 2];
            // Sets the order in which servers are tried; each value selects a row of servers.
            int[] serverIndex = new int[] { 3, 2, 4, 8, 9, 6, 11, 5, 10, 0, 1, 7, 12 };
            servers[0, 0] = "time-a.nist.gov";
            servers[0, 1] = "129.6.15.28";
            servers[1, 0] = "time-b.nist.gov";
            servers[1, 1] = "129.6.15.29";
            servers[2, 0] = "time-a.timefreq.bldrdoc.gov";
            servers[2, 1] = "132.163.4.101";
            servers[3, 0] = "time-b.timefreq.bldrdoc.gov";
            servers[3, 1] = "132.163.4.102";
            servers[4, 0] = "time-c.timefreq.bldrdoc.gov";
            servers[4, 1] = "132.163.4.103";
            servers[5, 0] = "utcnist.colorado.edu";
            servers[5, 1] = "128.138.140.44";
            servers[6, 0] = "time.nist.gov";
            servers[6, 1] = "192.43.244.18";
            servers[7, 0] = "time-nw.nist.gov";
            servers[7, 1] = "131.107.1.10";
            servers[8, 0] = "nist1.symmetricom.com";
            servers[8, 1] = "69.25.96.13";
            servers[9, 0] = "nist1-dc.glassey.com";
            servers[9, 1] = "216.200.93.8";
            servers[10, 0] = "nist1-ny.glassey.com";
            servers[10, 1] = "208.184.49.9";
            servers[11, 0] = "nist1-sj.glassey.com";
            servers[11, 1] = "207.126.98.204";
            servers[12, 0] = "nist1.aol-ca.truetime.com";
            servers[12, 1] = "207.200.81.113";
            servers[13, 0] = "nist1.aol-va.truetime.com";
            servers[13, 1] = "64.236.96.53";

            int port = 13;

            string host;

            Byte[] data = new byte[1024];
            int recBytes = 0;

            for (int i = 0; i < 13; i++)
            {
                // Connects using the numeric address in column 1, so no host name lookup is
                // needed.
                host = servers[serverIndex[i], 1];
                try
                {
                    TcpClient client = new TcpClient();
                    client.Connect(host, port);
                    NetworkStream stream = client.GetStream();
                    // A single Read takes up to 1024 bytes, which are decoded as ASCII below.
                    recBytes = stream.Read(data, 0, data.Length);
                    client.Close();

                    char[] delimiterChars = { ' ' };
                    civilTime = new DateTime();
                    string str = Encoding.ASCII.GetString(data, 0, recBytes);
                    string[] word = str.Split(delimiterChars);

                    if (word.Length >= 2)
                    {
                        // Fields 1 and 2 are joined as date and time and parsed; a parse failure
                        // is caught and the next server is tried.
                        civilTime = DateTime.Parse(word[1] + " " + word[2]);
                        // The reply is treated as UTC and moved eight hours ahead, so 04:00
                        // becomes 12:00.
                        civilTime = civilTime.AddHours(8);//北京8时区
                        break;
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }

        }
        catch (Exception)
        {
            //改为从自己服务器获取时间了
            civilTime = GetBeijingTimeFromOurServer();
            // The service result is kept only if it differs from the sentinel; otherwise an error
            // message is set and the sentinel is returned.
            if (!isInvalidDate(civilTime))
            {
                errorMsg = "时间服务器读取发生错误";
                civilTime = DateTime.Parse("2000-1-1");
            }
            return civilTime;
        }

        return civilTime;
    }

    //从我们自己服务器获得标准北京时间
    public static DateTime GetBeijingTimeFromOurServer()
    {
        DateTime result;
        try
        {
            GLSCommon gLSCommon = new GLSCommon();
            gLSCommon.Url = "http://203.0.113.10:8080/glscommon.asmx";
            // The service address is fixed in code; any exception from this call falls through to
            // the sentinel below.
            result = gLSCommon.GetCurrentTime();
        }
        catch (Exception)
        {
            result = System.DateTime.Parse("2000-1-1");
        }
        return result;
    }

    //从时间服务器获得标准北京时间
    public static DateTime GetBeijingTime(out string errorMsg)
    {
        DateTime civilTime = DateTime.Parse("2000-1-1");
      
        WebRequest myWebRequest = null;
        WebResponse myWebResponse = null;

        errorMsg = "";
        try
        {

            // Any exception escaping the lookup is turned into an error message plus the sentinel
            // date.
            civilTime = GetBeijingTime2(out errorMsg);

        }
        catch (Exception e)
        {
            errorMsg = "获取北京标准时间出错:"+e.Message;
            civilTime = System.DateTime.Parse("2000-1-1");
        }
        finally
        {
            if (myWebResponse != null)
            {
                myWebResponse.Close();
            }
            if (myWebRequest != null)
            {
                myWebRequest.Abort();
            }
        }
        return civilTime;

    }
}
