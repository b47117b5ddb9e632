/*
 * Integer status codes held as constants, stepping by ten from 10 through 90.
 */
namespace QUABETO.ComLib.Constants
{
	/// <summary>
	/// The database Status Codes.
	/// </summary>
	public class DBSTATUS
	{
		public const int ST10 = 10;
		public const int ST20 = 20;
		public const int ST30 = 30;
		public const int ST40 = 40;
		public const int ST50 = 50;
		public const int ST60 = 60;
		public const int ST70 = 70;
		public const int ST80 = 80;
		public const int ST90 = 90;
		/// <summary>
		/// Breaks the ten-step spacing used by the other codes.
		/// </summary>
		public const int ST99 = 99;
	}
}
