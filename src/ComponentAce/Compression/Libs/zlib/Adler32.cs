/*
 * Computes the Adler-32 checksum used by zlib, updating a running value over a byte range. The low
 * 16 bits hold s1, one plus the byte sum, and the high 16 bits hold s2, the sum of every s1, both
 * reduced modulo BASE.
 */
namespace ComponentAce.Compression.Libs.zlib
{
    internal sealed class Adler32
    {
        // largest prime smaller than 65536
        private const int BASE = 65521;
        /// <summary>
        /// Bytes summed between reductions: zlib's bound that keeps s2 from overflowing 32 bits.
        /// </summary>
        private const int NMAX = 5552;
	
	    internal long adler32(long adler, byte[] buf, int index, int len)
	    {
		    if (buf == null)
		    {
			    // Null input returns 1, the starting value for a fresh checksum.
			    return 1L;
		    }
		
		    long s1 = (adler & 0xffff);
		    long s2 = ((adler >> 16) & 0xffff);
		    int k;
		
		    while (len > 0)
		    {
			    k = len < NMAX?len:NMAX;
			    len -= k;
			    while (k >= 16)
			    {
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    s1 += (buf[index++] & 0xff); s2 += s1;
				    k -= 16;
			    }
			    if (k != 0)
				    do 
				    {
					    s1 += (buf[index++] & 0xff); s2 += s1;
				    }
				    while (--k != 0);
			    s1 %= BASE;
			    s2 %= BASE;
		
		    }
		    // Example: starting from 1 over the single byte 0x61, s1 = 98 and s2 = 98, giving
		    // 0x00620062.
		    return ((s2 << 16) | s1);
	    }
    }
}
