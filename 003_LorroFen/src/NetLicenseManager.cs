/*
 * Checks feature licences through one shared BitAnswer client. QueryFeature logs in remotely on
 * first use; if that fails, it locates a LAN licence server and retries. It then queries the
 * feature and records its id. Logout releases each recorded feature and ends the session, so it
 * undoes earlier QueryFeature calls. All state is static, so every caller shares one login and one
 * feature list.
 */
using System;
using System.Collections.Generic;
using Com.BitAnswer.Library;
using System.Windows.Forms;
using System.Xml;
using TalteNix.GlsCommon2;

/// <summary>
/// 许可验证管理
/// </summary>
public class NetLicenseManager
{
    public static BitAnswer locker = new BitAnswer();
    /// <summary>
    /// Set to true only after a Login call returns without throwing.
    /// </summary>
    public static bool IsloggedIn = false;

    /// <summary>
    /// Feature ids that passed QueryFeature, each stored at most once so that Logout releases each
    /// one a single time.
    /// </summary>
    public static List<uint> loginedFeatures = new List<uint>();


    /// <summary>
    ///  退出许可验证
    /// </summary>
    public static void Logout()
    {

        for (int i = 0; i < loginedFeatures.Count; i++)
        {
            if (IsloggedIn)
            {
                locker.ReleaseFeature(loginedFeatures[i]);
            }
        }

        if (IsloggedIn)
        {
            locker.Logout();
        }
    }

    public static bool QueryFeature(uint funId)
    {
        if (!IsloggedIn)
        {
            try
            {

                // The first attempt uses empty credentials in remote mode; if it throws, the
                // server search below sets an address before one retry.
                locker.Login("", "", LoginMode.Remote);
                IsloggedIn = true;

            }
            catch (BitAnswerException)
            {

                //搜索并设置服务器地址
                if (SearchAndSetServer())
                {

                    //登陆
                    try
                    {
                        // The retry runs only if a server address was set; a second failure shows
                        // the error and returns false without querying the feature.
                        locker.Login("", "", LoginMode.Remote);
                        IsloggedIn = true;
                    }
                    catch (BitAnswerException ex)
                    {

                        MessageBox.Show(ex.Message);
                        return false;
                    }
                }

            }
        }
        uint lim = 0;
        bool result = false;
        try
        {
            //功能许可验证
            locker.QueryFeature(funId);

            if (lim >= 0)
            {
                result = true;

                //记录已登录许可ID
                bool flag=false;
                // A linear scan keeps the list free of duplicates when the same feature is queried
                // repeatedly.
                for (int i = 0; i < loginedFeatures.Count; i++)
                {
                    if (funId == loginedFeatures[i])
                    {
                        flag = true;
                    }
                }
                if (flag == false)
                {
                    loginedFeatures.Add(funId);
                }
            }
        }
        catch (BitAnswerException)
        {
            // Any licence exception from the feature query shows a message and makes the method
            // return false.
            result = false;
            System.Windows.Forms.MessageBox.Show("未找到可用单机或网络授权");
        }

        //返回功能许可验证结果值
        if (result) return true;
        else return false;
    }

    public static bool SearchAndSetServer()
    {
        bool result = false;
        try
        {
            //获取局域网内授权服务器列表
            string serverXmlInfo = locker.GetInfo("", InfoType.BIT_LIST_SRV_ADDR);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(serverXmlInfo);
            // Expects a serverInfo root whose children carry ip, hostname and port attributes;
            // only the first child is used.
            XmlNodeList serversInfo = xmlDoc.SelectSingleNode("serverInfo").ChildNodes;

            //获取第一个授权服务器的ip地址
            XmlNode server = serversInfo[0];
            string ip = server.Attributes["ip"].InnerText;
            string hostname = server.Attributes["hostname"].InnerText;
            string port = server.Attributes["port"].InnerText;

            //设置授权服务器地址 

            uint porti = uint.Parse(port);
            locker.SetLocalServer(ip, porti, 99000);
            result = true;
        }
        catch (Exception)
        {
            // Any failure, such as an empty list, a missing attribute or an unparsable port,
            // yields false, so QueryFeature skips its retry.
            result = false;
        }

        return result;
    }
}
