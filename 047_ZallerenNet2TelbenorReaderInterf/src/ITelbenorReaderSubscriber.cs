/*
 * Callbacks that the reader service makes on a subscriber's session channel. All are one-way
 * except the presence check, which waits for a reply, so a subscriber that has gone away makes
 * that call throw.
 */
using System.Drawing;
using System.ServiceModel;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	/// <summary>
	/// Callback contract of <see cref="ITelbenorReaderPublisher"/>.
	/// </summary>
	public interface ITelbenorReaderSubscriber
	{
		[OperationContract(IsOneWay = true)]
		void NotifyFingerprintEnrollment(uint userId, TelbenorReaderStatus outcome);

		[OperationContract(IsOneWay = true)]
		void NotifyFingerprintDeleted(uint userId, TelbenorReaderStatus outcome);

		[OperationContract]
		void NotifyClientPresenceCheck();

		[OperationContract(IsOneWay = true)]
		void NotifyFingerprintImageAvailable(Bitmap fingerprintImage);
	}
}
