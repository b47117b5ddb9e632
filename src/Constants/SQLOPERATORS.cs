/*
 * SQL AND/OR keywords as constants, each space-padded on both sides.
 */
namespace QUABETO.ComLib.Constants
{
	public class SQLOPERATORS
	{
		public const string AND = " AND ";
		public const string OR = " OR ";
	}
}
