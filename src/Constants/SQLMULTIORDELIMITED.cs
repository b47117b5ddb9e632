/*
 * Holds one string constant, a three-character delimiter token.
 */
namespace QUABETO.ComLib.Constants
{
	public class SQLMULTIORDELIMITED
	{
		public const string VALUE = "$@$";
	}
}
