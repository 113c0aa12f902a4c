// The port's runtime stand-in for the DoJa/Java class java.io.DataOutputStream (big-endian writes).
using System.IO;

internal class DataOutputStream
{
    private Stream m_s;
    private int m_iSize;

    public DataOutputStream(Stream s)
    {
        m_s = s;
        m_iSize = 0;
    }

    // 下位 8 ビットを書く
    public void writeByte(int v)
    {
        m_s.WriteByte((byte)v);
        m_iSize++;
    }

    // 下位 16 ビットを書く
    public void writeShort(int v)
    {
        writeByte(v >> 8);
        writeByte(v);
    }

    public void writeInt(int v)
    {
        writeByte(v >> 24);
        writeByte(v >> 16);
        writeByte(v >> 8);
        writeByte(v);
    }

    public void writeLong(long v)
    {
        writeInt((int)(v >> 32));
        writeInt((int)v);
    }

    // 書いたバイト数
    public int size()
    {
        return m_iSize;
    }

    public void close()
    {
        m_s.Flush();
        m_s.Close();
    }
}
