/*
 * Bundles a day index, a user index and a point within that day into one object.
 */
using System.Drawing;

namespace Zalleren.Net2.Timeline.Control {
	public class HitInfo {
		public int DayIndex;
		public int UserIndex;
		public PointF PointWithinDay;

		public HitInfo(int dayIndex, int userindex, PointF pt) {
			DayIndex = dayIndex;
			UserIndex = userindex;
			PointWithinDay = pt;
		}
	}
}
