// The port's runtime stand-in for the game's save record MTP (a name plus exactly one data array).
internal class MTP
{
    public J_String m_sName;
    public sbyte[] sb;
    public short[] sw;
    public int[] sdw;
    public long[] sqw;

    public MTP(J_String name, sbyte[] a)
    {
        m_sName = name;
        sb = a;
    }

    public MTP(J_String name, short[] a)
    {
        m_sName = name;
        sw = a;
    }

    public MTP(J_String name, int[] a)
    {
        m_sName = name;
        sdw = a;
    }

    public MTP(J_String name, long[] a)
    {
        m_sName = name;
        sqw = a;
    }

    // データのバイト数
    public int size()
    {
        if (sb != null) {
            return sb.Length;
        }
        if (sw != null) {
            return sw.Length * 2;
        }
        if (sdw != null) {
            return sdw.Length * 4;
        }
        if (sqw != null) {
            return sqw.Length * 8;
        }
        return 0;
    }
}
