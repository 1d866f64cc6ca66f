/*
 * Holds a category's name, which ToString returns, plus an internal offset.
 */
namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP
{
	public class GVPCategory
	{
		public string Name { get; set; } = "";

		internal uint Offset { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
