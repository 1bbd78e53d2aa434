namespace Zalleren.Net2.CommsServer.TextAnywhere {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://www.textapp.net/")]
    public partial class Service : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SendSMSOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSurveyResponsesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSurveyResponsesWithReferencesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSurveyResponsesAsXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSurveyResponsesWithReferencesAsXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOptedOutSurveyResponsesAsXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllSurveyResponsesAsXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAllSurveyResponsesWithReferencesAsXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUnroutableSurveyResponsesAsXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback EnrolIntoSurveyOperationCompleted;
        
        private System.Threading.SendOrPostCallback EnrolIntoSurveyWithReferenceOperationCompleted;
        
        private System.Threading.SendOrPostCallback EnrolBatchIntoSurveyOperationCompleted;
        
        private System.Threading.SendOrPostCallback CancelParticipantOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSMSStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSMSReplyOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSMSInboundOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSubscribersOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendPremiumSMSOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPremiumSMSInboundOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPremiumSMSStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCreditsLeftOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestSendSMSOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestServiceOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public Service() {
            this.Url = global::Zalleren.Net2.CommsServer.Properties.Settings.Default.Zalleren_Net2_CommsServer_TextAnywhere_Service;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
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
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event SendSMSCompletedEventHandler SendSMSCompleted;
        
        public event GetSurveyResponsesCompletedEventHandler GetSurveyResponsesCompleted;
        
        public event GetSurveyResponsesWithReferencesCompletedEventHandler GetSurveyResponsesWithReferencesCompleted;
        
        public event GetSurveyResponsesAsXMLCompletedEventHandler GetSurveyResponsesAsXMLCompleted;
        
        public event GetSurveyResponsesWithReferencesAsXMLCompletedEventHandler GetSurveyResponsesWithReferencesAsXMLCompleted;
        
        public event GetOptedOutSurveyResponsesAsXMLCompletedEventHandler GetOptedOutSurveyResponsesAsXMLCompleted;
        
        public event GetAllSurveyResponsesAsXMLCompletedEventHandler GetAllSurveyResponsesAsXMLCompleted;
        
        public event GetAllSurveyResponsesWithReferencesAsXMLCompletedEventHandler GetAllSurveyResponsesWithReferencesAsXMLCompleted;
        
        public event GetUnroutableSurveyResponsesAsXMLCompletedEventHandler GetUnroutableSurveyResponsesAsXMLCompleted;
        
        public event EnrolIntoSurveyCompletedEventHandler EnrolIntoSurveyCompleted;
        
        public event EnrolIntoSurveyWithReferenceCompletedEventHandler EnrolIntoSurveyWithReferenceCompleted;
        
        public event EnrolBatchIntoSurveyCompletedEventHandler EnrolBatchIntoSurveyCompleted;
        
        public event CancelParticipantCompletedEventHandler CancelParticipantCompleted;
        
        public event GetSMSStatusCompletedEventHandler GetSMSStatusCompleted;
        
        public event GetSMSReplyCompletedEventHandler GetSMSReplyCompleted;
        
        public event GetSMSInboundCompletedEventHandler GetSMSInboundCompleted;
        
        public event GetSubscribersCompletedEventHandler GetSubscribersCompleted;
        
        public event SendPremiumSMSCompletedEventHandler SendPremiumSMSCompleted;
        
        public event GetPremiumSMSInboundCompletedEventHandler GetPremiumSMSInboundCompleted;
        
        public event GetPremiumSMSStatusCompletedEventHandler GetPremiumSMSStatusCompleted;
        
        public event GetCreditsLeftCompletedEventHandler GetCreditsLeftCompleted;
        
        public event TestSendSMSCompletedEventHandler TestSendSMSCompleted;
        
        public event TestServiceCompletedEventHandler TestServiceCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/SendSMS", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SendSMS(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string originator, string destinations, string body, long validity, int characterSetID, int replyMethodID, string replyData, string statusNotificationUrl) {
            object[] results = this.Invoke("SendSMS", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientBillingReference,
                        clientMessageReference,
                        originator,
                        destinations,
                        body,
                        validity,
                        characterSetID,
                        replyMethodID,
                        replyData,
                        statusNotificationUrl});
            return ((string)(results[0]));
        }
        
        public void SendSMSAsync(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string originator, string destinations, string body, long validity, int characterSetID, int replyMethodID, string replyData, string statusNotificationUrl) {
            this.SendSMSAsync(returnCSVString, externalLogin, password, clientBillingReference, clientMessageReference, originator, destinations, body, validity, characterSetID, replyMethodID, replyData, statusNotificationUrl, null);
        }
        
        public void SendSMSAsync(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string originator, string destinations, string body, long validity, int characterSetID, int replyMethodID, string replyData, string statusNotificationUrl, object userState) {
            if ((this.SendSMSOperationCompleted == null)) {
                this.SendSMSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendSMSOperationCompleted);
            }
            this.InvokeAsync("SendSMS", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientBillingReference,
                        clientMessageReference,
                        originator,
                        destinations,
                        body,
                        validity,
                        characterSetID,
                        replyMethodID,
                        replyData,
                        statusNotificationUrl}, this.SendSMSOperationCompleted, userState);
        }
        
        private void OnSendSMSOperationCompleted(object arg) {
            if ((this.SendSMSCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendSMSCompleted(this, new SendSMSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetSurveyResponses", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSurveyResponses(bool returnCSVString, string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            object[] results = this.Invoke("GetSurveyResponses", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void GetSurveyResponsesAsync(bool returnCSVString, string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            this.GetSurveyResponsesAsync(returnCSVString, externalLogin, password, clientEnrolmentReference, startDate, endDate, surveyID, null);
        }
        
        public void GetSurveyResponsesAsync(bool returnCSVString, string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, object userState) {
            if ((this.GetSurveyResponsesOperationCompleted == null)) {
                this.GetSurveyResponsesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSurveyResponsesOperationCompleted);
            }
            this.InvokeAsync("GetSurveyResponses", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID}, this.GetSurveyResponsesOperationCompleted, userState);
        }
        
        private void OnGetSurveyResponsesOperationCompleted(object arg) {
            if ((this.GetSurveyResponsesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSurveyResponsesCompleted(this, new GetSurveyResponsesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetSurveyResponsesWithReferences", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSurveyResponsesWithReferences(bool returnCSVString, string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            object[] results = this.Invoke("GetSurveyResponsesWithReferences", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void GetSurveyResponsesWithReferencesAsync(bool returnCSVString, string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            this.GetSurveyResponsesWithReferencesAsync(returnCSVString, externalLogin, password, clientEnrolmentReference, startDate, endDate, surveyID, null);
        }
        
        public void GetSurveyResponsesWithReferencesAsync(bool returnCSVString, string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, object userState) {
            if ((this.GetSurveyResponsesWithReferencesOperationCompleted == null)) {
                this.GetSurveyResponsesWithReferencesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSurveyResponsesWithReferencesOperationCompleted);
            }
            this.InvokeAsync("GetSurveyResponsesWithReferences", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID}, this.GetSurveyResponsesWithReferencesOperationCompleted, userState);
        }
        
        private void OnGetSurveyResponsesWithReferencesOperationCompleted(object arg) {
            if ((this.GetSurveyResponsesWithReferencesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSurveyResponsesWithReferencesCompleted(this, new GetSurveyResponsesWithReferencesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetSurveyResponsesAsXML", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSurveyResponsesAsXML(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            object[] results = this.Invoke("GetSurveyResponsesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void GetSurveyResponsesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            this.GetSurveyResponsesAsXMLAsync(externalLogin, password, clientEnrolmentReference, startDate, endDate, surveyID, null);
        }
        
        public void GetSurveyResponsesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, object userState) {
            if ((this.GetSurveyResponsesAsXMLOperationCompleted == null)) {
                this.GetSurveyResponsesAsXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSurveyResponsesAsXMLOperationCompleted);
            }
            this.InvokeAsync("GetSurveyResponsesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID}, this.GetSurveyResponsesAsXMLOperationCompleted, userState);
        }
        
        private void OnGetSurveyResponsesAsXMLOperationCompleted(object arg) {
            if ((this.GetSurveyResponsesAsXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSurveyResponsesAsXMLCompleted(this, new GetSurveyResponsesAsXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetSurveyResponsesWithReferencesAsXML", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSurveyResponsesWithReferencesAsXML(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            object[] results = this.Invoke("GetSurveyResponsesWithReferencesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void GetSurveyResponsesWithReferencesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            this.GetSurveyResponsesWithReferencesAsXMLAsync(externalLogin, password, clientEnrolmentReference, startDate, endDate, surveyID, null);
        }
        
        public void GetSurveyResponsesWithReferencesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, object userState) {
            if ((this.GetSurveyResponsesWithReferencesAsXMLOperationCompleted == null)) {
                this.GetSurveyResponsesWithReferencesAsXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSurveyResponsesWithReferencesAsXMLOperationCompleted);
            }
            this.InvokeAsync("GetSurveyResponsesWithReferencesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID}, this.GetSurveyResponsesWithReferencesAsXMLOperationCompleted, userState);
        }
        
        private void OnGetSurveyResponsesWithReferencesAsXMLOperationCompleted(object arg) {
            if ((this.GetSurveyResponsesWithReferencesAsXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSurveyResponsesWithReferencesAsXMLCompleted(this, new GetSurveyResponsesWithReferencesAsXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetOptedOutSurveyResponsesAsXML", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetOptedOutSurveyResponsesAsXML(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, bool validOnly) {
            object[] results = this.Invoke("GetOptedOutSurveyResponsesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID,
                        validOnly});
            return ((string)(results[0]));
        }
        
        public void GetOptedOutSurveyResponsesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, bool validOnly) {
            this.GetOptedOutSurveyResponsesAsXMLAsync(externalLogin, password, clientEnrolmentReference, startDate, endDate, surveyID, validOnly, null);
        }
        
        public void GetOptedOutSurveyResponsesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, bool validOnly, object userState) {
            if ((this.GetOptedOutSurveyResponsesAsXMLOperationCompleted == null)) {
                this.GetOptedOutSurveyResponsesAsXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOptedOutSurveyResponsesAsXMLOperationCompleted);
            }
            this.InvokeAsync("GetOptedOutSurveyResponsesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID,
                        validOnly}, this.GetOptedOutSurveyResponsesAsXMLOperationCompleted, userState);
        }
        
        private void OnGetOptedOutSurveyResponsesAsXMLOperationCompleted(object arg) {
            if ((this.GetOptedOutSurveyResponsesAsXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOptedOutSurveyResponsesAsXMLCompleted(this, new GetOptedOutSurveyResponsesAsXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetAllSurveyResponsesAsXML", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAllSurveyResponsesAsXML(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            object[] results = this.Invoke("GetAllSurveyResponsesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void GetAllSurveyResponsesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            this.GetAllSurveyResponsesAsXMLAsync(externalLogin, password, clientEnrolmentReference, startDate, endDate, surveyID, null);
        }
        
        public void GetAllSurveyResponsesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, object userState) {
            if ((this.GetAllSurveyResponsesAsXMLOperationCompleted == null)) {
                this.GetAllSurveyResponsesAsXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllSurveyResponsesAsXMLOperationCompleted);
            }
            this.InvokeAsync("GetAllSurveyResponsesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID}, this.GetAllSurveyResponsesAsXMLOperationCompleted, userState);
        }
        
        private void OnGetAllSurveyResponsesAsXMLOperationCompleted(object arg) {
            if ((this.GetAllSurveyResponsesAsXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllSurveyResponsesAsXMLCompleted(this, new GetAllSurveyResponsesAsXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetAllSurveyResponsesWithReferencesAsXML", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAllSurveyResponsesWithReferencesAsXML(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            object[] results = this.Invoke("GetAllSurveyResponsesWithReferencesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void GetAllSurveyResponsesWithReferencesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            this.GetAllSurveyResponsesWithReferencesAsXMLAsync(externalLogin, password, clientEnrolmentReference, startDate, endDate, surveyID, null);
        }
        
        public void GetAllSurveyResponsesWithReferencesAsXMLAsync(string externalLogin, string password, string clientEnrolmentReference, System.DateTime startDate, System.DateTime endDate, long surveyID, object userState) {
            if ((this.GetAllSurveyResponsesWithReferencesAsXMLOperationCompleted == null)) {
                this.GetAllSurveyResponsesWithReferencesAsXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllSurveyResponsesWithReferencesAsXMLOperationCompleted);
            }
            this.InvokeAsync("GetAllSurveyResponsesWithReferencesAsXML", new object[] {
                        externalLogin,
                        password,
                        clientEnrolmentReference,
                        startDate,
                        endDate,
                        surveyID}, this.GetAllSurveyResponsesWithReferencesAsXMLOperationCompleted, userState);
        }
        
        private void OnGetAllSurveyResponsesWithReferencesAsXMLOperationCompleted(object arg) {
            if ((this.GetAllSurveyResponsesWithReferencesAsXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllSurveyResponsesWithReferencesAsXMLCompleted(this, new GetAllSurveyResponsesWithReferencesAsXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetUnroutableSurveyResponsesAsXML", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUnroutableSurveyResponsesAsXML(string externalLogin, string password, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            object[] results = this.Invoke("GetUnroutableSurveyResponsesAsXML", new object[] {
                        externalLogin,
                        password,
                        startDate,
                        endDate,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void GetUnroutableSurveyResponsesAsXMLAsync(string externalLogin, string password, System.DateTime startDate, System.DateTime endDate, long surveyID) {
            this.GetUnroutableSurveyResponsesAsXMLAsync(externalLogin, password, startDate, endDate, surveyID, null);
        }
        
        public void GetUnroutableSurveyResponsesAsXMLAsync(string externalLogin, string password, System.DateTime startDate, System.DateTime endDate, long surveyID, object userState) {
            if ((this.GetUnroutableSurveyResponsesAsXMLOperationCompleted == null)) {
                this.GetUnroutableSurveyResponsesAsXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUnroutableSurveyResponsesAsXMLOperationCompleted);
            }
            this.InvokeAsync("GetUnroutableSurveyResponsesAsXML", new object[] {
                        externalLogin,
                        password,
                        startDate,
                        endDate,
                        surveyID}, this.GetUnroutableSurveyResponsesAsXMLOperationCompleted, userState);
        }
        
        private void OnGetUnroutableSurveyResponsesAsXMLOperationCompleted(object arg) {
            if ((this.GetUnroutableSurveyResponsesAsXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUnroutableSurveyResponsesAsXMLCompleted(this, new GetUnroutableSurveyResponsesAsXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/EnrolIntoSurvey", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EnrolIntoSurvey(bool returnCSVString, string externalLogin, string password, string destinations, long surveyID) {
            object[] results = this.Invoke("EnrolIntoSurvey", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        destinations,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void EnrolIntoSurveyAsync(bool returnCSVString, string externalLogin, string password, string destinations, long surveyID) {
            this.EnrolIntoSurveyAsync(returnCSVString, externalLogin, password, destinations, surveyID, null);
        }
        
        public void EnrolIntoSurveyAsync(bool returnCSVString, string externalLogin, string password, string destinations, long surveyID, object userState) {
            if ((this.EnrolIntoSurveyOperationCompleted == null)) {
                this.EnrolIntoSurveyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnrolIntoSurveyOperationCompleted);
            }
            this.InvokeAsync("EnrolIntoSurvey", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        destinations,
                        surveyID}, this.EnrolIntoSurveyOperationCompleted, userState);
        }
        
        private void OnEnrolIntoSurveyOperationCompleted(object arg) {
            if ((this.EnrolIntoSurveyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnrolIntoSurveyCompleted(this, new EnrolIntoSurveyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/EnrolIntoSurveyWithReference", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EnrolIntoSurveyWithReference(bool returnCSVString, string externalLogin, string password, string destinations, long surveyID, string clientEnrolmentReference) {
            object[] results = this.Invoke("EnrolIntoSurveyWithReference", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        destinations,
                        surveyID,
                        clientEnrolmentReference});
            return ((string)(results[0]));
        }
        
        public void EnrolIntoSurveyWithReferenceAsync(bool returnCSVString, string externalLogin, string password, string destinations, long surveyID, string clientEnrolmentReference) {
            this.EnrolIntoSurveyWithReferenceAsync(returnCSVString, externalLogin, password, destinations, surveyID, clientEnrolmentReference, null);
        }
        
        public void EnrolIntoSurveyWithReferenceAsync(bool returnCSVString, string externalLogin, string password, string destinations, long surveyID, string clientEnrolmentReference, object userState) {
            if ((this.EnrolIntoSurveyWithReferenceOperationCompleted == null)) {
                this.EnrolIntoSurveyWithReferenceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnrolIntoSurveyWithReferenceOperationCompleted);
            }
            this.InvokeAsync("EnrolIntoSurveyWithReference", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        destinations,
                        surveyID,
                        clientEnrolmentReference}, this.EnrolIntoSurveyWithReferenceOperationCompleted, userState);
        }
        
        private void OnEnrolIntoSurveyWithReferenceOperationCompleted(object arg) {
            if ((this.EnrolIntoSurveyWithReferenceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnrolIntoSurveyWithReferenceCompleted(this, new EnrolIntoSurveyWithReferenceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/EnrolBatchIntoSurvey", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EnrolBatchIntoSurvey(bool returnCSVString, string externalLogin, string password, string enrolmentBatchXML) {
            object[] results = this.Invoke("EnrolBatchIntoSurvey", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        enrolmentBatchXML});
            return ((string)(results[0]));
        }
        
        public void EnrolBatchIntoSurveyAsync(bool returnCSVString, string externalLogin, string password, string enrolmentBatchXML) {
            this.EnrolBatchIntoSurveyAsync(returnCSVString, externalLogin, password, enrolmentBatchXML, null);
        }
        
        public void EnrolBatchIntoSurveyAsync(bool returnCSVString, string externalLogin, string password, string enrolmentBatchXML, object userState) {
            if ((this.EnrolBatchIntoSurveyOperationCompleted == null)) {
                this.EnrolBatchIntoSurveyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnrolBatchIntoSurveyOperationCompleted);
            }
            this.InvokeAsync("EnrolBatchIntoSurvey", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        enrolmentBatchXML}, this.EnrolBatchIntoSurveyOperationCompleted, userState);
        }
        
        private void OnEnrolBatchIntoSurveyOperationCompleted(object arg) {
            if ((this.EnrolBatchIntoSurveyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnrolBatchIntoSurveyCompleted(this, new EnrolBatchIntoSurveyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/CancelParticipant", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CancelParticipant(bool returnCSVString, string externalLogin, string password, string number, long surveyID) {
            object[] results = this.Invoke("CancelParticipant", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        number,
                        surveyID});
            return ((string)(results[0]));
        }
        
        public void CancelParticipantAsync(bool returnCSVString, string externalLogin, string password, string number, long surveyID) {
            this.CancelParticipantAsync(returnCSVString, externalLogin, password, number, surveyID, null);
        }
        
        public void CancelParticipantAsync(bool returnCSVString, string externalLogin, string password, string number, long surveyID, object userState) {
            if ((this.CancelParticipantOperationCompleted == null)) {
                this.CancelParticipantOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCancelParticipantOperationCompleted);
            }
            this.InvokeAsync("CancelParticipant", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        number,
                        surveyID}, this.CancelParticipantOperationCompleted, userState);
        }
        
        private void OnCancelParticipantOperationCompleted(object arg) {
            if ((this.CancelParticipantCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CancelParticipantCompleted(this, new CancelParticipantCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetSMSStatus", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSMSStatus(bool returnCSVString, string externalLogin, string password, string clientMessageReference) {
            object[] results = this.Invoke("GetSMSStatus", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientMessageReference});
            return ((string)(results[0]));
        }
        
        public void GetSMSStatusAsync(bool returnCSVString, string externalLogin, string password, string clientMessageReference) {
            this.GetSMSStatusAsync(returnCSVString, externalLogin, password, clientMessageReference, null);
        }
        
        public void GetSMSStatusAsync(bool returnCSVString, string externalLogin, string password, string clientMessageReference, object userState) {
            if ((this.GetSMSStatusOperationCompleted == null)) {
                this.GetSMSStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSMSStatusOperationCompleted);
            }
            this.InvokeAsync("GetSMSStatus", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientMessageReference}, this.GetSMSStatusOperationCompleted, userState);
        }
        
        private void OnGetSMSStatusOperationCompleted(object arg) {
            if ((this.GetSMSStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSMSStatusCompleted(this, new GetSMSStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetSMSReply", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSMSReply(bool returnCSVString, string externalLogin, string password, string clientMessageReference) {
            object[] results = this.Invoke("GetSMSReply", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientMessageReference});
            return ((string)(results[0]));
        }
        
        public void GetSMSReplyAsync(bool returnCSVString, string externalLogin, string password, string clientMessageReference) {
            this.GetSMSReplyAsync(returnCSVString, externalLogin, password, clientMessageReference, null);
        }
        
        public void GetSMSReplyAsync(bool returnCSVString, string externalLogin, string password, string clientMessageReference, object userState) {
            if ((this.GetSMSReplyOperationCompleted == null)) {
                this.GetSMSReplyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSMSReplyOperationCompleted);
            }
            this.InvokeAsync("GetSMSReply", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientMessageReference}, this.GetSMSReplyOperationCompleted, userState);
        }
        
        private void OnGetSMSReplyOperationCompleted(object arg) {
            if ((this.GetSMSReplyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSMSReplyCompleted(this, new GetSMSReplyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetSMSInbound", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSMSInbound(bool returnCSVString, string externalLogin, string password, string number, string keyword) {
            object[] results = this.Invoke("GetSMSInbound", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        number,
                        keyword});
            return ((string)(results[0]));
        }
        
        public void GetSMSInboundAsync(bool returnCSVString, string externalLogin, string password, string number, string keyword) {
            this.GetSMSInboundAsync(returnCSVString, externalLogin, password, number, keyword, null);
        }
        
        public void GetSMSInboundAsync(bool returnCSVString, string externalLogin, string password, string number, string keyword, object userState) {
            if ((this.GetSMSInboundOperationCompleted == null)) {
                this.GetSMSInboundOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSMSInboundOperationCompleted);
            }
            this.InvokeAsync("GetSMSInbound", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        number,
                        keyword}, this.GetSMSInboundOperationCompleted, userState);
        }
        
        private void OnGetSMSInboundOperationCompleted(object arg) {
            if ((this.GetSMSInboundCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSMSInboundCompleted(this, new GetSMSInboundCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetSubscribers", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSubscribers(bool returnCSVString, string externalLogin, string password, string number, string keyword) {
            object[] results = this.Invoke("GetSubscribers", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        number,
                        keyword});
            return ((string)(results[0]));
        }
        
        public void GetSubscribersAsync(bool returnCSVString, string externalLogin, string password, string number, string keyword) {
            this.GetSubscribersAsync(returnCSVString, externalLogin, password, number, keyword, null);
        }
        
        public void GetSubscribersAsync(bool returnCSVString, string externalLogin, string password, string number, string keyword, object userState) {
            if ((this.GetSubscribersOperationCompleted == null)) {
                this.GetSubscribersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSubscribersOperationCompleted);
            }
            this.InvokeAsync("GetSubscribers", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        number,
                        keyword}, this.GetSubscribersOperationCompleted, userState);
        }
        
        private void OnGetSubscribersOperationCompleted(object arg) {
            if ((this.GetSubscribersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSubscribersCompleted(this, new GetSubscribersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/SendPremiumSMS", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SendPremiumSMS(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string rbid, string body, long validity, int characterSetID, string statusNotificationUrl) {
            object[] results = this.Invoke("SendPremiumSMS", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientBillingReference,
                        clientMessageReference,
                        rbid,
                        body,
                        validity,
                        characterSetID,
                        statusNotificationUrl});
            return ((string)(results[0]));
        }
        
        public void SendPremiumSMSAsync(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string rbid, string body, long validity, int characterSetID, string statusNotificationUrl) {
            this.SendPremiumSMSAsync(returnCSVString, externalLogin, password, clientBillingReference, clientMessageReference, rbid, body, validity, characterSetID, statusNotificationUrl, null);
        }
        
        public void SendPremiumSMSAsync(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string rbid, string body, long validity, int characterSetID, string statusNotificationUrl, object userState) {
            if ((this.SendPremiumSMSOperationCompleted == null)) {
                this.SendPremiumSMSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendPremiumSMSOperationCompleted);
            }
            this.InvokeAsync("SendPremiumSMS", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientBillingReference,
                        clientMessageReference,
                        rbid,
                        body,
                        validity,
                        characterSetID,
                        statusNotificationUrl}, this.SendPremiumSMSOperationCompleted, userState);
        }
        
        private void OnSendPremiumSMSOperationCompleted(object arg) {
            if ((this.SendPremiumSMSCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendPremiumSMSCompleted(this, new SendPremiumSMSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetPremiumSMSInbound", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPremiumSMSInbound(bool returnCSVString, string externalLogin, string password, string shortcode, string keyword) {
            object[] results = this.Invoke("GetPremiumSMSInbound", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        shortcode,
                        keyword});
            return ((string)(results[0]));
        }
        
        public void GetPremiumSMSInboundAsync(bool returnCSVString, string externalLogin, string password, string shortcode, string keyword) {
            this.GetPremiumSMSInboundAsync(returnCSVString, externalLogin, password, shortcode, keyword, null);
        }
        
        public void GetPremiumSMSInboundAsync(bool returnCSVString, string externalLogin, string password, string shortcode, string keyword, object userState) {
            if ((this.GetPremiumSMSInboundOperationCompleted == null)) {
                this.GetPremiumSMSInboundOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPremiumSMSInboundOperationCompleted);
            }
            this.InvokeAsync("GetPremiumSMSInbound", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        shortcode,
                        keyword}, this.GetPremiumSMSInboundOperationCompleted, userState);
        }
        
        private void OnGetPremiumSMSInboundOperationCompleted(object arg) {
            if ((this.GetPremiumSMSInboundCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPremiumSMSInboundCompleted(this, new GetPremiumSMSInboundCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetPremiumSMSStatus", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPremiumSMSStatus(bool returnCSVString, string externalLogin, string password, string clientMessageReference) {
            object[] results = this.Invoke("GetPremiumSMSStatus", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientMessageReference});
            return ((string)(results[0]));
        }
        
        public void GetPremiumSMSStatusAsync(bool returnCSVString, string externalLogin, string password, string clientMessageReference) {
            this.GetPremiumSMSStatusAsync(returnCSVString, externalLogin, password, clientMessageReference, null);
        }
        
        public void GetPremiumSMSStatusAsync(bool returnCSVString, string externalLogin, string password, string clientMessageReference, object userState) {
            if ((this.GetPremiumSMSStatusOperationCompleted == null)) {
                this.GetPremiumSMSStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPremiumSMSStatusOperationCompleted);
            }
            this.InvokeAsync("GetPremiumSMSStatus", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientMessageReference}, this.GetPremiumSMSStatusOperationCompleted, userState);
        }
        
        private void OnGetPremiumSMSStatusOperationCompleted(object arg) {
            if ((this.GetPremiumSMSStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPremiumSMSStatusCompleted(this, new GetPremiumSMSStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/GetCreditsLeft", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCreditsLeft(bool returnCSVString, string externalLogin, string password) {
            object[] results = this.Invoke("GetCreditsLeft", new object[] {
                        returnCSVString,
                        externalLogin,
                        password});
            return ((string)(results[0]));
        }
        
        public void GetCreditsLeftAsync(bool returnCSVString, string externalLogin, string password) {
            this.GetCreditsLeftAsync(returnCSVString, externalLogin, password, null);
        }
        
        public void GetCreditsLeftAsync(bool returnCSVString, string externalLogin, string password, object userState) {
            if ((this.GetCreditsLeftOperationCompleted == null)) {
                this.GetCreditsLeftOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCreditsLeftOperationCompleted);
            }
            this.InvokeAsync("GetCreditsLeft", new object[] {
                        returnCSVString,
                        externalLogin,
                        password}, this.GetCreditsLeftOperationCompleted, userState);
        }
        
        private void OnGetCreditsLeftOperationCompleted(object arg) {
            if ((this.GetCreditsLeftCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCreditsLeftCompleted(this, new GetCreditsLeftCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/TestSendSMS", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string TestSendSMS(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string originator, string destinations, string body, long validity, int characterSetID, int replyMethodID, string replyData, string statusNotificationUrl) {
            object[] results = this.Invoke("TestSendSMS", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientBillingReference,
                        clientMessageReference,
                        originator,
                        destinations,
                        body,
                        validity,
                        characterSetID,
                        replyMethodID,
                        replyData,
                        statusNotificationUrl});
            return ((string)(results[0]));
        }
        
        public void TestSendSMSAsync(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string originator, string destinations, string body, long validity, int characterSetID, int replyMethodID, string replyData, string statusNotificationUrl) {
            this.TestSendSMSAsync(returnCSVString, externalLogin, password, clientBillingReference, clientMessageReference, originator, destinations, body, validity, characterSetID, replyMethodID, replyData, statusNotificationUrl, null);
        }
        
        public void TestSendSMSAsync(bool returnCSVString, string externalLogin, string password, string clientBillingReference, string clientMessageReference, string originator, string destinations, string body, long validity, int characterSetID, int replyMethodID, string replyData, string statusNotificationUrl, object userState) {
            if ((this.TestSendSMSOperationCompleted == null)) {
                this.TestSendSMSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTestSendSMSOperationCompleted);
            }
            this.InvokeAsync("TestSendSMS", new object[] {
                        returnCSVString,
                        externalLogin,
                        password,
                        clientBillingReference,
                        clientMessageReference,
                        originator,
                        destinations,
                        body,
                        validity,
                        characterSetID,
                        replyMethodID,
                        replyData,
                        statusNotificationUrl}, this.TestSendSMSOperationCompleted, userState);
        }
        
        private void OnTestSendSMSOperationCompleted(object arg) {
            if ((this.TestSendSMSCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TestSendSMSCompleted(this, new TestSendSMSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.textapp.net/TestService", RequestNamespace="http://www.textapp.net/", ResponseNamespace="http://www.textapp.net/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string TestService(bool returnCSVString, string externalLogin, string password) {
            object[] results = this.Invoke("TestService", new object[] {
                        returnCSVString,
                        externalLogin,
                        password});
            return ((string)(results[0]));
        }
        
        public void TestServiceAsync(bool returnCSVString, string externalLogin, string password) {
            this.TestServiceAsync(returnCSVString, externalLogin, password, null);
        }
        
        public void TestServiceAsync(bool returnCSVString, string externalLogin, string password, object userState) {
            if ((this.TestServiceOperationCompleted == null)) {
                this.TestServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTestServiceOperationCompleted);
            }
            this.InvokeAsync("TestService", new object[] {
                        returnCSVString,
                        externalLogin,
                        password}, this.TestServiceOperationCompleted, userState);
        }
        
        private void OnTestServiceOperationCompleted(object arg) {
            if ((this.TestServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TestServiceCompleted(this, new TestServiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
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
