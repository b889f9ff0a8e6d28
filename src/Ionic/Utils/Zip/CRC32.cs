namespace Ionic.Utils.Zip
{
    using System.IO;
    
    public class CRC32
    {
	private		uint[]		crc32Table;
	private const	int	BUFFER_SIZE = 8192;
	private		int		_TotalBytesRead;
	public	int		TotalBytesRead
	{
		get
		{
			return _TotalBytesRead;
		}
	}

	/// <summary>
	/// Calculates the CRC32 Redundancy Check for the given stream.
	/// </summary>
	/// <remarks>
	/// Reads the data in one buffer at a time, and updates the 
	/// CRC as it goes along. The source stream is read to the end.  After
	/// calling this method, you can query the TotalBytesRead property to
	/// obtain the total number of bytes read from the input stream.
	/// </remarks>
	public uint GetCrc32(Stream input)
	{
	    return GetCrc32AndCopy(input, null);
	}

	/// <summary>
	/// Calculates the CRC32 Redundancy Check for the given stream.
	/// </summary>
	/// <remarks>
	/// Reads the data in one buffer at a time, and updates the 
	/// CRC as it goes along. The source stream must be readable. Writes
	/// data to the output stream as it's being read. The source stream is
	/// read to the end.  After calling this method, you can query the
	/// TotalBytesRead proeprty to obtain the total number of bytes read
	/// from the input stream.
	/// </remarks>
	public uint GetCrc32AndCopy(Stream input, Stream output)
	{
	    // Starts from all ones, and the return inverts the result. With an empty stream no byte is
	    // processed, so the method returns ~0xffffffff = 0.
	    uint c = 0xffffffff;
	    byte[] b = new byte[BUFFER_SIZE];

	    int byteBufLen = BUFFER_SIZE;
	    _TotalBytesRead = 0;

	    int count = input.Read(b, 0, byteBufLen);
	    if (output != null) output.Write(b, 0, count);
	    _TotalBytesRead += count;
	    while (count > 0)
	    	{
	    	int bufLen = count;
	    	for (int i = 0; i < bufLen; i++)
                {
		    // The low byte of the running CRC, combined with the data byte, selects the table
		    // entry.
		    byte y = (byte)(c ^ b[i]);
	    	    c = (c >> 8) ^ crc32Table[y];
		    }
	    	// Read returns 0 at end of stream, which ends the loop. The final zero-length Write
	    	// copies nothing.
	    	count = input.Read(b, 0, byteBufLen);
	        if (output != null) output.Write(b, 0, count);
	        _TotalBytesRead += count;
		}

	    return ~c;
	    }

	/// <summary>
	/// Constructs an instance of the CRC32 class, pre-initialising the table
	/// for speed of lookup.
	/// </summary>
	public CRC32()
	    {
	    // This is the reflected polynomial, so bits are processed low bit first. Each entry is its
	    // index shifted through 8 rounds. For example, 128 reaches 1 after 7 shifts, and the last
	    // round XORs in the polynomial, so crc32Table[128] = 0xEDB88320.
	    uint dwPolynomial = 0xEDB88320;
	    uint i, j;

	    this.crc32Table = new uint[256];

	    uint dwCrc;
	    for (i = 0; i < 256; i++)
		{
		dwCrc = i;
		for (j = 8; j > 0; j--)
		    {
		    if ((dwCrc & 1) == 1)
			{
			dwCrc = (dwCrc >> 1) ^ dwPolynomial;
		    }
		    else
		    {
			dwCrc >>= 1;
		    }
	    }
	    crc32Table[i] = dwCrc;
		}
	    }
    }
}
