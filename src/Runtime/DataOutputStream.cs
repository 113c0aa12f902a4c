// The port's runtime stand-in for the DoJa/Java class java.io.DataOutputStream (big-endian writes).
using System.IO;

internal class DataOutputStream
{
    private Stream m_s;

    public DataOutputStream(Stream s)
    {
        m_s = s;
    }

    // 下位 8 ビットを書く
    public void writeByte(int v)
    {
        m_s.WriteByte((byte)v);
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

    public void close()
    {
        m_s.Flush();
        m_s.Close();
    }
}
