/*
 * SOAP client proxy for the activation web service, built on SoapHttpClientProtocol. The
 * synchronous Activate and the Begin/End pair send the same three strings to the service's
 * Activate operation and return its single string result.
 */
namespace BelbeNix.Activation.WebActivationSystem {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ActivationSoap", Namespace="http://tempuri.org/")]
    public class Activation : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public Activation() {
            // Sets the endpoint used by default. The Url property can be changed on an instance
            // before any call.
            this.Url = "http://activation.example/WebActivationSystem/Activation.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Activate(string productName, string productKey, string clientUniqueID) {
            // Invoke sends the arguments in this order and blocks until the reply arrives.
            // Transport or SOAP faults surface as exceptions.
            object[] results = this.Invoke("Activate", new object[] {
                        productName,
                        productKey,
                        clientUniqueID});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Returns at once. The callback runs on completion, and EndActivate must then be called
        /// with the result to get the string or the exception.
        /// </summary>
        public System.IAsyncResult BeginActivate(string productName, string productKey, string clientUniqueID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Activate", new object[] {
                        productName,
                        productKey,
                        clientUniqueID}, callback, asyncState);
        }
        
        public string EndActivate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
