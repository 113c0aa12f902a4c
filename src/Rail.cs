/// <summary>
/// Stores track segments as parallel static arrays of From and To points and provides splitting,
/// lookup and measuring over them. A rail is referred to either by plain index or by index with
/// 0x4000 set, meaning it is walked from To to From; getStartYX, getEndYX, getVector and getRP
/// honour that bit, and searchRailEnd, searchArrow_main and searchNext produce it. Cells are
/// 64-unit squares, and searchMP finds the rails in one by testing edge crossings of a slightly
/// inset rectangle. Positions along a rail are in um at 288,000,000 per length unit. Splitting
/// reports the new piece to Form and Train, and remove cuts rails at the cell edges before zeroing
/// the pieces inside.
/// </summary>
class Rail
{
    /// <summary>
    /// From point y; a rail whose From equals its To counts as absent (see isValid) and its slot
    /// can be reused.
    /// </summary>
    public static short[] m_iFY;
    public static short[] m_iFX;
    public static short[] m_iTY;
    public static short[] m_iTX;

    public static int add(int fy, int fx, int ty, int tx)
    {
        // Reuses the first zero-length slot, otherwise grows the arrays by one; there is no cap.
        int i = 0;
        for (; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                break;
            }
        }
        if (i == size())
        {
            resize(i + 1);
        }
        m_iFY[i] = (short)fy;
        m_iFX[i] = (short)fx;
        m_iTY[i] = (short)ty;
        m_iTX[i] = (short)tx;

        return i;
    }

    public static int addForm(int my, int mx)
    {
        int fn;

        // searchIndexM gives a rail index only when exactly one rail crosses the cell; otherwise
        // it is negative and no form is added.
        int n = searchIndexM(my, mx);
        if (n < 0)
        {
            return -1;
        }

        // The form is placed at the midpoint, in um, of the rail's stretch inside the cell.
        fn = Station.addForm(n, getPosMC_um(n, my, mx), my, mx);

        return fn;
    }

    public static int diffAngle360(int n0, int n1)
    {
        return TUJLib.diffAngle360(getAngle360(n0), getAngle360(n1));
    }
    /// <summary>
    /// yx で線路の区切りを行う。
    /// </summary>
    /// <param name="n">　区切る線路</param>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public static int division(int n, int y, int x)
    {
        int added;
        // Splitting at an existing endpoint would leave a zero-length rail, so -1 is returned and
        // nothing changes.
        if (y == m_iFY[n] && x == m_iFX[n])
        {
            added = -1;
        }
        else if (y == m_iTY[n] && x == m_iTX[n])
        {
            added = -1;
        }
        else
        {
            // The new piece is created before the original's To is moved, because it takes over
            // that old To; rail (0,0)-(0,256) split at (0,128) becomes (0,0)-(0,128) plus a new
            // (0,128)-(0,256).
            added = Rail.add(y, x, m_iTY[n], m_iTX[n]);
            m_iTY[n] = (short)y;
            m_iTX[n] = (short)x;

            // Forms and trains on rail n are given its shortened length and the new rail index.
            Form.checkRail(n, Rail.length_um(n), added);
            Train.checkRail(n, Rail.length_um(n), added);
        }

        return added;
    }

    public static void division(int y, int x)
    {
        int[] rs = null;
        // The rail list is taken once, before any splitting, so new pieces are not visited; they
        // start at (y,x) anyway.
        rs = getRailAll(y, x);
        if (rs == null)
        {
            return;
        }
        for (int i = 0; i < rs.Length; i++)
        {
            division(rs[i], y, x);
        }
    }

    public static int[] getAllAngle16(int my, int mx)
    {
        int[] rails = null;
        int[] na = null;

        rails = searchMP(my, mx);

        na = new int[rails.Length * 2];
        // Each rail yields two 16-direction codes, its forward angle and the reverse (a+180)%360;
        // duplicates are removed afterwards.
        for (int i = 0; i < rails.Length; i++)
        {
            int a = getAngle360(rails[i]);
            na[i * 2] = TUJLib.getAngle16from360(a);
            na[i * 2 + 1] = TUJLib.getAngle16from360((a + 180) % 360);
        }

        return TUJLib.eraseRepeat(na);
    }

    /// <summary>
    /// (fx,fy),(tx,ty) の矩形と交差する線路をリストで返す
    /// </summary>
    /// <param name="fy"></param>
    /// <param name="fx"></param>
    /// <param name="ty"></param>
    /// <param name="tx"></param>
    /// <returns></returns>
    public static int[] getAll_Region(int fy, int fx, int ty, int tx)
    {
        int[] rails = null;
        // Only the four edges are tested, so a rail lying wholly inside the rectangle without
        // touching an edge is not returned.
        rails = TUJLib.composeArray(Rail.getAll_Cross(fy, fx, ty, fx), Rail.getAll_Cross(fy, fx, fy, tx));
        rails = TUJLib.composeArray(Rail.getAll_Cross(fy, tx, ty, tx), rails);
        rails = TUJLib.composeArray(Rail.getAll_Cross(ty, fx, ty, tx), rails);

        return rails;
    }

    public static int[] getAll_Cross(int fy, int fx, int ty, int tx)
    {
        int i;
        int[] rails = null;
        int j;

        // Buffer sized to every slot, then trimmed to the j hits.
        rails = new int[size()];

        j = 0;
        for (i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                continue;
            }

            if (TUJLib.getCrossOfSegment(fy, fx, ty, tx, m_iFY[i], m_iFX[i], m_iTY[i], m_iTX[i]) != null)
            {
                rails[j] = i;
                j++;
            }

        }

        return TUJLib.arrayresize(rails, j);
    }

    /// <summary>
    /// (y,x)が終点の場合180ひっくり返る
    /// </summary>
    /// <param name="n"></param>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public static int getAngle360(int n, int y, int x)
    {
        return TUJLib.getAngle360(getVector(n, y, x));
    }

    /// <summary>
    /// (y,x)が終点の場合180ひっくり返る
    /// </summary>
    /// <param name="n"></param>
    /// <param name="yx"></param>
    /// <returns></returns>
    public static int getAngle360(int n, int[] yx)
    {
        return TUJLib.getAngle360(getVector(n, yx));
    }

    /// <summary>
    /// (y,x)が終点の場合180ひっくり返る
    /// </summary>
    /// <param name="n"></param>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public static int getAngle360(int n)
    {
        return TUJLib.getAngle360(getVector(n));
    }

    public static int getForm(int y, int x)
    {
        int[] n = null;
        n = Rail.searchMP(y, x);
        if (n == null)
        {
            // -2 when no rail crosses the cell; -1 below when rails exist but none holds a form at
            // the cell centre.
            return -2;
        }

        for (int i = 0; i < n.Length; i++)
        {
            int nn = n[i];
            // Looks for a form on each rail at the cell-centre position; the first one found wins.
            int fn = Form.getIndex_Rail(nn, Rail.getRP_MYX(nn, y, x));
            if (fn != -1)
            {
                return fn;
            }
        }

        return -1;
    }

    public static int[] toMYX(int[] a)
    {
        // Divides the passed array in place as well as returning it.
        a[0] = a[0] / 64;
        a[1] = a[1] / 64;

        return a;
    }

    /// <summary>
    /// 線路の始点からの距離を返す
    /// </summary>
    /// <param name="nb"></param>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public static int getPos(int nb, int y, int x)
    {
        int[] sp = null;
        sp = Rail.getStartYX(nb);

        if (sp == null)
        {
            return -1;
        }
        else
        {
            // Distance measured from the start chosen by the 0x4000 flag; -1 when the rail is
            // absent.
            return TUJLib.getLength(sp[0], sp[1], y, x);
        }
    }

    public static int[] getPos(int nb, int l)
    {
        int[] sp = Rail.getStartYX(nb);
        int[] sv = Rail.getVector(nb);

        // Steps l from the start along the rail's direction vector, reversed when flagged, using
        // TUJLib.addVector.
        return TUJLib.addVector(sp, sv, l);
    }

    /// <summary>
    /// 指定した座標が接する線路部分を線分で返す
    /// </summary>
    /// <param name="n">線路番号</param>
    /// <param name="my"></param>
    /// <param name="mx"></param>
    /// <returns></returns>
    public static int[] getPosM(int n, int my, int mx)
    {
        long[] la = null;
        int[] rl = null;

        // Crossings of the rail with the cell's square come back in groups of three: a divisor
        // followed by y and x numerators.
        la = TUJLib.getCrossOfRect(my * 64, mx * 64, (my + 1) * 64, (mx + 1) * 64, m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n]);
        rl = new int[4];

        rl[0] = (int)(la[1] / la[0]);
        rl[1] = (int)(la[2] / la[0]);

        rl[2] = (int)(la[4] / la[3]);
        rl[3] = (int)(la[5] / la[3]);

        // When the first two crossings are the same point, the third is used so the result spans
        // two distinct points.
        if (rl[0] == rl[2] && rl[1] == rl[3])
        {
            rl[2] = (int)(la[7] / la[6]);
            rl[3] = (int)(la[8] / la[6]);
        }

        return rl;
    }

    public static int[] getPosM(int nb, int l)
    {
        return toMYX(getPos(nb, l));
    }

    public static long getPos_um(int nb, int y, int x)
    {
        int l = Rail.getPos(nb, y, x);

        if (l == -1)
        {
            return -1;
        }
        else
        {
            // Cast to long before multiplying, since the factor 250*1000*1152 = 288,000,000 would
            // overflow int for any l above 7; l 64 gives 18,432,000,000.
            return (long)l * 250 * 1000 * 1152;
        }
    }

    public static long[] getPosM_um(int n, int my, int mx)
    {
        int[] v = null;
        long[] rp = null;

        rp = new long[2];

        v = Rail.getPosM(n, my, mx);

        // Both crossing points as positions in um from the From end; n carries no flag here.
        rp[0] = Rail.getPos_um(n, v[0], v[1]);
        rp[1] = Rail.getPos_um(n, v[2], v[3]);

        return rp;
    }

    public static long getPosMC_um(int n, int my, int mx)
    {
        long[] rp = null;
        rp = Rail.getPosM_um(n, my, mx);

        if (rp == null)
        {
            return -1;
        }
        else
        {
            // Midpoint of the two; crossings at 0 and 18,432,000,000 give 9,216,000,000.
            return (rp[0] + rp[1]) / 2;
        }
    }

    /// <summary>
    /// 指定座標に端点または線分が存在する線路をすべて返す。存在しない場合nullを返す
    /// </summary>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <returns>存在する場合は線路の番号を配列にして返す。存在しない場合はnullを返す</returns>
    public static int[] getRailAll(int y, int x)
    {
        int[] rs = null;
        int j;

        // At most 16 rails can be collected for one point, the buffer size; null when none.
        rs = new int[16];
        j = 0;

        for (int i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                continue;
            }

            if (TUJLib.isPointOnLine(y, x, m_iFY[i], m_iFX[i], m_iTY[i], m_iTX[i]) != 0)
            {
                rs[j] = i;
                j++;
            }

        }

        if (j == 0)
        {
            return null;
        }
        else
        {
            return TUJLib.arrayresize(rs, j);
        }
    }

    public static int[] getRailAll(int[] yx)
    {
        int[] rails = getRailAll(yx[0], yx[1]);

        return rails;
    }

    public static int[] getEndYX(int nb)
    {
        int[] yx = null;

        yx = new int[2];

        // Low 12 bits are the rail index; with 0x4000 set the end of travel is the From point.
        int n = nb & 0x0fff;

        if ((nb & 0x4000) == 0)
        {
            yx[0] = m_iTY[n];
            yx[1] = m_iTX[n];
        }
        else
        {
            yx[0] = m_iFY[n];
            yx[1] = m_iFX[n];
        }

        return yx;
    }

    public static long getRP(int nbr, long rp)
    {
        if ((nbr & 0x4000) == 0)
        {
            return rp;
        }
        else
        {
            // A reversed reference measures from the To end, so the position is mirrored against
            // the length.
            return length_um(nbr & 0x0fff) - rp;
        }
    }

    public static long getRP_MYX(int n, int y, int x)
    {
        // Centre of cell (y,x): its corner plus 32 on each axis.
        return getPos_um(n, y * 64 + 32, x * 64 + 32);
    }

    public static int[] getStartYX(int n, byte b)
    {
        int[] yx = null;

        if (Rail.isValid(n) == 0)
        {
            return null;
        }

        yx = new int[2];

        // Nonzero b means travel starts at To.
        if (b != 0)
        {
            yx[0] = m_iTY[n];
            yx[1] = m_iTX[n];
        }
        else
        {
            yx[0] = m_iFY[n];
            yx[1] = m_iFX[n];
        }

        return yx;
    }

    public static int[] getStartYX(int nb)
    {
        byte b;

        if ((nb & 0x4000) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }

        return Rail.getStartYX(nb & 0x0fff, b);
    }

    /// <summary>
    /// (y,x)から(ty,tx)へのベクトルを返す
    /// </summary>
    /// <param name="n"></param>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public static int[] getVector(int n, int y, int x)
    {
        byte b;
        // Only an exact match with To reverses; any other point, on the rail or not, gives the
        // From-to-To vector.
        if (m_iTY[n] == y && m_iTX[n] == x)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }

        return getVector(n, b);
    }

    /// <summary>
    /// (y,x)から(ty,tx)へのベクトルを返す
    /// </summary>
    /// <param name="n"></param>
    /// <param name="yx"></param>
    /// <returns></returns>
    public static int[] getVector(int n, int[] yx)
    {
        byte b;
        if (m_iTY[n] == yx[0] && m_iTX[n] == yx[1])
        {
            b = 1;
        }
        else
        {
            b = 0;
        }

        return getVector(n, b);
    }

    public static int[] getVector(int n, byte b)
    {
        int[] r = null;

        if (Rail.isValid(n) == 0)
        {
            return null;
        }

        r = new int[2];

        r[0] = getVectorY(n);
        r[1] = getVectorX(n);

        if (b != 0)
        {
            r[0] = -r[0];
            r[1] = -r[1];
        }
        return r;
    }

    public static int[] getVector(int rn)
    {
        byte b;

        // The 0x4000 bit selects the reversed vector; the low 12 bits are the index.
        if ((rn & 0x4000) != 0)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }

        return getVector(rn & 0x0fff, b);
    }

    /// <summary>
    /// 始点から終点
    /// </summary>
    public static int getVectorY(int n)
    {
        return m_iTY[n] - m_iFY[n];
    }

    /// <summary>
    /// 始点から終点
    /// </summary>
    public static int getVectorX(int n)
    {
        return m_iTX[n] - m_iFX[n];
    }

    /// <summary>
    /// 線路の始点か終点と一致していることを前提とした><0=垂直
    /// </summary>
    /// <param name="n"></param>
    /// <param name="w"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    public static byte isParallel(int n, int w, int v)
    {
        int[] wv = null;
        wv = new int[2];

        wv[0] = w;
        wv[1] = v;

        // getVector(n) reads n's 0x4000 bit, so a flagged index compares against the reversed
        // vector.
        return TUJLib.isParallel(getVector(n), wv);
    }

    public static byte isPointOnLine(int n, int y, int x)
    {
        return TUJLib.isPointOnLine(y, x, m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n]);
    }

    public static byte isStart(int n, int[] yx)
    {
        byte b;

        if (m_iFY[n] == yx[0] && m_iFX[n] == yx[1])	//	それが始点ならば
        {
            b = 1;
        }
        else
        {
            b = 0;
        }

        return b;
    }

    public static byte isStop(int nb)
    {
        byte b;

        // -2 from searchNext means no other rail ends at this rail's far end.
        if (searchNext(nb) == -2)
        {
            b = 1;
        }
        else
        {
            b = 0;
        }

        return b;
    }
    public static int length_cm(int n)
    {
        return TUJLib.getLength(m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n]);
    }
    /// <summary>
    /// 線路の長さをumで返す
    /// </summary>
    /// <returns></returns>
    public static long length_um(int n)
    {
        // One length unit is 288,000,000 um; the L suffixes keep the product in long.
        return Rail.length_cm(n) * 250L * 1000L * 1152L;
    }

    /// <summary>
    /// 指定した線分で指定した線路の区切りを行い区切った線路の番号を返す
    /// </summary>
    /// <param name="n"></param>
    /// <param name="fy"></param>
    /// <param name="fx"></param>
    /// <param name="ty"></param>
    /// <param name="tx"></param>
    /// <returns></returns>
    public static int divisionSegment(int n, int fy, int fx, int ty, int tx)
    {
        long[] dyx = null;

        // The crossing is truncated by integer division before splitting; -1 when the segments
        // don't cross or the crossing is already an endpoint of rail n.
        dyx = TUJLib.getCrossOfSegment(m_iFY[n], m_iFX[n], m_iTY[n], m_iTX[n], fy, fx, ty, tx);

        if (dyx == null)
        {
            return -1;
        }
        else
        {
            return division(n, (int)(dyx[1] / dyx[0]), (int)(dyx[2] / dyx[0]));
        }
    }

    public static void erase(int[] a)
    {
        int n;
        for (int i = 0; i < a.Length; i++)
        {
            n = a[i];

            // Zeroed endpoints make From equal To, so isValid treats the slot as empty and add can
            // reuse it.
            m_iTX[n] = 0;
            m_iTY[n] = 0;

            m_iFX[n] = 0;
            m_iFY[n] = 0;
        }
    }

    public static int[] remove(int my, int mx)
    {
        int j = 0;
        int[] an = null;
        int cut;

        // Holds pairs (original rail, new piece), two entries per cut, 256 entries at most.
        an = new int[256];

        int fy, ty, fx, tx;

        // Cell edges in point units: cell (1,2) spans y 64..128 and x 128..192.
        fy = my * 64;
        fx = mx * 64;
        ty = (my + 1) * 64;
        tx = (mx + 1) * 64;

        for (int i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                continue;
            }
            int j0 = j;

            cut = divisionSegment(i, fy, fx, fy, tx);	// 四角で上の削除対象の線路を区切る
            if (cut != -1)
            {
                an[j] = i;
                j++;
                an[j] = cut;
                j++;
            }

            cut = divisionSegment(i, fy, fx, ty, fx);  // 四角で左側の削除対象の線路を区切る
            if (cut != -1)
            {
                an[j] = i;
                j++;
                an[j] = cut;
                j++;
            }

            cut = divisionSegment(i, fy, tx, ty, tx);	// 四角で右側の削除対象の線路を区切る
            if (cut != -1)
            {
                an[j] = i;
                j++;
                an[j] = cut;
                j++;
            }

            cut = divisionSegment(i, ty, fx, ty, tx);	// 四角で下の削除対象の線路を区切る
            if (cut != -1)
            {
                an[j] = i;
                j++;
                an[j] = cut;
                j++;
            }

            // The restart ends because cutting at a point that is already an endpoint returns -1.
            if (j != j0)
            {
                i = -1;	// 区切りでできた線路が前の空きに入ることもあるので、初めから見直す
            }
        }

        // The pieces now inside the cell are found by searchMP and zeroed; a form in the cell is
        // removed through Station.
        Rail.erase(searchMP(my, mx));
        if (Form.searchIndex(my, mx) != -1)
        {
            Station.removeForm(my, mx);
        }

        return TUJLib.arrayresize(an, j);
    }

    /// <summary>
    /// 短縮する
    /// </summary>
    /// <param name="n"></param>
    /// <param name="y"></param>
    /// <param name="x"></param>
    public static void shortening(int n, int y, int x)
    {
        if (n < 0)
        {
            return;
        }

        // Moves the end equal to (y,x) one cell (64 units) toward the other end on each axis where
        // they differ; From (0,0), To (0,192) with (0,0) gives From (0,64). Any point other than
        // From moves the To end.
        if (m_iFY[n] == y && m_iFX[n] == x)
        {
            m_iFY[n] = (short)(m_iFY[n] + TUJLib.getSign(m_iTY[n] - m_iFY[n]) * 64);
            m_iFX[n] = (short)(m_iFX[n] + TUJLib.getSign(m_iTX[n] - m_iFX[n]) * 64);
        }
        else
        {
            m_iTY[n] = (short)(m_iTY[n] + TUJLib.getSign(m_iFY[n] - m_iTY[n]) * 64);
            m_iTX[n] = (short)(m_iTX[n] + TUJLib.getSign(m_iFX[n] - m_iTX[n]) * 64);
        }
    }

    public static byte isSetCross(int y, int x, int d)
    {
        int[] rails = null;

        rails = getRailAll(y, x);
        if (rails == null)
        {
            return 0;
        }

        for (int i = 0; i < rails.Length; i++)
        {
            // Returns 1 only when rails exist at the point and every one is more than 30 from d
            // under diffAngle90.
            if (TUJLib.diffAngle90(getAngle360(rails[i]), d) <= 30)
            {
                return 0;
            }
        }

        return 1;
    }

    /// <summary>
    /// 線路が存在し長さが1以上のときは真を返す
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static byte isValid(int i)
    {
        byte b;

        if (Rail.size() <= i || i < 0)
        {
            b = 0;
        }
        else
        {
            // The range check comes first so no out-of-range slot is read; zero length counts as
            // absent.
            if (m_iFY[i] != m_iTY[i] || m_iFX[i] != m_iTX[i])
            {
                b = 1;
            }
            else
            {
                b = 0;
            }
        }

        return b;
    }

    public static void resize(int i)
    {
        m_iFY = TUJLib.arrayresize(m_iFY, i);
        m_iFX = TUJLib.arrayresize(m_iFX, i);

        m_iTY = TUJLib.arrayresize(m_iTY, i);
        m_iTX = TUJLib.arrayresize(m_iTX, i);
    }

    public static void resizeAuto(int i)
    {
        // Only grows, never shrinks.
        if (m_iFY.Length < i)
        {
            resize(i);
        }
    }

    public static int searchArrowM(int my, int mx, int w, int v)
    {
        int[] n = null;
        n = searchMP(my, mx);

        if (n == null)
        {
            return -1;
        }

        return searchArrow_main(n, w, v);
    }

    public static int searchArrow(int y, int x, int w, int v)
    {
        int[] n = null;
        n = Rail.getRailAll(y, x);

        if (n == null)
        {
            return -1;
        }
        else
        {
            return searchArrow_main(n, w, v);
        }
    }

    public static int searchArrow_main(int[] r, int w, int v)
    {
        int i;
        // o is the requested direction, t its opposite.
        int o = TUJLib.getAngle360(w, v);
        int t = (o + 180) % 360;

        for (i = 0; i < r.Length; i++)
        {
            // A rail pointing along (w,v) comes back with the 0x4000 flag, one pointing the
            // opposite way without it; angles must match exactly and the first match wins.
            if (getAngle360(r[i]) == o)
            {
                return r[i] + 0x4000;
            }
            else if (getAngle360(r[i]) == t)
            {
                return r[i];
            }
        }

        return -1;
    }

    public static long[] searchForm(int nbr, long rp)
    {
        long[] fp = null;

        long dr;

        int n = nbr & 0x0fff;

        fp = new long[2];
        fp[0] = -1;
        // fp[0] is the chosen form index or -1, fp[1] its distance, starting at the rail length.
        fp[1] = Rail.length_um(n);

        for (int i = 0; i < Form.size(); i++)
        {
            if (Form.getRail(i) != n)
            {
                continue;
            }

            // Only forms on rail n count; each form's position is turned into the travel direction
            // with getRP before the offset from rp is taken.
            dr = rp - Rail.getRP(nbr, Form.m_rp[i]) + 9216000000L;

            // Keeps the smallest dr above the threshold; the first candidate is accepted even if
            // it exceeds the rail length.
            if (626065408L < dr)
            {
                if (fp[0] == -1 || dr <= fp[1])
                {
                    fp[0] = i;
                    fp[1] = dr;
                }
            }
        }

        return fp;
    }

    public static int size()
    {
        return m_iFY.Length;
    }

    /// <summary>
    /// 指定したメッシュに一つのときはその番号、それ以外は-(接する線路数+1)を返す
    /// </summary>
    /// <param name="my"></param>
    /// <param name="mx"></param>
    /// <returns></returns>
    public static int searchIndexM(int my, int mx)
    {
        int[] rails = null;

        rails = searchMP(my, mx);

        if (rails == null)
        {
            return -1;
        }

        // An empty list also gives -1, since -0-1 is -1; two rails give -3.
        if (rails.Length != 1)
        {
            return -rails.Length - 1;
        }

        return rails[0];
    }

    /// <summary>
    /// yx の端点となっている線路の始点側を前にする
    /// </summary>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <returns></returns>
    public static int[] searchRailEnd(int y, int x)
    {
        int[] rails = null;
        int j;

        rails = new int[16];
        j = 0;

        for (int i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                continue;
            }
            // A rail whose From is here gets the 0x4000 flag, one whose To is here does not; at
            // most 16 entries fit.
            if (m_iFY[i] == y && m_iFX[i] == x)
            {
                rails[j] = i | 0x4000;
                j++;
            }
            if (m_iTY[i] == y && m_iTX[i] == x)
            {
                rails[j] = i;
                j++;
            }
        }

        return TUJLib.arrayresize(rails, j);
    }

    public static int[] searchRailEnd(int[] yx)
    {
        return searchRailEnd(yx[0], yx[1]);
    }

    /// <summary>
    /// 指定した方向に向いている線路をかえす
    /// </summary>
    /// <param name="y"></param>
    /// <param name="x"></param>
    /// <param name="w"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    public static int[] searchMP(int y, int x, int w, int v)
    {
        int j, i, o;

        int[] cell = null;
        int[] rails = null;

        cell = Rail.searchMP(y, x);
        if (cell == null)
        {
            return null;
        }

        rails = new int[size()];

        j = 0;
        for (i = 0; i < size(); i++)
        {
            if (isValid(i) == 0)
            {
                continue;
            }
            // Keeps only rails parallel to (w,v) that also cross the cell (y,x); null when none.
            if (isParallel(i, w, v) == 0)
            {
                continue;
            }

            for (o = 0; o < cell.Length; o++)
            {
                if (cell[o] == i)
                {
                    rails[j] = i;
                    j++;
                }
            }

        }

        if (j == 0)
        {
            return null;
        }
        else
        {
            return TUJLib.arrayresize(rails, j);
        }
    }

    public static int[] searchMP(int my, int mx)
    {

        // The rectangle is inset 2 units inside the cell, so cell (1,2) tests (66,130)-(126,190)
        // and rails running only along the cell border are not counted.
        int[] rails = Rail.getAll_Region(my * 64 + 2, mx * 64 + 2, my * 64 + 64 - 2, mx * 64 + 64 - 2);

        return rails;
    }

    /// <summary>
    /// 線路を終点まで探して0a x
    /// </summary>
    public static int searchNext(int nb)
    {
        int[] yx = null;
        int[] rails = null;
        yx = Rail.getEndYX(nb);
        // Every rail with an endpoint at nb's far end, nb itself included.
        rails = searchRailEnd(yx);

        // Only nb ends there: a dead end, -2.
        if (rails.Length == 1)
        {
            return -2;
        }

        if (rails.Length == 2)
        {
            // With two, the one that is not nb is returned with its flag from searchRailEnd; nb 5
            // meeting rail 7's From gives 0x4007 (16391).
            if ((rails[0] & 0x0fff) == (nb & 0x0fff))
            {
                return rails[1];
            }
            else
            {
                return rails[0];
            }
        }
        else
        {
            // No rails, or three or more, give -1.
            return -1;
        }
    }
}
