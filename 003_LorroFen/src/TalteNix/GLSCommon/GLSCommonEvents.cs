namespace TalteNix.GlsCommon2 {
  using System;
  using System.ComponentModel;
  
  // Completion delegates and event arguments of the GLSCommon proxy's asynchronous calls.
  
  public delegate void HelloWorldCompletedEventHandler(object sender, HelloWorldCompletedEventArgs e);
  public delegate void GetACSourceStringCompletedEventHandler(object sender, GetACSourceStringCompletedEventArgs e);
  public delegate void GetPurchaseDetailsFromACCompletedEventHandler(object sender, GetPurchaseDetailsFromACCompletedEventArgs e);
  public delegate void ReplaceLicenseCompletedEventHandler(object sender, ReplaceLicenseCompletedEventArgs e);
  public delegate void ReplaceLicenseAndUpdateDBCompletedEventHandler(object sender, ReplaceLicenseAndUpdateDBCompletedEventArgs e);
  public delegate void AddACToHistoryCompletedEventHandler(object sender, AddACToHistoryCompletedEventArgs e);
  public delegate void IsACUsedCompletedEventHandler(object sender, IsACUsedCompletedEventArgs e);
  public delegate void GetPasswordCompletedEventHandler(object sender, GetPasswordCompletedEventArgs e);
  public delegate void GenerateACRemoteCompletedEventHandler(object sender, GenerateACRemoteCompletedEventArgs e);
  public delegate void GenerateACForWebCompletedEventHandler(object sender, GenerateACForWebCompletedEventArgs e);
  public delegate void Generate1WeeksFreeACCompletedEventHandler(object sender, Generate1WeeksFreeACCompletedEventArgs e);
  public delegate void Generate1WeeksFreeAC32CompletedEventHandler(object sender, Generate1WeeksFreeAC32CompletedEventArgs e);
  public delegate void GetPusherIdCompletedEventHandler(object sender, GetPusherIdCompletedEventArgs e);
  public delegate void IsPusherIdCompletedEventHandler(object sender, IsPusherIdCompletedEventArgs e);
  public delegate void SaveReceiverToWebCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
  public delegate void SaveIPAndHDIDCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
  public delegate void SaveIPAndHDIDNameCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
  public delegate void SubmitRequestCompletedEventHandler(object sender, SubmitRequestCompletedEventArgs e);
  public delegate void UpdateUseStatusCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
  public delegate void GetCurrentTimeCompletedEventHandler(object sender, GetCurrentTimeCompletedEventArgs e);
  
  /// <summary>
  /// The result of one completed call: the first of the results the proxy received.
  /// </summary>
  public class ServiceCompletedEventArgs<T> : AsyncCompletedEventArgs {
    private object[] results;
    
    internal ServiceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
      this.results = results;
    }
    
    public T Result {
      get {
        this.RaiseExceptionIfNecessary();
        return ((T)(this.results[0]));
      }
    }
  }
  
  public class HelloWorldCompletedEventArgs : ServiceCompletedEventArgs<string> { internal HelloWorldCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class GetACSourceStringCompletedEventArgs : ServiceCompletedEventArgs<string> { internal GetACSourceStringCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class GetPurchaseDetailsFromACCompletedEventArgs : ServiceCompletedEventArgs<string[]> { internal GetPurchaseDetailsFromACCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class ReplaceLicenseCompletedEventArgs : ServiceCompletedEventArgs<string> { internal ReplaceLicenseCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class ReplaceLicenseAndUpdateDBCompletedEventArgs : ServiceCompletedEventArgs<string> { internal ReplaceLicenseAndUpdateDBCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class AddACToHistoryCompletedEventArgs : ServiceCompletedEventArgs<bool> { internal AddACToHistoryCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class IsACUsedCompletedEventArgs : ServiceCompletedEventArgs<bool> { internal IsACUsedCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class GetPasswordCompletedEventArgs : ServiceCompletedEventArgs<string> { internal GetPasswordCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class GenerateACRemoteCompletedEventArgs : ServiceCompletedEventArgs<string> { internal GenerateACRemoteCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class GenerateACForWebCompletedEventArgs : ServiceCompletedEventArgs<string> { internal GenerateACForWebCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class Generate1WeeksFreeACCompletedEventArgs : ServiceCompletedEventArgs<string> { internal Generate1WeeksFreeACCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class Generate1WeeksFreeAC32CompletedEventArgs : ServiceCompletedEventArgs<string> { internal Generate1WeeksFreeAC32CompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class GetPusherIdCompletedEventArgs : ServiceCompletedEventArgs<string> { internal GetPusherIdCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class IsPusherIdCompletedEventArgs : ServiceCompletedEventArgs<bool> { internal IsPusherIdCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class SubmitRequestCompletedEventArgs : ServiceCompletedEventArgs<bool> { internal SubmitRequestCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
  public class GetCurrentTimeCompletedEventArgs : ServiceCompletedEventArgs<DateTime> { internal GetCurrentTimeCompletedEventArgs(object[] r, Exception e, bool c, object u) : base(r, e, c, u) { } }
}

namespace TalteNix.My {
  
  /// <summary>
  /// Settings of the add-in: the address of the GLSCommon licence service.
  /// </summary>
  internal sealed partial class MySettings : System.Configuration.ApplicationSettingsBase {
    
    private static MySettings defaultInstance = ((MySettings)(System.Configuration.ApplicationSettingsBase.Synchronized(new MySettings())));
    
    public static MySettings Default {
      get {
        return defaultInstance;
      }
    }
    
    [System.Configuration.ApplicationScopedSettingAttribute()]
    [System.Configuration.SpecialSettingAttribute(System.Configuration.SpecialSetting.WebServiceUrl)]
    [System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8079/glscommon.asmx")]
    public string TalteNix_GLSCommon_GLSCommon {
      get {
        return ((string)(this["TalteNix_GLSCommon_GLSCommon"]));
      }
    }
    
    [System.Configuration.ApplicationScopedSettingAttribute()]
    [System.Configuration.SpecialSettingAttribute(System.Configuration.SpecialSetting.WebServiceUrl)]
    [System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8079/WebService.asmx")]
    public string TestGetMessageFromServer_WebReference_WebService {
      get {
        return ((string)(this["TestGetMessageFromServer_WebReference_WebService"]));
      }
    }
  }
}
