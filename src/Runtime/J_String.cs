// The port's runtime stand-in for the DoJa/Java class java.lang.String (a byte string, bytes as sbyte).
using System.Text;

internal class J_String
{
    // 中身のバイト列 (終端の 0 は持たない)
    private sbyte[] m_sba;

    public J_String()
    {
        m_sba = new sbyte[0];
    }

    public J_String(J_String s)
    {
        // The array is cloned, so two J_Strings never share one. A null source gives an empty
        // string.
        m_sba = (s == null) ? new sbyte[0] : (sbyte[])s.m_sba.Clone();
    }

    // 0 バイトまで (null なら空)
    public unsafe J_String(sbyte* p)
    {
        m_sba = fromPointer(p);
    }

    // 最初の 0 バイトまで、無ければ配列全体
    public J_String(sbyte[] a)
    {
        if (a == null) {
            m_sba = new sbyte[0];
            return;
        }
        // Example: {65, 66, 0, 67} gives length 2.
        int n = System.Array.IndexOf(a, (sbyte)0);
        if (n < 0) {
            n = a.Length;
        }
        m_sba = new sbyte[n];
        System.Array.Copy(a, 0, m_sba, 0, n);
    }

    public J_String(sbyte[] a, int off, int len)
    {
        // Zero bytes inside the range are kept. An off or len outside the array makes Array.Copy
        // throw.
        m_sba = new sbyte[len];
        System.Array.Copy(a, off, m_sba, 0, len);
    }

    // UTF-8 で変換 (ウィンドウ側・テスト用)
    public J_String(string s)
    {
        // Characters beyond ASCII take more than one byte, so "あ" has length 3.
        m_sba = fromBytes(Encoding.UTF8.GetBytes(s ?? ""));
    }

    public sbyte[] getBytes()
    {
        // The caller gets a copy and cannot change this string's bytes.
        return (sbyte[])m_sba.Clone();
    }

    public int length()
    {
        return m_sba.Length;
    }

    public void op_Assign(J_String s)
    {
        m_sba = (s == null) ? new sbyte[0] : (sbyte[])s.m_sba.Clone();
    }

    public unsafe void op_Assign(sbyte* p)
    {
        m_sba = fromPointer(p);
    }

    public override string ToString()
    {
        byte[] b = new byte[m_sba.Length];
        System.Buffer.BlockCopy(m_sba, 0, b, 0, b.Length);
        // Byte sequences that are not valid UTF-8 decode as U+FFFD.
        return Encoding.UTF8.GetString(b);
    }

    private static unsafe sbyte[] fromPointer(sbyte* p)
    {
        if (p == null) {
            return new sbyte[0];
        }
        int n = 0;
        // p must point to memory that contains a 0 byte, and the count runs up to that byte.
        while (p[n] != 0) {
            n++;
        }
        sbyte[] a = new sbyte[n];
        for (int i = 0; i < n; i++) {
            a[i] = p[i];
        }
        return a;
    }

    private static sbyte[] fromBytes(byte[] b)
    {
        sbyte[] a = new sbyte[b.Length];
        // The bytes are copied bit for bit, so byte 200 becomes sbyte -56.
        System.Buffer.BlockCopy(b, 0, a, 0, b.Length);
        return a;
    }
}
