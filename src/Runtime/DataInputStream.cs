// The port's runtime stand-in for the DoJa/Java class java.io.DataInputStream (big-endian reads).
using System.IO;

internal class DataInputStream
{
    private Stream m_s;

    public DataInputStream(Stream s)
    {
        m_s = s;
    }

    public sbyte readByte()
    {
        return (sbyte)next();
    }

    public short readShort()
    {
        // Big-endian byte order: bytes 0x12 0x34 give 0x1234. The cast to short sign-extends, so
        // 0xFF 0xFE gives -2.
        int n = next() << 8;
        n |= next();
        return (short)n;
    }

    public int readInt()
    {
        int n = 0;
        for (int i = 0; i < 4; i++) {
            // The high byte comes first. The fourth shift moves the first byte into the sign bit,
            // so 0xFF 0xFF 0xFF 0xFF gives -1.
            n = (n << 8) | next();
        }
        return n;
    }

    public long readLong()
    {
        long n = 0;
        for (int i = 0; i < 8; i++) {
            // Casting to long makes each shift use 64 bits.
            n = (n << 8) | (long)next();
        }
        return n;
    }

    public void close()
    {
        m_s.Close();
    }

    // 1 バイト (0..255), 終わりなら例外
    private int next()
    {
        // Each byte is 0..255, so ORing it into a value never spreads a sign. If the stream ends
        // in the middle of a value, the bytes already read are lost when this throws.
        int b = m_s.ReadByte();
        if (b < 0) {
            throw new EndOfStreamException();
        }
        return b;
    }
}
