/*
 * Wraps six operations of the server's replication web service as typed methods on a SOAP HTTP
 * client. Each method hands its arguments, in declaration order, to SoapHttpClientProtocol.Invoke
 * under its own method name, then casts the first element of the returned array to its result
 * type. A JTXCaller goes as the last argument of every call. JTXCaller and JTXReplicationNode are
 * serialized in the same namespace as the operations, so their XML elements match the service's
 * schema.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace JTXDesktopSteps.JTXServer
{
    /// <summary>
    /// Client of the workflow server's replication web service, in the form of a generated web
    /// reference: each operation is a document/literal SOAP call in the service's namespace.
    /// </summary>
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "WMXSO_WMServerSoap", Namespace = WMXSO_WMServer.ServiceNamespace)]
    public partial class WMXSO_WMServer : SoapHttpClientProtocol
    {
        /// <summary>
        /// One namespace serves the binding, every SOAP action, the request and response wrappers
        /// and both data types. It must equal the namespace the service declares, since it forms
        /// each action, for example urn:JTXServer/ExportDatabase.
        /// </summary>
        public const string ServiceNamespace = "urn:JTXServer";

        /// <summary>
        /// Wrapped literal style: the request body is one element named after the operation, with
        /// one child per parameter, and the result is read from the matching response wrapper
        /// element.
        /// </summary>
        [SoapDocumentMethod(ServiceNamespace + "/ExportDatabase", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ExportDatabase(JTXCaller caller)
        {
            // Invoke finds this method's SOAP attributes by the name given, so the string must
            // stay equal to the method name, and the array must follow the parameter order. A
            // fault sent by the server surfaces as a SoapException.
            object[] results = this.Invoke("ExportDatabase", new object[] { caller });
            // Index 0 of the results array holds the operation's return value.
            return ((string)(results[0]));
        }

        [SoapDocumentMethod(ServiceNamespace + "/ExportDatabaseSince", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ExportDatabaseSince(DateTime since, JTXCaller caller)
        {
            object[] results = this.Invoke("ExportDatabaseSince", new object[] { since, caller });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod(ServiceNamespace + "/ImportDatabase", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DateTime ImportDatabase(bool merge, string jxl, JTXCaller caller)
        {
            object[] results = this.Invoke("ImportDatabase", new object[] { merge, jxl, caller });
            return ((DateTime)(results[0]));
        }

        [SoapDocumentMethod(ServiceNamespace + "/DeleteReplicationInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int DeleteReplicationInfo(JTXCaller caller)
        {
            object[] results = this.Invoke("DeleteReplicationInfo", new object[] { caller });
            return ((int)(results[0]));
        }

        [SoapDocumentMethod(ServiceNamespace + "/GetReplicationNodes", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public JTXReplicationNode[] GetReplicationNodes(JTXCaller caller)
        {
            object[] results = this.Invoke("GetReplicationNodes", new object[] { caller });
            return ((JTXReplicationNode[])(results[0]));
        }

        [SoapDocumentMethod(ServiceNamespace + "/CleanupReplicationOutput", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int CleanupReplicationOutput(string outputFile, JTXCaller caller)
        {
            object[] results = this.Invoke("CleanupReplicationOutput", new object[] { outputFile, caller });
            return ((int)(results[0]));
        }
    }

    /// <summary>
    /// Who makes the call.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = WMXSO_WMServer.ServiceNamespace)]
    public partial class JTXCaller
    {
        public string Username { get; set; }
    }

    /// <summary>
    /// A replication node as the server reports it; LastSync is empty for a node never synchronised.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = WMXSO_WMServer.ServiceNamespace)]
    public partial class JTXReplicationNode
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string ServerURL { get; set; }
        public bool IsParent { get; set; }
        public bool IsConnected { get; set; }
        /// <summary>
        /// IsNullable makes a null time travel as an element marked nil instead of being left out,
        /// and a nil element reads back as null.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public DateTime? LastSync { get; set; }
    }
}
