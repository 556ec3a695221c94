/*
 * Converts the two-character texts \n and \r to a real newline and carriage return, and back.
 */
namespace MyNI
{
	public static class CommonFunction
	{
		public static string ReplaceCommonEscapeSequences(string s)
		{
			return s.Replace("\\n", "\n").Replace("\\r", "\r");
		}

		public static string InsertCommonEscapeSequences(string s)
		{
			return s.Replace("\n", "\\n").Replace("\r", "\\r");

		}
	}
}
