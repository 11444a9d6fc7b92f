// Stand-in for the BitAnswer licence-server client (not BitAnswer): there is no licence server here, so every call refuses
// with BitAnswerException, as the client does when no licence can be had.
using System;

namespace Com.BitAnswer.Library
{
    public enum LoginMode { Auto, Local, Remote, UsbLock }
    public enum InfoType { BIT_LIST_SRV_ADDR }

    public class BitAnswerException : Exception
    {
        public BitAnswerException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public int ErrorCode { get; }
    }

    public class BitAnswer
    {
        static Exception Refuse(string what) => new BitAnswerException(0x106, what + ": no licence server can be reached.");

        public void Login(string url, string sn, LoginMode mode) { throw Refuse("Login"); }
        public void Logout() { throw Refuse("Logout"); }
        public uint QueryFeature(uint featureId) { throw Refuse("QueryFeature " + featureId); }
        public void ReleaseFeature(uint featureId) { throw Refuse("ReleaseFeature " + featureId); }
        public string GetInfo(string sn, InfoType type) { throw Refuse("GetInfo"); }
        public void SetLocalServer(string host, uint port, uint timeoutSeconds) { throw Refuse("SetLocalServer"); }
    }
}
