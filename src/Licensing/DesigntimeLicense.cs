/*
 * Holds a license key given at construction, returns it through LicenseKey, and clears it on
 * Dispose.
 */
namespace NortaRix.Lib.WPF.Licensing
{
	/// <summary>
	/// Defines designtime license for the components.
	/// </summary>
	internal class DesigntimeLicense : System.ComponentModel.License
	{
		#region Fields

		string m_LicenseKey;

		#endregion 
		
		#region Props
		
		public override string LicenseKey
		{
			get { return m_LicenseKey; }
		}

		#endregion 


		#region ctor

		internal DesigntimeLicense( string licenseKey )
		{
			m_LicenseKey = licenseKey;
		}

		#endregion ctor


		#region Methods
		
		public override void Dispose()
		{
			// Once disposed, LicenseKey returns null rather than the original key.
			m_LicenseKey = null;
		}
		
		#endregion 
	}

}
