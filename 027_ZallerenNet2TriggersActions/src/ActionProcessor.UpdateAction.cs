using System.Data;
using System.Data.SqlClient;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.TriggersActions
{
	public partial class ActionProcessor
	{
		/// <summary>
		/// Hands a handled action back to the queue procedure paired with net2ActionGet, which
		/// completes it (or schedules its next run). Not in the source; written from its caller.
		/// </summary>
		private static void UpdateAction(ActionDetail action)
		{
			var pMeters = new[]
			{
				new SqlParameter("@actionId", SqlDbType.Int)
				{
					Value = action.ActionID
				}
			};

			_logger.InfoFormat("UpdateAction {0} {1}", action.ActionID, action.ActionType);

			DataProvider.ExecuteNonQuery("net2ActionUpdate", pMeters);
		}
	}
}
