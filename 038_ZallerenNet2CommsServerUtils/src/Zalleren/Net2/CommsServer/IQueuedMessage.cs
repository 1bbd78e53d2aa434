/*
 * Exposes read-write state for a queued message: an address, a function code, and flags for sent,
 * send-failed and response-required.
 */
namespace Zalleren.Net2.CommsServer
{
	public interface IQueuedMessage
	{
		bool SendFailed { get; set; }
		bool ResponseRequired { get; set;}
		bool Sent { get; set; }
		uint Address { get; set; }
		Zalleren.Net2.CommsServerUtils.FunctionCodes FunctionCode { get; set; }
	}

}
