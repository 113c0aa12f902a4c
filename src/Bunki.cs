/// <summary>
/// Keeps a capped, growable table of branch entries in parallel static arrays. Each slot holds a
/// point (m_y, m_x), the 64-unit cell (m_my, m_mx) derived from it, and 18 bytes of flag bits; a
/// slot whose m_y is -1 is free. init sets the cap and makes one slot. add takes a slot from
/// addIndex and uses Rail to pick the cell the entry faces. isSet checks a placement against
/// existing entries and rails, remove and removeM free slots, and isStraight reads single flag
/// bits.
/// </summary>
class Bunki
{
    /// <summary>
    /// Upper bound on the slot count; addIndex returns -1 rather than grow past it.
    /// </summary>
    public static int m_max;
    /// <summary>
    /// 18 bytes per slot: slot n owns n*18 to n*18+17, which isStraight reads as 144 bits.
    /// </summary>
    public static sbyte[] m_sbaDia;
    /// <summary>
    /// -1 marks a free slot; isValid, addIndex and size all read this array.
    /// </summary>
    public static short[] m_y;
    public static short[] m_x;
    /// <summary>
    /// Cell coordinates (point divided by 64) that searchIndexM matches.
    /// </summary>
    public static short[] m_my;
    public static short[] m_mx;

    public static int add(int y, int x, int d)
    {
        int n;
        int[] rails = null;

        n = addIndex();
        if (n == -1)
        {
            return -1;
        }
        m_y[n] = (short)y;
        m_x[n] = (short)x;

        // Clears the slot's flag bytes so a reused slot starts with every bit zero, which
        // isStraight reports as straight.
        for (int i = 0; i < 18; i++)
        {
            m_sbaDia[n * 18 + i] = 0;
        }
        rails = Rail.getRailAll(y, x);

        // If rail 0 lies along d (angles compared modulo 180), rail 1's angle seen from (y,x) is
        // used, and the other way round; if neither matches, d itself is used.
        int dd;
        if ((Rail.getAngle360(rails[0], y, x) % 180) == (d % 180))
        {
            dd = Rail.getAngle360(rails[1], y, x);
        }
        else if ((Rail.getAngle360(rails[1], y, x) % 180) == (d % 180))
        {
            dd = Rail.getAngle360(rails[0], y, x);
        }
        else
        {
            dd = d;
        }

        // The cell is found by stepping half a cell (32 units) from the point along dd and
        // truncating after dividing by 64; dd 0, y 128, x 96 gives my 2 and mx (96+32)/64 = 2.
        m_my[n] = (short)(int)((y + FastMath.sin(dd) * 64.0 / 2.0) / 64);
        m_mx[n] = (short)(int)((x + FastMath.cos(dd) * 64.0 / 2.0) / 64);

        return n;
    }

    public static int addIndex()
    {
        int i;
        for (i = 0; i < size(); i++)
        {
            if (m_y[i] == -1)
            {
                break;
            }
        }

        // No free slot: grow by one while below m_max; the new slot's index is i, the old size.
        if (i == size())
        {
            if (i == m_max)
            {
                return -1;
            }
            else
            {
                Bunki.resize(i + 1);
            }
        }


        return i;
    }

    public static void init(int m)
    {
        m_max = m;

        // Right after init there is one slot, so size() is 1.
        resize(1);
    }

    /// <summary>
    ///  指定した線路の線路端に接するかどうか
    ///  すでに分岐の先端は設定されていないこと
    ///  直行するところには設置できるように直行していたら真
    /// </summary>
    public static byte isSet(int y, int x, int d, int w, int v)
    {

        // A point already held by a valid entry is rejected.
        for (int i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                continue;
            }

            if (m_y[i] == y && m_x[i] == x)
            {
                return 0;
            }
        }

        int[] rails = null;
        rails = Rail.getRailAll(y, x);

        if (rails == null)
        {
            return 0;
        }

        // Each rail through the point must be within 30 of d under diffAngle90, and no rail may
        // contain both (y,x) and (w,v); one failing rail rejects.
        for (int i = 0; i < rails.Length; i++)
        {
            if (TUJLib.diffAngle90(d, Rail.getAngle360(rails[i], y, x)) > 30)
            {
                return 0;
            }

            if (Rail.isPointOnLine(rails[i], y, x) != 0 && Rail.isPointOnLine(rails[i], w, v) != 0)
            {
                return 0;
            }
        }

        return 1;
    }
    /// <summary>
    /// 角度指定ですTAngleで
    /// </summary>
    public static byte isStraight(int[] yx, int t)
    {
        return Bunki.isStraight(searchIndex(yx), t);
    }
    /// <summary>
    /// [線路*工程][TAngle]
    /// </summary>
    public static byte isStraight(int n, int t)
    {
        // Bit index is slot*144 + t, 144 being 18 bytes times 8 bits; slot 2 with t 5 reads bit
        // 293.
        return Bunki.isStraight(n * 144 + t);
    }
    /// <summary>
    /// 配列の番号
    /// </summary>
    public static byte isStraight(int i)
    {
        byte b;

        // A clear bit means straight (1), a set bit gives 0.
        if (TUJLib.toBitFromASB(m_sbaDia, i) == 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }

        return b;
    }

    /// <summary>
    /// 存在する分岐かどうか
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static byte isValid(int i)
    {
        byte b;

        if (Bunki.size() <= i || i < 0)
        {
            b = 0;
        }
        else
        {
            if (m_y[i] == -1)
            {
                b = 0;
            }
            else
            {
                b = 1;
            }
        }

        return b;
    }

    /// <summary>
    /// 指定した場所にある管理情報を削除する
    /// </summary>
    /// <param name="y"></param>
    /// <param name="x"></param>
    public static byte remove(int y, int x)
    {
        int t = Bunki.searchIndex(y, x);

        if (t == -1)
        {
            return 0;
        }
        else
        {
            // Only m_y is reset; the other arrays keep their values until add overwrites them.
            m_y[t] = -1;
            return 1;
        }
    }

    public static void removeM(int my, int mx)
    {
        // Converts the cell to point units and frees entries at its 4 corners and 4 edge
        // midpoints, not its centre; cell (1,2) covers y 64..128 and x 128..192.
        my = my * 64;
        mx = mx * 64;
        Bunki.remove(my, mx);
        Bunki.remove(my, mx + 32);
        Bunki.remove(my, mx + 64);
        Bunki.remove(my + 32, mx);
        Bunki.remove(my + 32, mx + 64);
        Bunki.remove(my + 64, mx);
        Bunki.remove(my + 64, mx + 32);
        Bunki.remove(my + 64, mx + 64);
    }

    public static void resize(int i)
    {
        // All five arrays are resized together so any slot index is in range for each; m_sbaDia
        // grows by 18 per slot.
        m_sbaDia = TUJLib.arrayresize(m_sbaDia, i * 18);
        m_y = TUJLib.arrayresize(m_y, i, -1);
        m_x = TUJLib.arrayresize(m_x, i);
        m_my = TUJLib.arrayresize(m_my, i);
        m_mx = TUJLib.arrayresize(m_mx, i);
    }

    /// <summary>
    /// 存在する場合はその配列の番号を返す
    /// </summary>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public static int searchIndex(int y, int x)
    {
        // Unlike searchIndexM, free slots are not skipped.
        for (int i = 0; i < size(); i++)
        {
            if (m_y[i] == y && m_x[i] == x)
            {
                return i;
            }
        }

        return -1;
    }
    public static int searchIndex(int[] yx)
    {
        return Bunki.searchIndex(yx[0], yx[1]);
    }

    public static int searchIndexM(int my, int mx)
    {
        for (int i = 0; i < size(); i++)
        {
            if (isValid(i) != 0 && m_my[i] == my && m_mx[i] == mx)
            {
                return i;
            }
        }

        return -1;
    }

    public static int size()
    {
        return m_y.Length;
    }
}
