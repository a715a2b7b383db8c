using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Portal.DocAttachedService
{
    /// <summary>
    /// SOAP client of the WebAttached service. Its address is the appSettings entry WebAttachedUrl.
    /// </summary>
    [GeneratedCode("System.Web.Services", "4.7.2556.0"), DebuggerStepThrough, DesignerCategory("code")]
    [WebServiceBinding(Name = "WebAttachedSoap", Namespace = "http://tempuri.org/")]
    public class WebAttached : SoapHttpClientProtocol
    {
        public WebAttached()
        {
            this.Url = ConfigurationManager.AppSettings["WebAttachedUrl"];
        }

        [SoapDocumentMethod("http://tempuri.org/checkToPCNO", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataTable checkToPCNO(string PCNO, int flag, string user, string key)
        {
            object[] results = this.Invoke("checkToPCNO", new object[] { PCNO, flag, user, key });
            return (DataTable)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ADDPCNO", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ADDPCNO(string PCNO, string txtCompany, string txtPhone, string txtUser, string txtuserName, string user, string key)
        {
            object[] results = this.Invoke("ADDPCNO", new object[] { PCNO, txtCompany, txtPhone, txtUser, txtuserName, user, key });
            return (int)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/UpdatePCNO", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int UpdatePCNO(string PCNO, string txtCompany, string txtPhone, string txtUser, string txtuserName, string user, string key)
        {
            object[] results = this.Invoke("UpdatePCNO", new object[] { PCNO, txtCompany, txtPhone, txtUser, txtuserName, user, key });
            return (int)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/Add", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int Add(ServiceDocAttached[] list)
        {
            object[] results = this.Invoke("Add", new object[] { list });
            return (int)results[0];
        }
    }

    /// <summary>
    /// One attachment record as the service receives it.
    /// </summary>
    [GeneratedCode("System.Xml", "4.7.2556.0"), Serializable, DebuggerStepThrough, DesignerCategory("code")]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ServiceDocAttached
    {
        public string CustomsCode { get; set; }
        public string EntryId { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public string CreatePerson { get; set; }
        public DateTime CreateTime { get; set; }
        public string State { get; set; }
        public string CompanyCode { get; set; }
        public string CreateCode { get; set; }
    }

    [GeneratedCode("System.Web.Services", "4.7.2556.0"), DebuggerStepThrough, DesignerCategory("code")]
    public class checkToPCNOCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal checkToPCNOCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public DataTable Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (DataTable)this.results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.7.2556.0"), DebuggerStepThrough, DesignerCategory("code")]
    public class ADDPCNOCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal ADDPCNOCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (int)this.results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.7.2556.0"), DebuggerStepThrough, DesignerCategory("code")]
    public class UpdatePCNOCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal UpdatePCNOCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (int)this.results[0];
            }
        }
    }

    [GeneratedCode("System.Web.Services", "4.7.2556.0"), DebuggerStepThrough, DesignerCategory("code")]
    public class AddCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal AddCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (int)this.results[0];
            }
        }
    }
}
