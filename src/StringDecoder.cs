/// <summary>
/// Restores strings that are stored in shifted form.
/// </summary>
internal static class StringDecoder
{
	/// <summary>
	/// Decodes a stored string.
	/// </summary>
	/// <param name="encoded">Stored string</param>
	/// <returns>Interned decoded string</returns>
	internal static string Decode(string encoded)
	{
		// A null input throws here.
		char[] chars = encoded.ToCharArray();
		for (int i = chars.Length - 1; i >= 0; i--)
		{
			// Lowers each char by 5225.
			chars[i] = (char)(chars[i] - 5225);
		}
		return string.Intern(new string(chars));
	}
}
