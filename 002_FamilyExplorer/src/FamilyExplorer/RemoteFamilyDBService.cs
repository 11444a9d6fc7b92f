namespace FamilyExplorer.RemoteFamilyDBService {
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Web.Services;
  using System.Web.Services.Protocols;
  using System.Xml.Serialization;
  
  
  /// <summary>
  /// Client proxy of the family server's FamilyService (SOAP 1.1); its Url comes from the add-in's settings.
  /// </summary>
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Web.Services.WebServiceBindingAttribute(Name="FamilyServiceSoap", Namespace="http://tempuri.org/")]
  public class FamilyService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    public FamilyService() {
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SearchData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public SearchResult[] SearchData(string[] categories, int version, bool visible, string key, string keyword) {
      object[] results = this.Invoke("SearchData", new object[] {categories, version, visible, key, keyword});
      return ((SearchResult[])(results[0]));
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/InsertData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool InsertData(string fileName, string path, string category, string directory, string version) {
      object[] results = this.Invoke("InsertData", new object[] {fileName, path, category, directory, version});
      return ((bool)(results[0]));
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool DeleteData(string path) {
      object[] results = this.Invoke("DeleteData", new object[] {path});
      return ((bool)(results[0]));
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EditPathData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool EditPathData(string oldPath, string newPath) {
      object[] results = this.Invoke("EditPathData", new object[] {oldPath, newPath});
      return ((bool)(results[0]));
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EditCateGoryData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public bool EditCateGoryData(string category, string path) {
      object[] results = this.Invoke("EditCateGoryData", new object[] {category, path});
      return ((bool)(results[0]));
    }
  }
  
  /// <summary>
  /// One family found by SearchData.
  /// </summary>
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
  public partial class SearchResult {
    
    public string Path { get; set; }
  }
}
