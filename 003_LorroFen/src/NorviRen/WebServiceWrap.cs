/*
 * Static helpers that create a new GLSCommon on each call and forward to it.
 */
using TalteNix.GlsCommon2;
using System;
using System.Windows.Forms;

namespace NorviRen
{
    class WebServiceWrap
    {
        public static bool IsACUsed(string sn, string hd, string ac, string pswd)
        {
            GLSCommon glsCom = new GLSCommon();
            // Unlike GetCurrentTime, any exception here reaches the caller.
            return glsCom.IsACUsed(sn, hd, ac, pswd);
        }
        public static DateTime GetCurrentTime()
        {
            try
            {
                GLSCommon glsCom = new GLSCommon();
                return glsCom.GetCurrentTime();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // On failure the message is shown and default(DateTime) is returned, so the caller
                // can detect failure only by that value.
                return new DateTime();
            }
        }
    }
}
