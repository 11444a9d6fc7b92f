namespace TestGetMessageFromServer.WebReference {
    
    /// <summary>
    /// The news call of the web service whose completion delegates stand beside this file; its address is the setting
    /// TestGetMessageFromServer_WebReference_WebService.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="WebServiceSoap", Namespace="http://tempuri.org/")]
    public partial class WebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public WebService() {
            this.Url = global::TalteNix.My.MySettings.Default.TestGetMessageFromServer_WebReference_WebService;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DownLoadNews", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DownLoadNews() {
            object[] results = this.Invoke("DownLoadNews", new object[0]);
            return ((string)(results[0]));
        }
    }
}
