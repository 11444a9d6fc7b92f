namespace TalteNix.GlsCommon2 {
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Web.Services;
  using System.Web.Services.Protocols;
  using System.Xml.Serialization;
  
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Web.Services.WebServiceBindingAttribute(Name="GLSCommonSoap", Namespace="http://tempuri.org/")]
  public class GLSCommon : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private System.Threading.SendOrPostCallback HelloWorldOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetACSourceStringOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetPurchaseDetailsFromACOperationCompleted;
    
    private System.Threading.SendOrPostCallback ReplaceLicenseOperationCompleted;
    
    private System.Threading.SendOrPostCallback ReplaceLicenseAndUpdateDBOperationCompleted;
    
    private System.Threading.SendOrPostCallback AddACToHistoryOperationCompleted;
    
    private System.Threading.SendOrPostCallback IsACUsedOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetPasswordOperationCompleted;
    
    private System.Threading.SendOrPostCallback GenerateACRemoteOperationCompleted;
    
    private System.Threading.SendOrPostCallback GenerateACForWebOperationCompleted;
    
    private System.Threading.SendOrPostCallback Generate1WeeksFreeACOperationCompleted;
    
    private System.Threading.SendOrPostCallback Generate1WeeksFreeAC32OperationCompleted;
    
    private System.Threading.SendOrPostCallback GetPusherIdOperationCompleted;
    
    private System.Threading.SendOrPostCallback IsPusherIdOperationCompleted;
    
    private System.Threading.SendOrPostCallback SaveReceiverToWebOperationCompleted;
    
    private System.Threading.SendOrPostCallback SaveIPAndHDIDOperationCompleted;
    
    private System.Threading.SendOrPostCallback SaveIPAndHDIDNameOperationCompleted;
    
    private System.Threading.SendOrPostCallback SubmitRequestOperationCompleted;
    
    private System.Threading.SendOrPostCallback UpdateUseStatusOperationCompleted;
    
    private System.Threading.SendOrPostCallback GetCurrentTimeOperationCompleted;
    
    private bool useDefaultCredentialsSetExplicitly;
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public GLSCommon() {
      this.Url = global::TalteNix.My.MySettings.Default.TalteNix_GLSCommon_GLSCommon;
      if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
        this.UseDefaultCredentials = true;
        this.useDefaultCredentialsSetExplicitly = false;
      }
      else {
        this.useDefaultCredentialsSetExplicitly = true;
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public new string Url {
      get {
        return base.Url;
      }
      set {
        if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
              && (this.useDefaultCredentialsSetExplicitly == false)) 
              && (this.IsLocalFileSystemWebService(value) == false))) {
          base.UseDefaultCredentials = false;
        }
        base.Url = value;
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public new bool UseDefaultCredentials {
      get {
        return base.UseDefaultCredentials;
      }
      set {
        base.UseDefaultCredentials = value;
        this.useDefaultCredentialsSetExplicitly = true;
      }
    }
    
    public event HelloWorldCompletedEventHandler HelloWorldCompleted;
    
    public event GetACSourceStringCompletedEventHandler GetACSourceStringCompleted;
    
    public event GetPurchaseDetailsFromACCompletedEventHandler GetPurchaseDetailsFromACCompleted;
    
    public event ReplaceLicenseCompletedEventHandler ReplaceLicenseCompleted;
    
    public event ReplaceLicenseAndUpdateDBCompletedEventHandler ReplaceLicenseAndUpdateDBCompleted;
    
    public event AddACToHistoryCompletedEventHandler AddACToHistoryCompleted;
    
    public event IsACUsedCompletedEventHandler IsACUsedCompleted;
    
    public event GetPasswordCompletedEventHandler GetPasswordCompleted;
    
    public event GenerateACRemoteCompletedEventHandler GenerateACRemoteCompleted;
    
    public event GenerateACForWebCompletedEventHandler GenerateACForWebCompleted;
    
    public event Generate1WeeksFreeACCompletedEventHandler Generate1WeeksFreeACCompleted;
    
    public event Generate1WeeksFreeAC32CompletedEventHandler Generate1WeeksFreeAC32Completed;
    
    public event GetPusherIdCompletedEventHandler GetPusherIdCompleted;
    
    public event IsPusherIdCompletedEventHandler IsPusherIdCompleted;
    
    public event SaveReceiverToWebCompletedEventHandler SaveReceiverToWebCompleted;
    
    public event SaveIPAndHDIDCompletedEventHandler SaveIPAndHDIDCompleted;
    
    public event SaveIPAndHDIDNameCompletedEventHandler SaveIPAndHDIDNameCompleted;
    
    public event SubmitRequestCompletedEventHandler SubmitRequestCompleted;
    
    public event UpdateUseStatusCompletedEventHandler UpdateUseStatusCompleted;
    
    public event GetCurrentTimeCompletedEventHandler GetCurrentTimeCompleted;
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/HelloWorld", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string HelloWorld() {
      object[] results = this.Invoke("HelloWorld", new object[0]);
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void HelloWorldAsync() {
      this.HelloWorldAsync(null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void HelloWorldAsync(object userState) {
      if ((this.HelloWorldOperationCompleted == null)) {
        this.HelloWorldOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHelloWorldOperationCompleted);
      }
      this.InvokeAsync("HelloWorld", new object[0], this.HelloWorldOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnHelloWorldOperationCompleted(object arg) {
      if ((this.HelloWorldCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.HelloWorldCompleted(this, new HelloWorldCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetACSourceString", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string GetACSourceString(string AC) {
      object[] results = this.Invoke("GetACSourceString", new object[] {
            AC});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetACSourceStringAsync(string AC) {
      this.GetACSourceStringAsync(AC, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetACSourceStringAsync(string AC, object userState) {
      if ((this.GetACSourceStringOperationCompleted == null)) {
        this.GetACSourceStringOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetACSourceStringOperationCompleted);
      }
      this.InvokeAsync("GetACSourceString", new object[] {
            AC}, this.GetACSourceStringOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGetACSourceStringOperationCompleted(object arg) {
      if ((this.GetACSourceStringCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.GetACSourceStringCompleted(this, new GetACSourceStringCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPurchaseDetailsFromAC", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string[] GetPurchaseDetailsFromAC(string AC) {
      object[] results = this.Invoke("GetPurchaseDetailsFromAC", new object[] {
            AC});
      return ((string[])(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetPurchaseDetailsFromACAsync(string AC) {
      this.GetPurchaseDetailsFromACAsync(AC, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetPurchaseDetailsFromACAsync(string AC, object userState) {
      if ((this.GetPurchaseDetailsFromACOperationCompleted == null)) {
        this.GetPurchaseDetailsFromACOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPurchaseDetailsFromACOperationCompleted);
      }
      this.InvokeAsync("GetPurchaseDetailsFromAC", new object[] {
            AC}, this.GetPurchaseDetailsFromACOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGetPurchaseDetailsFromACOperationCompleted(object arg) {
      if ((this.GetPurchaseDetailsFromACCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.GetPurchaseDetailsFromACCompleted(this, new GetPurchaseDetailsFromACCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReplaceLicense", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string ReplaceLicense(string newMachineId, string lastAC, string psw) {
      object[] results = this.Invoke("ReplaceLicense", new object[] {
            newMachineId,
            lastAC,
            psw});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void ReplaceLicenseAsync(string newMachineId, string lastAC, string psw) {
      this.ReplaceLicenseAsync(newMachineId, lastAC, psw, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void ReplaceLicenseAsync(string newMachineId, string lastAC, string psw, object userState) {
      if ((this.ReplaceLicenseOperationCompleted == null)) {
        this.ReplaceLicenseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReplaceLicenseOperationCompleted);
      }
      this.InvokeAsync("ReplaceLicense", new object[] {
            newMachineId,
            lastAC,
            psw}, this.ReplaceLicenseOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnReplaceLicenseOperationCompleted(object arg) {
      if ((this.ReplaceLicenseCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.ReplaceLicenseCompleted(this, new ReplaceLicenseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReplaceLicenseAndUpdateDB", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string ReplaceLicenseAndUpdateDB(string newMachineId, string lastACPure, string psw) {
      object[] results = this.Invoke("ReplaceLicenseAndUpdateDB", new object[] {
            newMachineId,
            lastACPure,
            psw});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void ReplaceLicenseAndUpdateDBAsync(string newMachineId, string lastACPure, string psw) {
      this.ReplaceLicenseAndUpdateDBAsync(newMachineId, lastACPure, psw, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void ReplaceLicenseAndUpdateDBAsync(string newMachineId, string lastACPure, string psw, object userState) {
      if ((this.ReplaceLicenseAndUpdateDBOperationCompleted == null)) {
        this.ReplaceLicenseAndUpdateDBOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReplaceLicenseAndUpdateDBOperationCompleted);
      }
      this.InvokeAsync("ReplaceLicenseAndUpdateDB", new object[] {
            newMachineId,
            lastACPure,
            psw}, this.ReplaceLicenseAndUpdateDBOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnReplaceLicenseAndUpdateDBOperationCompleted(object arg) {
      if ((this.ReplaceLicenseAndUpdateDBCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.ReplaceLicenseAndUpdateDBCompleted(this, new ReplaceLicenseAndUpdateDBCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddACToHistory", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool AddACToHistory(string SN, string requestCode, string newMachineRequestCode, string AC, string psw) {
      object[] results = this.Invoke("AddACToHistory", new object[] {
            SN,
            requestCode,
            newMachineRequestCode,
            AC,
            psw});
      return ((bool)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void AddACToHistoryAsync(string SN, string requestCode, string newMachineRequestCode, string AC, string psw) {
      this.AddACToHistoryAsync(SN, requestCode, newMachineRequestCode, AC, psw, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void AddACToHistoryAsync(string SN, string requestCode, string newMachineRequestCode, string AC, string psw, object userState) {
      if ((this.AddACToHistoryOperationCompleted == null)) {
        this.AddACToHistoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddACToHistoryOperationCompleted);
      }
      this.InvokeAsync("AddACToHistory", new object[] {
            SN,
            requestCode,
            newMachineRequestCode,
            AC,
            psw}, this.AddACToHistoryOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnAddACToHistoryOperationCompleted(object arg) {
      if ((this.AddACToHistoryCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.AddACToHistoryCompleted(this, new AddACToHistoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IsACUsed", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool IsACUsed(string SN, string requestCode, string AC, string psw) {
      object[] results = this.Invoke("IsACUsed", new object[] {
            SN,
            requestCode,
            AC,
            psw});
      return ((bool)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void IsACUsedAsync(string SN, string requestCode, string AC, string psw) {
      this.IsACUsedAsync(SN, requestCode, AC, psw, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void IsACUsedAsync(string SN, string requestCode, string AC, string psw, object userState) {
      if ((this.IsACUsedOperationCompleted == null)) {
        this.IsACUsedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsACUsedOperationCompleted);
      }
      this.InvokeAsync("IsACUsed", new object[] {
            SN,
            requestCode,
            AC,
            psw}, this.IsACUsedOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnIsACUsedOperationCompleted(object arg) {
      if ((this.IsACUsedCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.IsACUsedCompleted(this, new IsACUsedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPassword", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string GetPassword(string staffName) {
      object[] results = this.Invoke("GetPassword", new object[] {
            staffName});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetPasswordAsync(string staffName) {
      this.GetPasswordAsync(staffName, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetPasswordAsync(string staffName, object userState) {
      if ((this.GetPasswordOperationCompleted == null)) {
        this.GetPasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPasswordOperationCompleted);
      }
      this.InvokeAsync("GetPassword", new object[] {
            staffName}, this.GetPasswordOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGetPasswordOperationCompleted(object arg) {
      if ((this.GetPasswordCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.GetPasswordCompleted(this, new GetPasswordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GenerateACRemote", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string GenerateACRemote(string sourceString, string staffName, string password, string companyName, string AuthType, int number, string psw) {
      object[] results = this.Invoke("GenerateACRemote", new object[] {
            sourceString,
            staffName,
            password,
            companyName,
            AuthType,
            number,
            psw});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GenerateACRemoteAsync(string sourceString, string staffName, string password, string companyName, string AuthType, int number, string psw) {
      this.GenerateACRemoteAsync(sourceString, staffName, password, companyName, AuthType, number, psw, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GenerateACRemoteAsync(string sourceString, string staffName, string password, string companyName, string AuthType, int number, string psw, object userState) {
      if ((this.GenerateACRemoteOperationCompleted == null)) {
        this.GenerateACRemoteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerateACRemoteOperationCompleted);
      }
      this.InvokeAsync("GenerateACRemote", new object[] {
            sourceString,
            staffName,
            password,
            companyName,
            AuthType,
            number,
            psw}, this.GenerateACRemoteOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGenerateACRemoteOperationCompleted(object arg) {
      if ((this.GenerateACRemoteCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.GenerateACRemoteCompleted(this, new GenerateACRemoteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GenerateACForWeb", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string GenerateACForWeb(string sourceString, string psw) {
      object[] results = this.Invoke("GenerateACForWeb", new object[] {
            sourceString,
            psw});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GenerateACForWebAsync(string sourceString, string psw) {
      this.GenerateACForWebAsync(sourceString, psw, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GenerateACForWebAsync(string sourceString, string psw, object userState) {
      if ((this.GenerateACForWebOperationCompleted == null)) {
        this.GenerateACForWebOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerateACForWebOperationCompleted);
      }
      this.InvokeAsync("GenerateACForWeb", new object[] {
            sourceString,
            psw}, this.GenerateACForWebOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGenerateACForWebOperationCompleted(object arg) {
      if ((this.GenerateACForWebCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.GenerateACForWebCompleted(this, new GenerateACForWebCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Generate1WeeksFreeAC", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string Generate1WeeksFreeAC(string requestCode, string companyName, string name, string cellphone, string email, int authPeriod, string psw) {
      object[] results = this.Invoke("Generate1WeeksFreeAC", new object[] {
            requestCode,
            companyName,
            name,
            cellphone,
            email,
            authPeriod,
            psw});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void Generate1WeeksFreeACAsync(string requestCode, string companyName, string name, string cellphone, string email, int authPeriod, string psw) {
      this.Generate1WeeksFreeACAsync(requestCode, companyName, name, cellphone, email, authPeriod, psw, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void Generate1WeeksFreeACAsync(string requestCode, string companyName, string name, string cellphone, string email, int authPeriod, string psw, object userState) {
      if ((this.Generate1WeeksFreeACOperationCompleted == null)) {
        this.Generate1WeeksFreeACOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerate1WeeksFreeACOperationCompleted);
      }
      this.InvokeAsync("Generate1WeeksFreeAC", new object[] {
            requestCode,
            companyName,
            name,
            cellphone,
            email,
            authPeriod,
            psw}, this.Generate1WeeksFreeACOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGenerate1WeeksFreeACOperationCompleted(object arg) {
      if ((this.Generate1WeeksFreeACCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.Generate1WeeksFreeACCompleted(this, new Generate1WeeksFreeACCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Generate1WeeksFreeAC32", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string Generate1WeeksFreeAC32(string requestCode, string companyName, string name, string cellphone, string email, int authPeriod, string psw, string fullHDId) {
      object[] results = this.Invoke("Generate1WeeksFreeAC32", new object[] {
            requestCode,
            companyName,
            name,
            cellphone,
            email,
            authPeriod,
            psw,
            fullHDId});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void Generate1WeeksFreeAC32Async(string requestCode, string companyName, string name, string cellphone, string email, int authPeriod, string psw, string fullHDId) {
      this.Generate1WeeksFreeAC32Async(requestCode, companyName, name, cellphone, email, authPeriod, psw, fullHDId, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void Generate1WeeksFreeAC32Async(string requestCode, string companyName, string name, string cellphone, string email, int authPeriod, string psw, string fullHDId, object userState) {
      if ((this.Generate1WeeksFreeAC32OperationCompleted == null)) {
        this.Generate1WeeksFreeAC32OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerate1WeeksFreeAC32OperationCompleted);
      }
      this.InvokeAsync("Generate1WeeksFreeAC32", new object[] {
            requestCode,
            companyName,
            name,
            cellphone,
            email,
            authPeriod,
            psw,
            fullHDId}, this.Generate1WeeksFreeAC32OperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGenerate1WeeksFreeAC32OperationCompleted(object arg) {
      if ((this.Generate1WeeksFreeAC32Completed != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.Generate1WeeksFreeAC32Completed(this, new Generate1WeeksFreeAC32CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPusherId", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string GetPusherId(string receiver) {
      object[] results = this.Invoke("GetPusherId", new object[] {
            receiver});
      return ((string)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetPusherIdAsync(string receiver) {
      this.GetPusherIdAsync(receiver, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetPusherIdAsync(string receiver, object userState) {
      if ((this.GetPusherIdOperationCompleted == null)) {
        this.GetPusherIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPusherIdOperationCompleted);
      }
      this.InvokeAsync("GetPusherId", new object[] {
            receiver}, this.GetPusherIdOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGetPusherIdOperationCompleted(object arg) {
      if ((this.GetPusherIdCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.GetPusherIdCompleted(this, new GetPusherIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IsPusherId", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool IsPusherId(string pusher) {
      object[] results = this.Invoke("IsPusherId", new object[] {
            pusher});
      return ((bool)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void IsPusherIdAsync(string pusher) {
      this.IsPusherIdAsync(pusher, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void IsPusherIdAsync(string pusher, object userState) {
      if ((this.IsPusherIdOperationCompleted == null)) {
        this.IsPusherIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsPusherIdOperationCompleted);
      }
      this.InvokeAsync("IsPusherId", new object[] {
            pusher}, this.IsPusherIdOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnIsPusherIdOperationCompleted(object arg) {
      if ((this.IsPusherIdCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.IsPusherIdCompleted(this, new IsPusherIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SaveReceiverToWeb", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SaveReceiverToWeb(string pusher, string receiver) {
      this.Invoke("SaveReceiverToWeb", new object[] {
            pusher,
            receiver});
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void SaveReceiverToWebAsync(string pusher, string receiver) {
      this.SaveReceiverToWebAsync(pusher, receiver, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void SaveReceiverToWebAsync(string pusher, string receiver, object userState) {
      if ((this.SaveReceiverToWebOperationCompleted == null)) {
        this.SaveReceiverToWebOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveReceiverToWebOperationCompleted);
      }
      this.InvokeAsync("SaveReceiverToWeb", new object[] {
            pusher,
            receiver}, this.SaveReceiverToWebOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnSaveReceiverToWebOperationCompleted(object arg) {
      if ((this.SaveReceiverToWebCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.SaveReceiverToWebCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SaveIPAndHDID", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SaveIPAndHDID(string publicIP, string city, string hdID, string kmVersion) {
      this.Invoke("SaveIPAndHDID", new object[] {
            publicIP,
            city,
            hdID,
            kmVersion});
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void SaveIPAndHDIDAsync(string publicIP, string city, string hdID, string kmVersion) {
      this.SaveIPAndHDIDAsync(publicIP, city, hdID, kmVersion, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void SaveIPAndHDIDAsync(string publicIP, string city, string hdID, string kmVersion, object userState) {
      if ((this.SaveIPAndHDIDOperationCompleted == null)) {
        this.SaveIPAndHDIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveIPAndHDIDOperationCompleted);
      }
      this.InvokeAsync("SaveIPAndHDID", new object[] {
            publicIP,
            city,
            hdID,
            kmVersion}, this.SaveIPAndHDIDOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnSaveIPAndHDIDOperationCompleted(object arg) {
      if ((this.SaveIPAndHDIDCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.SaveIPAndHDIDCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SaveIPAndHDIDName", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SaveIPAndHDIDName(string publicIP, string city, string hdID, string kmVersion, string hostName) {
      this.Invoke("SaveIPAndHDIDName", new object[] {
            publicIP,
            city,
            hdID,
            kmVersion,
            hostName});
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void SaveIPAndHDIDNameAsync(string publicIP, string city, string hdID, string kmVersion, string hostName) {
      this.SaveIPAndHDIDNameAsync(publicIP, city, hdID, kmVersion, hostName, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void SaveIPAndHDIDNameAsync(string publicIP, string city, string hdID, string kmVersion, string hostName, object userState) {
      if ((this.SaveIPAndHDIDNameOperationCompleted == null)) {
        this.SaveIPAndHDIDNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveIPAndHDIDNameOperationCompleted);
      }
      this.InvokeAsync("SaveIPAndHDIDName", new object[] {
            publicIP,
            city,
            hdID,
            kmVersion,
            hostName}, this.SaveIPAndHDIDNameOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnSaveIPAndHDIDNameOperationCompleted(object arg) {
      if ((this.SaveIPAndHDIDNameCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.SaveIPAndHDIDNameCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SubmitRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool SubmitRequest(string content, string name, string phone, string QQ, string email, string city, string kmVersion) {
      object[] results = this.Invoke("SubmitRequest", new object[] {
            content,
            name,
            phone,
            QQ,
            email,
            city,
            kmVersion});
      return ((bool)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void SubmitRequestAsync(string content, string name, string phone, string QQ, string email, string city, string kmVersion) {
      this.SubmitRequestAsync(content, name, phone, QQ, email, city, kmVersion, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void SubmitRequestAsync(string content, string name, string phone, string QQ, string email, string city, string kmVersion, object userState) {
      if ((this.SubmitRequestOperationCompleted == null)) {
        this.SubmitRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitRequestOperationCompleted);
      }
      this.InvokeAsync("SubmitRequest", new object[] {
            content,
            name,
            phone,
            QQ,
            email,
            city,
            kmVersion}, this.SubmitRequestOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnSubmitRequestOperationCompleted(object arg) {
      if ((this.SubmitRequestCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.SubmitRequestCompleted(this, new SubmitRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateUseStatus", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void UpdateUseStatus(string city, string HDID, string version, int freeCount, int trialCount) {
      this.Invoke("UpdateUseStatus", new object[] {
            city,
            HDID,
            version,
            freeCount,
            trialCount});
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void UpdateUseStatusAsync(string city, string HDID, string version, int freeCount, int trialCount) {
      this.UpdateUseStatusAsync(city, HDID, version, freeCount, trialCount, null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void UpdateUseStatusAsync(string city, string HDID, string version, int freeCount, int trialCount, object userState) {
      if ((this.UpdateUseStatusOperationCompleted == null)) {
        this.UpdateUseStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateUseStatusOperationCompleted);
      }
      this.InvokeAsync("UpdateUseStatus", new object[] {
            city,
            HDID,
            version,
            freeCount,
            trialCount}, this.UpdateUseStatusOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnUpdateUseStatusOperationCompleted(object arg) {
      if ((this.UpdateUseStatusCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.UpdateUseStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCurrentTime", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public System.DateTime GetCurrentTime() {
      object[] results = this.Invoke("GetCurrentTime", new object[0]);
      return ((System.DateTime)(results[0]));
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetCurrentTimeAsync() {
      this.GetCurrentTimeAsync(null);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public void GetCurrentTimeAsync(object userState) {
      if ((this.GetCurrentTimeOperationCompleted == null)) {
        this.GetCurrentTimeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCurrentTimeOperationCompleted);
      }
      this.InvokeAsync("GetCurrentTime", new object[0], this.GetCurrentTimeOperationCompleted, userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private void OnGetCurrentTimeOperationCompleted(object arg) {
      if ((this.GetCurrentTimeCompleted != null)) {
        System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
        this.GetCurrentTimeCompleted(this, new GetCurrentTimeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    public new void CancelAsync(object userState) {
      base.CancelAsync(userState);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1586.0")]
    private bool IsLocalFileSystemWebService(string url) {
      if (((url == null) 
            || (url == string.Empty))) {
        return false;
      }
      System.Uri wsUri = new System.Uri(url);
      if (((wsUri.Port >= 1024) 
            && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
        return true;
      }
      return false;
    }
  }
}
