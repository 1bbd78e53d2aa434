/*
 * Exposes product licensing queries to COM callers. Each method forwards to the static
 * Net2.Utils.Licencing call of matching purpose and returns its result as is, except the product
 * type, which is cast to the enum declared here.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Legacy
{
	/// <summary>
	/// Concrete implementation of <see cref="ILicencing" />
	/// </summary>
	[ComVisible( true )]
	[ProgId( "Zalleren.Legacy.Licencing" )]
	[Description( "Licencing interface" )]
	[ClassInterface( ClassInterfaceType.None )]
	[Guid( "C9560231-9A2A-4202-84D6-223FDDD07360" )]
	public class Licencing : ILicencing
	{
		/// <summary>
		/// The enum carries its own COM Guid so that COM clients can resolve the return type of
		/// GetProductType.
		/// </summary>
		[ComVisible( true )]
		[Guid( "A9DCC7F4-DB29-4B91-BF90-E6A7496FD4F1" )]
		public enum ProductType
		{
			/// <summary>
			/// GetProductType maps by numeric value, so order matters: 0 is ptUnknown, 1
			/// ptNet2Lite, 2 ptNet2Pro; an out-of-range value passes the cast unchecked.
			/// </summary>
			ptUnknown,
			ptNet2Lite,
			ptNet2Pro,
		}

		#region Private Data

		private static readonly ILog _logger =
			LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		#endregion

		public ProductType GetProductType()
		{
			return ( ProductType ) Net2.Utils.Licencing.GetProductType();
		}

		public bool IsApplicationLicenced( string ApplicationName )
		{
			return Net2.Utils.Licencing.IsApplicationLicenced( ApplicationName );
		}

		public string GetProductKey()
		{
			return Net2.Utils.Licencing.GetProductKey();
		}

		/// <summary>
		/// Forwards to GetExemptRegion, the one call whose name differs from this method's.
		/// </summary>
		public bool IsExemptRegion()
		{
			return Net2.Utils.Licencing.GetExemptRegion();
		}

		public bool IsUpgraded()
		{
			return Net2.Utils.Licencing.IsUpgraded();
		}

		public string GetLegacyCdKey()
		{
			return Net2.Utils.Licencing.GetLegacyCdKey();
		}

		public bool IsUsRegion()
		{
			return Net2.Utils.Licencing.IsUsRegion();
		}

		public bool IsUkRegion()
		{
			return Net2.Utils.Licencing.IsUkRegion();
		}
	}
}
