// The port's runtime stand-in for the DoJa/Java class java.io.InputStream (over a byte array).
internal class InputStream
{
    private byte[] m_ba;
    private int m_iPos;

    public InputStream(byte[] a)
    {
        m_ba = a ?? new byte[0];
        m_iPos = 0;
    }

    // b に詰めて読んだ数を返す, 終わりなら -1
    public int read(sbyte[] b)
    {
        if (b.Length == 0) {
            return 0;
        }
        if (m_iPos >= m_ba.Length) {
            return -1;
        }
        int n = System.Math.Min(b.Length, m_ba.Length - m_iPos);
        System.Buffer.BlockCopy(m_ba, m_iPos, b, 0, n);
        m_iPos += n;
        return n;
    }

    public void close()
    {
        m_iPos = m_ba.Length;
    }
}
