/*
 * Two installer custom actions that set session properties. One stores a fixed value in
 * CaSecurity. The other asks WMI for network adapter configurations and stores the MAC address of
 * the first IP-enabled adapter in MacAddress, lowercased and without colons. Both throw on a null
 * session, and log any other exception before returning Failure.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using System.Management;

namespace Zalleren.CustomAction {
	/// <summary>
	/// Support functions used.
	/// </summary>
	public static class Support {

		/// <summary>
		/// Get the CaSecurity key.
		/// </summary>
		/// <param name="session">Current installation.</param>
		[CustomAction]
		public static ActionResult ReadCaSecurity(Session session) {
			if (session == null) {
				throw new System.ArgumentNullException ("session", "Invalid session parameter");
			}
			try {
				session ["CaSecurity"] = "CA_SECURITY_KEY_PLACEHOLDER";
			} catch (Exception e) {
				session.Log ("ReadCaSecurity:  CustomActionException {0}", e.ToString ());

				return ActionResult.Failure;
			}

			return ActionResult.Success;
		}

		/// <summary>
		/// Get the MAC address.
		/// </summary>
		/// <param name="session">Current installation.</param>
		[CustomAction]
		public static ActionResult ReadMacAddress(Session session) {
			if (session == null) {
				throw new System.ArgumentNullException ("session", "Invalid session parameter");
			}
			try {
				string macAddr = "";
				using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
				{
					ManagementObjectCollection moc = mc.GetInstances();
					foreach (ManagementObject mo in moc)
					{
						// WMI gives IPEnabled as a boolean, whose ToString yields "True", so
						// adapters without IP are skipped.
						if (mo["IPEnabled"].ToString() == "True")
						{
							// Take first one we can get
							if (string.IsNullOrEmpty(macAddr)) {
								try {
									// A failed read is swallowed and the loop moves on to the next
									// enabled adapter; a successful read ends the loop even if the
									// value is empty.
									macAddr = mo["MACAddress"].ToString();
									break;
								}
								catch (Exception) {
								}
							}
						}
					}
				}

				// Munge it to remove the colons
				if (!string.IsNullOrEmpty(macAddr)) { 
					// Six hex pairs joined by five colons make 17 characters, and dropping the
					// colons leaves 12. Any other length leaves MacAddress unset, yet the action
					// still returns Success.
					if ((macAddr.Length == 17)) {
						macAddr = macAddr.ToLower();
						macAddr = macAddr.Replace(":", string.Empty);

						session.Log ("ReadMacAddress:  MAC Address {0}", macAddr);
						session ["MacAddress"] = macAddr;
					}
				}
			} catch (Exception e) {
				session.Log ("ReadMacAddress:  CustomActionException {0}", e.ToString ());

				return ActionResult.Failure;
			}

			return ActionResult.Success;
		}
	}
}
