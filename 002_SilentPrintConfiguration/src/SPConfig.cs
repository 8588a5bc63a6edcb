/*
 * Loads the appSettings section from a fixed configuration file under the common application data
 * folder, picked by application type, and exposes it as a string indexer for reading and writing
 * keys. The constructor does not throw on failure; it records the message in m_ErrorText and may
 * leave the settings unloaded. Each write through the indexer saves the file at once.
 */
using System;
using System.IO;
using System.Configuration;
using SilentPrintTracer;

namespace SilentPrintConfiguration
{
	/// <summary>
	/// SilentPrintConfigExceptions
	/// </summary>
	public class SilentPrintConfigurationException: Exception
	{
		public SilentPrintConfigurationException( string message, Exception innerException): 
			base(message, innerException)
		{}
	}
	/// <summary>
	/// SilentPrintConfigurationFile
	/// </summary>
	public class SilentPrintConfigurationFile
	{
		protected string m_sFilename;
		protected AppSettingsSection m_AppSettings;
		protected System.Configuration.Configuration m_Config;
		public string m_ErrorText="";
		/// <summary>
		/// constructor SilentPrintConfigurationFile
		/// </summary>
		public SilentPrintConfigurationFile( int _nApplicationType)
		{
			Tracer.Trace(string.Format("_nApplicationType={0}", _nApplicationType));
			try
			{
				// Any value other than the two enum members leaves m_sFilename null, so the
				// existence check below fails and the error is recorded.
				switch (_nApplicationType)
				{
					case (int)SilentPrintApplicationTypes.Client:
						m_sFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
							"SilentPrint3 Client", "Configuration", "SilentPrint3_Client.config");
						break;
					case (int)SilentPrintApplicationTypes.Interface:
						m_sFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
							"SilentPrint3 Client", "Configuration", "SilentPrint3_Interface.config");
						break;
				}
				Tracer.Trace(string.Format("m_sFilename={0}", m_sFilename));
				if (!File.Exists(m_sFilename))
				{
					throw new SilentPrintConfigurationException("Unable to locate the SilentPrint3 configuration file at: " + m_sFilename, null);
				}
				ExeConfigurationFileMap aMap = new ExeConfigurationFileMap();
				aMap.ExeConfigFilename = m_sFilename;
				m_Config=System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(aMap, ConfigurationUserLevel.None);
				m_AppSettings = (AppSettingsSection)m_Config.GetSection("appSettings");
				Tracer.Trace(string.Format("{0} keys located within {1}", m_AppSettings.Settings.Count, m_sFilename));
			}
			catch (Exception ex)
			{
				// Errors are not rethrown, so callers must check m_ErrorText; m_AppSettings may
				// then be null and the indexer would throw.
				Tracer.Error(ex);
				m_ErrorText = ex.Message;				
			}
		}
	    /// <summary>
	    /// Indexer
	    /// </summary>
		public string this[string _sKey]
		{
			get
			{
				// A missing key and an empty value both give an empty string.
				if(m_AppSettings.Settings[_sKey]==null)
				{
					return "";
				}
				else
				{
					return m_AppSettings.Settings[_sKey].Value;
				}					
			}			
			set
			{
				try
				{
					// A missing key is added even when value is null; removal applies only to an
					// existing key.
					if (m_AppSettings.Settings[_sKey] == null)
					{
						m_AppSettings.Settings.Add(_sKey, value);
					}
					else if(value==null)
					{
						m_AppSettings.Settings.Remove(_sKey);
					}
					else
					{
						m_AppSettings.Settings[_sKey].Value = value;
					}
					// Every assignment writes the modified settings back to the mapped file.
					m_Config.Save(ConfigurationSaveMode.Modified);
				}
				catch (Exception ex)
				{
					Tracer.Error(ex);
					// The new exception carries the failure's inner exception, not the failure
					// itself.
					throw new SilentPrintConfigurationException( ex.Message, ex.InnerException);
				}
			}
		}
	}
}
