/*
 * SQL comparison operators as string constants, each padded with one space on both sides.
 */
namespace QUABETO.ComLib.Constants
{
	public class SQLSEARCHTYPES
	{
		public const string EQUAL = " = ";
		public const string LIKE = " LIKE ";
		public const string MORE_THAN = " > ";
		public const string MORE_THAN_EQUAL = " >= ";
		public const string LESS_THAN = " < " ;
		public const string LESS_THAN_EQUAL = " <= ";
		/// <summary>
		/// Inequality is spelled != here.
		/// </summary>
		public const string NOT = " != ";
	}
}
