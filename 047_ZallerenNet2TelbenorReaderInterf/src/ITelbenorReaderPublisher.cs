/*
 * Session-based fingerprint service contract: IsSoftwareInstalled hands out the clientId that the
 * later session calls pass, and EndSession closes the session. The session mode is required, which
 * keeps the callbacks on the same channel.
 */
using System;
using System.ServiceModel;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	/// <summary>
	/// The fingerprint reader service; outcomes and images come back through
	/// <see cref="ITelbenorReaderSubscriber"/>.
	/// </summary>
	[ServiceContract(CallbackContract = typeof(ITelbenorReaderSubscriber), SessionMode = SessionMode.Required)]
	public interface ITelbenorReaderPublisher
	{
		[OperationContract]
		void IsSoftwareInstalled(out bool isInstalled, out Guid clientId, out int wiegandNo);

		/// <summary>
		/// This call only reports whether enrolment started; the subscriber contract carries
		/// NotifyFingerprintEnrollment with its outcome, just as deletion has
		/// NotifyFingerprintDeleted.
		/// </summary>
		[OperationContract]
		void EnrollUser(Guid clientId, uint userId, int readerTimeout, string dbCnn, out bool startedOk);

		[OperationContract]
		void DeleteUser(Guid clientId, int userId, string dbCnn, out bool startedOk);

		[OperationContract]
		void CommitEnrollment(Guid clientId, int userId, string dbCnn, out bool committedOk);

		[OperationContract]
		void RollbackEnrolment(Guid clientId, int userId, out bool rolledBackOk);

		/// <summary>
		/// Unlike the session calls, the template operations take a work item rather than a
		/// clientId.
		/// </summary>
		[OperationContract]
		void EnrollTemplate(TelbenorReaderWorkItem workItem, out bool committedOk);

		[OperationContract]
		void DeleteTemplate(TelbenorReaderWorkItem workItem, out bool committedOk);

		[OperationContract]
		void EndSession(Guid clientId);
	}
}
