#pragma warning disable 1591

namespace QuaviLor.Dashboard.BugSubmissionService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BugSubmissionServiceSoap", Namespace="http://tempuri.org/")]
    public class BugSubmissionService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public BugSubmissionService() {
            // Each new instance points at a fixed endpoint; callers can assign Url afterwards to
            // target a different server.
            this.Url = "http://203.0.113.10:8081/BugSubmission.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SubmitException", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SubmitException(string strException) {
            this.Invoke("SubmitException", new object[] {
                        strException});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSubmitException(string strException, System.AsyncCallback callback, object asyncState) {
            // Starts the call without blocking; the returned IAsyncResult must be passed to
            // EndSubmitException, which completes the call and rethrows any error from the
            // service.
            return this.BeginInvoke("SubmitException", new object[] {
                        strException}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSubmitException(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SubmitException_B3Up", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SubmitException_B3Up(string strException, string strVersion) {
            this.Invoke("SubmitException_B3Up", new object[] {
                        strException,
                        strVersion});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSubmitException_B3Up(string strException, string strVersion, System.AsyncCallback callback, object asyncState) {
            // The argument order here must match the synchronous call, since the base class maps
            // array positions onto the operation's parameters in order.
            return this.BeginInvoke("SubmitException_B3Up", new object[] {
                        strException,
                        strVersion}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSubmitException_B3Up(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
}

#pragma warning restore 1591
