namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Vehicle index interrogation
	/// </summary>
	public interface IVehicleIndex
	{
		/// <summary>
		/// To determine if the supplied rego is valid based on Australian standards.
		/// </summary>
		/// <remarks>
		/// The Application should set the VehicleRegistration property before calling this method.
		/// </remarks>
		/// <returns>True if the supplied Vehicle Registration is valid.</returns>
		bool IsValidPlate {get;}
		/// <summary>
		/// Gets or sets the Vehicle registration.
		/// </summary>
		/// <value>The vehicle registration.</value>
		string VehicleRegistration {get;set;}

	}
}
