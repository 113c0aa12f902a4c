/// <summary>
/// Keeps buildings in parallel static arrays indexed by slot, where a type of -1 marks a free slot.
/// add reuses the first free slot or grows every array by one, remove only frees a slot so other
/// indexes stay put, and searchIndex finds the live building on a map cell.
/// </summary>
class Building
{
    public static sbyte[] m_type;
    public static short[] m_my;
    public static short[] m_mx;

    public static sbyte[] m_in;
    public static sbyte[] m_out;


    public static int add(int my, int mx, int t)
    {
        int i;

        for (i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                break;
            }
        }

        // When no free slot was found, i equals the old size, so growing to i + 1 makes i the new
        // last slot.
        if (i == size())
        {
            resize(i + 1);
        }

        m_type[i] = (sbyte)t;
        m_my[i] = (short)my;
        m_mx[i] = (short)mx;

        m_in[i] = 0;
        m_out[i] = 0;

        return i;
    }

    public static byte isValid(int i)
    {
        byte r;
        if (size() <= i)
        {
            r = 0;
        }

        else if (m_type[i] != -1)
        {
            r = 1;
        }

        else
        {
            r = 0;
        }

        return r;
    }
    public static void remove(int n)
    {
        m_type[n] = -1;
    }

    public static void resize(int i)
    {
        // m_type grows with -1 as its fill value, the free marker isValid checks.
        m_type = TUJLib.arrayresize(m_type, i, -1);
        m_my = TUJLib.arrayresize(m_my, i);
        m_mx = TUJLib.arrayresize(m_mx, i);

        m_in = TUJLib.arrayresize(m_in, i);
        m_out = TUJLib.arrayresize(m_out, i);
    }

    public static int searchIndex(int my, int mx)
    {
        int i;
        int r;

        for (i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                continue;
            }

            if (m_my[i] == my && m_mx[i] == mx)
            {
                r = i;

                return r;
            }
        }

        r = -1;

        return r;
    }
    public static int size()
    {
        return m_type.Length;
    }
}
