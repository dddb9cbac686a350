/*
 * Adds a Clear extension to StringBuilder that empties it by setting its Length to zero.
 */
using System.Text;


public static class ExtensionMethods
{
	public static void Clear(this StringBuilder value)
	{
		value.Length = 0;
	}
}
