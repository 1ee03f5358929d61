using System;
using System.ComponentModel;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace NortaRix.Lib.WPF.Licensing
{
	/// <summary>
	/// Licensing Provider.
	/// </summary>
	internal class LicenseProvider : System.ComponentModel.LicenseProvider
	{
		#region ctor
		
		/// <summary>
		/// This runs once before the first use of the type. If it throws, every later use of the
		/// type fails with TypeInitializationException. CreateFromSignedFile also throws when the
		/// assembly carries no signature.
		/// </summary>
		static LicenseProvider()
		{
			// The assembly itself must be signed with the expected certificate.
			using ( X509Certificate certificate = X509Certificate.CreateFromSignedFile( Assembly.GetExecutingAssembly().Location ) )
			{
				// The library's own signing certificate must carry the expected serial.
				if ( RuntimeLicense.ExtractCommonNameFromDN( certificate.Subject ) != "LICENSE-SERIAL-PLACEHOLDER" )
					throw new LicenseException( typeof( LicenseProvider ) );
			}
		}
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Design mode always gets a license with an empty key, so designers never fail here. At
		/// runtime the executable's serial is compared.
		/// </summary>
		public override System.ComponentModel.License GetLicense(
			LicenseContext context,
			Type type,
			object instance,
			bool allowExceptions
			)
		{
			// We distinguish between design and runtime licenses.
			if ( context.UsageMode == LicenseUsageMode.Runtime )
			{
				// Runtime license
				// Simply return a license.
				// However, throw an exception if license not available, unless
				// allowExceptions is false
				RuntimeLicense license = new RuntimeLicense();

				// Make sure that the key is correct
				if( license.LicenseKey == "LICENSE-SERIAL-PLACEHOLDER" )
					return license;
				else if (allowExceptions)
				{
					// When allowExceptions is false, the runtime branch returns null instead of
					// throwing.
					if( instance == null )
						throw new LicenseException( type );
					else
						throw new LicenseException( type, instance, "Your license is invalid" );
				}
				else
					return null;
			}
			else
			{
				// Design time License
				// Return a license with empty key.
				return new DesigntimeLicense( "" );
			}
		}
		
		#endregion
	}
}
