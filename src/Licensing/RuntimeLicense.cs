/*
 * Reads the signing certificate of the current process's main executable and takes the
 * SERIALNUMBER value from its subject as the license key. The executable path is looked up once
 * and cached in a static field, while the certificate is read again on each construction. Dispose
 * only clears the key.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace NortaRix.Lib.WPF.Licensing
{
	/// <summary>
	/// Runtime component license
	/// Allows to access the embedded license key
	/// </summary>
	internal class RuntimeLicense : System.ComponentModel.License
	{
		#region Fields

		string m_LicenseKey;
		/// <summary>
		/// Static, so the first constructor call fills it and later instances reuse that path.
		/// </summary>
		static string m_FileName;

		#endregion 
		
		#region Props
		
		public override string LicenseKey
		{
			get { return m_LicenseKey; }
		}

		#endregion 
		
		#region Methods
		
		/// <summary>
		/// Splits the subject on commas and returns the trimmed value of the first part shaped as
		/// SERIALNUMBER=value, matched case-insensitively. For example, "CN=App, SERIALNUMBER=AB12"
		/// gives "AB12". A part with more than one '=' is skipped, and an empty string is returned
		/// when nothing matches.
		/// </summary>
		internal static string ExtractCommonNameFromDN( string subject )
		{
			if ( string.IsNullOrWhiteSpace( subject ) ) throw new ArgumentNullException( "subject" );

			string[] items = subject.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
			string item = null;
			for ( int i = 0; i < items.Length; i++ )
			{
				item = items[ i ].Trim();
				if ( items[ i ].Trim().StartsWith( "SERIALNUMBER", StringComparison.OrdinalIgnoreCase ) )
				{
					string[] parts = item.Split( new char[] { '=' } );
					if ( parts.Length == 2 && string.Equals( parts[ 0 ].Trim(), "SERIALNUMBER", StringComparison.OrdinalIgnoreCase ) )
						return parts[ 1 ].Trim(); // found match!
				}
			}
			return "";
		}
		
		#endregion 
		
		#region ctor
		
		internal RuntimeLicense()
		{
			if ( m_FileName == null )
			{
				using ( Process process = Process.GetCurrentProcess() )
					m_FileName = process.MainModule.FileName;
			}

			// Read the signing certificate of the running executable.
			using ( X509Certificate iX509Certificate = X509Certificate.CreateFromSignedFile( m_FileName ) )
			{				
				// The serial number in the certificate's subject is the license key
				m_LicenseKey = ExtractCommonNameFromDN( iX509Certificate.Subject );
			}
		}

		#endregion ctor


		#region Methods
		
		public override void Dispose()
		{
			m_LicenseKey = null;
		}

		#endregion 

	}
}
