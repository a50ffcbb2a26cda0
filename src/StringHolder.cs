/*
 * Holds one writable shared string, empty until some code assigns it.
 */
namespace App
{
	internal static class StringHolder
	{
		public static string Text = string.Empty;
	}
}
