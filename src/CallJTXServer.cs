/*
 * Wraps calls to a remote workflow server web service behind the IJTXCallJTXServer COM interface,
 * for database export and import, replication node listing, and replication cleanup. Each public
 * method follows the same path: an empty URL returns a neutral value at once; otherwise it builds
 * a fresh service proxy and a caller carrying the current user name, sends one request, and
 * converts the reply. The constructor reads a timeout from the local machine registry once, and
 * every call that sets a timeout reuses that value. Logging and feedback are optional;
 * InitializeLogging may be skipped, and then nothing is logged.
 */
using System;
using System.Data;
using System.Web.Services;
using System.Web.Services.Protocols;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI.JTXJobView;
using ESRI.ArcGIS.JTXUI;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace JTXDesktopSteps
{
	/// <summary>
	/// The fixed Guid gives the class a stable COM identity, so the CLSID stays the same across
	/// builds and registrations.
	/// </summary>
	[Guid("6C65F707-F590-4192-9158-378786101A34")]
	public class CallJTXServer : IJTXCallJTXServer
	{
		/// <summary>
		/// COM registration hooks with empty bodies, so registering or unregistering the assembly
		/// adds no registry entries of its own.
		/// </summary>
		[ComRegisterFunctionAttribute]
		private static void Reg( string regKey )
		{
		}

		[ComUnregisterFunctionAttribute]
		private static void Unreg( string regKey )
		{

		}

		#region IJTXCallJTXServer Members

		/// <summary>
		/// Stays null until InitializeLogging is called, which is why every log call below checks
		/// it first.
		/// </summary>
		private IJTXLogUtilities m_ipLog = null;
		/// <summary>
		/// Default used when the registry key or value is absent or cannot be read as an int; the
		/// constructor may replace it.
		/// </summary>
		private int              m_replicationTimeout = 18000000;
		
		public void InitializeLogging( IJTXLogUtilities pLog )		
		{
			m_ipLog = pLog;
		}

		public CallJTXServer()
		{
			RegistryKey localKey = null;
			try
			{
				localKey = Registry.LocalMachine.OpenSubKey( Constants.LOCALMACHINE_JTX_KEY );
				
				// If the key doesn't exist, it means the machine is unconfigured, so just leave the settings
				// at their current values. 
				if (localKey == null)
				{
					return;
				}
				// A missing value makes GetValue return null and the unboxing cast throw; a value
				// stored as another type also throws. Both land in the catch, which restores the
				// default.
				m_replicationTimeout = ( int ) localKey.GetValue( Constants.REPLICATION_TIMEOUT_KEY );
			}
			catch( Exception )
			{
				m_replicationTimeout = 18000000;
			}
			finally
			{
				// The key is closed on every path, including the early return when the key does
				// not exist.
				if (localKey != null)
					localKey.Close();
			}
		}

		public string ExportDatabase(string strServerURL, IJTXCustomStepFeedback ipFeedback)
		{
			// An empty or null URL is treated as nothing to export, and no request is made.
			if (string.IsNullOrEmpty( strServerURL ))
			{
				return "";
			}
			

			
			JTXServer.WMXSO_WMServer service = new JTXServer.WMXSO_WMServer();
			service.Url = strServerURL;
			service.Timeout = m_replicationTimeout;
			JTXServer.JTXCaller caller = new JTXServer.JTXCaller();
			// Falls back to the Windows account name when the configured system user is empty, so
			// the server always receives some user name.
			caller.Username = ConfigurationCache.GetCurrentSystemUser();
            if (string.IsNullOrEmpty(caller.Username))
				caller.Username = System.Environment.UserName;

			string ret = "";
			try
            {
                if (m_ipLog != null) m_ipLog.LogMessage(5, 1000, "CallJTXServer exporting database from " + strServerURL + ", sending username = " + caller.Username + ", timeout = " + m_replicationTimeout );
                
                ret = service.ExportDatabase(caller);

                if (m_ipLog != null ) m_ipLog.LogMessage(5, 1000, "CallJTXServer finished exporting database from " + strServerURL + ", " +
                                                                    "return JXL length is = " + ret.Length);
			}
			catch( Exception e )
			{
				if( ipFeedback != null )
					ipFeedback.AddMessage( jtxCustomStepMessageType.jtxCustomStepMessageTypeError,  e.Message);

				if( m_ipLog != null )
					m_ipLog.LogMessage( 3, 1000, "CallJTXServer failed to export database from " + strServerURL + ", caught exception: " + e.Message);
				
				// Converts the caught exception to its HRESULT and throws the exception mapped
				// from that code, so a COM caller sees an error code rather than the .NET
				// exception type.
				Marshal.ThrowExceptionForHR( Marshal.GetHRForException( e ) );
			}

            return ret;
        }

        public string ExportDatabaseSince(string strServerURL, DateTime dtSince, IJTXCustomStepFeedback ipFeedback)
        {
            // Same flow as ExportDatabase, except only changes after dtSince are requested and the
            // caught exception is rethrown as is.
            if (string.IsNullOrEmpty(strServerURL))
            {
                return "";
            }



            JTXServer.WMXSO_WMServer service = new JTXServer.WMXSO_WMServer();
            service.Url = strServerURL;
            service.Timeout = m_replicationTimeout;
            JTXServer.JTXCaller caller = new JTXServer.JTXCaller();
            caller.Username = ConfigurationCache.GetCurrentSystemUser();
            if (string.IsNullOrEmpty(caller.Username))
                caller.Username = System.Environment.UserName;

            string ret = "";
            try
            {
                if (m_ipLog != null) m_ipLog.LogMessage(5, 1000, "CallJTXServer exporting database from " + strServerURL + " since " + dtSince.ToString() + ", sending username = " + caller.Username + ", timeout = " + m_replicationTimeout);

                ret = service.ExportDatabaseSince(dtSince, caller);

                if (m_ipLog != null) m_ipLog.LogMessage(5, 1000, "CallJTXServer finished exporting since database from " + strServerURL + ", " +
                                                                    "return JXL length is = " + ret.Length);
            }
            catch (Exception e)
            {
                if (ipFeedback != null)
                    ipFeedback.AddMessage(jtxCustomStepMessageType.jtxCustomStepMessageTypeError, e.Message);

                if (m_ipLog != null)
                    m_ipLog.LogMessage(3, 1000, "CallJTXServer failed to export database since " + dtSince.ToString() + "from " + strServerURL + ", caught exception: " + e.Message);

                // The same exception object is rethrown after the error is reported to the
                // feedback and the log.
                throw e;
            }

            return ret;
        }

        public DateTime ImportDatabase(string strServerURL, bool bMerge, string strJXL, IJTXCustomStepFeedback ipFeedback)
		{
			if (string.IsNullOrEmpty( strServerURL ))
			{
				// DateTime.MinValue marks that no import happened because no server was given.
				return DateTime.MinValue;
			}
			JTXServer.WMXSO_WMServer service = new JTXServer.WMXSO_WMServer();
			service.Url = strServerURL;
			service.Timeout = m_replicationTimeout;
			JTXServer.JTXCaller caller = new JTXServer.JTXCaller();
			caller.Username = ConfigurationCache.GetCurrentSystemUser();
            if (string.IsNullOrEmpty(caller.Username))
				caller.Username = System.Environment.UserName;
			DateTime serverTime = DateTime.MinValue;
			// Preset to the UTC form of MinValue, so this is the value if no server time is ever
			// assigned.
			DateTime result = serverTime.ToUniversalTime();
			try
			{
                if (m_ipLog != null)
                    m_ipLog.LogMessage(5, 1000, "CallJTXServer:ImportDatabase importing JXL of length " + strJXL.Length + "into " + strServerURL + ", Merge = " + bMerge + ", timeout = " + m_replicationTimeout);

                // bMerge and the JXL text are passed through unchanged; the server reply is its
                // own timestamp for the import.
                serverTime = service.ImportDatabase(bMerge, strJXL, caller);

                // The server time is normalized to UTC before it is returned and logged.
                result = serverTime.ToUniversalTime();
                if (m_ipLog != null)
                    m_ipLog.LogMessage(5, 1000, "CallJTXServer:ImportDatabase finished importing the JXL into " + strServerURL + "dtResult (UTC) = " + result.ToString());
            }
			catch( Exception ex )
			{
				if( ipFeedback != null )
				{
					ipFeedback.AddMessage( jtxCustomStepMessageType.jtxCustomStepMessageTypeError,  ex.Message);
				}
                    if (m_ipLog != null)
                        m_ipLog.LogMessage(3, 1000, "CallJTXServer:ImportDatabase failed importing JXL of length " + strJXL.Length + "into " + strServerURL + ", caught exception = " + ex.Message + ", JXL is: ");
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// Errors are swallowed: 0 means no URL was given, -1 means the request failed, and any
		/// other value comes straight from the server.
		/// </summary>
		public int DeleteReplicationInfo(string strServerURL)
		{
			if (string.IsNullOrEmpty( strServerURL ))
			{
				return 0;
			}
			JTXServer.WMXSO_WMServer service = new JTXServer.WMXSO_WMServer();
			service.Url = strServerURL;
			service.Timeout = m_replicationTimeout;
			JTXServer.JTXCaller caller = new JTXServer.JTXCaller();
			caller.Username = ConfigurationCache.GetCurrentSystemUser();
            if (string.IsNullOrEmpty(caller.Username))
				caller.Username = System.Environment.UserName;
			int result = 0;
			try
			{
				result = service.DeleteReplicationInfo(caller);
			}
			catch( Exception )
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Returns null for an empty URL; on failure it reports the error, then rethrows.
		/// </summary>
		public IJTXReplicationNodeSet GetReplicationNodes(string strServerURL, IJTXCustomStepFeedback ipFeedback)
		{
			if (string.IsNullOrEmpty( strServerURL ))
			{
				return null;
			}
			JTXServer.WMXSO_WMServer service = new JTXServer.WMXSO_WMServer();
			service.Url = strServerURL;
			service.Timeout = m_replicationTimeout;
			JTXServer.JTXCaller caller = new JTXServer.JTXCaller();
			caller.Username = ConfigurationCache.GetCurrentSystemUser ();
            if (string.IsNullOrEmpty(caller.Username))
				caller.Username = System.Environment.UserName;

			IJTXReplicationNodeSet nodeSet = null;
			try
			{
				if (m_ipLog != null)
					m_ipLog.LogMessage( 5, 1000, "CallJTXServer:GetReplicationNodes retrieiving replication nodes from " + strServerURL);
				JTXServer.JTXReplicationNode[] replicationNodes = service.GetReplicationNodes(caller);
				if (m_ipLog != null)
					m_ipLog.LogMessage( 5, 1000, "CallJTXServer:GetReplicationNodes Finished retrieiving " + replicationNodes.GetLength( 0 ) + " nodes..");
				// The COM node set is only read through its edit interface here, and the caller
				// receives it through the read interface.
				nodeSet = new JTXReplicationNodeSetClass();
				IJTXReplicationNodeSetEdit nodeSetEdit = ( IJTXReplicationNodeSetEdit ) nodeSet;
				foreach( JTXServer.JTXReplicationNode node in replicationNodes )
				{
					IJTXReplicationNodeEdit nodeEdit = new JTXReplicationNodeClass() as IJTXReplicationNodeEdit;
					nodeEdit.ID = node.ID;
					nodeEdit.Name = node.Name;
					nodeEdit.ServerURL = node.ServerURL;
					nodeEdit.IsParent = node.IsParent;
					nodeEdit.IsConnected = node.IsConnected;
					// A node that has never synchronized has a null LastSync, which becomes
					// DateTime.MinValue because the COM property has no empty state.
					nodeEdit.LastSync = ( node.LastSync.HasValue ? node.LastSync.Value : DateTime.MinValue );
					// Nodes are added in the order the server returned them.
					nodeSetEdit.Add( ( IJTXReplicationNode ) nodeEdit );
				}
			}
			catch( Exception ex )
			{
				if( ipFeedback != null )
				{
					ipFeedback.AddMessage( jtxCustomStepMessageType.jtxCustomStepMessageTypeError, ex.Message);
				}
				if (m_ipLog != null)
					m_ipLog.LogMessage( 3, 1000, "CallJTXServer:GetReplicationNodes from " + strServerURL + " caught exception: " + ex.Message );
				throw ex;
			}
			return nodeSet;
		}

		/// <summary>
		/// Uses the same result convention as DeleteReplicationInfo: 0 for no URL, -1 when the
		/// request throws, otherwise the server's value.
		/// </summary>
		public int CleanupReplicationOutput( string stServerURL, string stOutputFile )
		{
			if (string.IsNullOrEmpty( stServerURL ))
			{
				return 0;
			}
			int result = 0;
			JTXServer.WMXSO_WMServer service = new JTXServer.WMXSO_WMServer();
			service.Url = stServerURL;
			service.Timeout = m_replicationTimeout;
			JTXServer.JTXCaller caller = new JTXServer.JTXCaller();
			caller.Username = ConfigurationCache.GetCurrentSystemUser();
            if (string.IsNullOrEmpty(caller.Username))
				caller.Username = System.Environment.UserName;
			try
			{
				result = service.CleanupReplicationOutput(stOutputFile, caller);
			}
			catch( Exception )
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Builds a proxy and caller but sends no request, so the result is 0 whatever the URL. No
		/// timeout or user name fallback is applied here.
		/// </summary>
		public int CreateJobReplicas(string strServerURL)
		{
			if (string.IsNullOrEmpty( strServerURL ))
			{
				return 0;
			}
			JTXServer.WMXSO_WMServer service = new JTXServer.WMXSO_WMServer();
			service.Url = strServerURL;
			JTXServer.JTXCaller caller = new JTXServer.JTXCaller();
			caller.Username = ConfigurationCache.GetCurrentSystemUser();
			return 0;
		}

		/// <summary>
		/// Like CreateJobReplicas, this sets up a proxy and caller, sends no request and returns 0
		/// for any input.
		/// </summary>
		public int SynchronizeJobReplicas(string strServerURL)
		{
			if (string.IsNullOrEmpty( strServerURL ))
			{
				return 0;
			}
			JTXServer.WMXSO_WMServer service = new JTXServer.WMXSO_WMServer();
			service.Url = strServerURL;
			JTXServer.JTXCaller caller = new JTXServer.JTXCaller();
			caller.Username = ConfigurationCache.GetCurrentSystemUser();
			return 0;
		}

		#endregion
	}
}
