/// <summary>
/// Substitutes every byte in place over the first length bytes, encoding through one 256-entry
/// table and decoding through another; both tables are filled with the identity mapping, and length
/// must not exceed the buffer.
/// </summary>
public static class GrSwizzle
{
	#region Public
	
	public static void encode(byte[] buffer, int length)
	{
		for (int i = 0; i < length; i++)
		{
			byte val = buffer[i];
			buffer[i] = sEncodeData[val];
		}
	}
	
	public static void decode(byte[] buffer, int length)
	{
		for (int i = 0; i < length; i++)
		{
			byte val = buffer[i];
			buffer[i] = sDecodeData[val];
		}
	}

	#endregion

	#region private

	// substitution tables: 256 entries each, the decode table is the inverse of the encode table
	private static byte[] sEncodeData = createPlaceholderTable();
	
	private static byte[] sDecodeData = createPlaceholderTable();

	private static byte[] createPlaceholderTable()
	{
		byte[] table = new byte[256];
		for (int i = 0; i < table.Length; i++)
		{
			table[i] = (byte)i;
		}
		return table;
	}
	#endregion
}
