/// <summary>
/// Simulates trains in parallel static arrays: slot n owns rail ends n*2 (end 0) and n*2+1 (end 1),
/// 16 passenger slots from n*16 and a circular 512-entry timetable log from n*512. An end 0 rail of
/// -2 marks an unused slot and -1 an unplaced train. advance and moveRail change positions on
/// rails, renewRYX and renewMYX turn those into coordinates and map cells, and the collision and
/// lookup methods compare those cells.
/// </summary>
class Train
{
    public static short[] m_n;
    public static short[] m_aRN;
    public static long[] m_aRP;
    public static short[] m_NF;
    public static long[] m_NP;
    public static short[] m_aPaH;
    public static short[] m_aPaO;
    public static int[] m_SP;
    public static sbyte[] m_Typ;
    public static int[] m_Clr;
    public static long[] m_IncomeD;
    public static long[] m_IncomeM;
    public static long[] m_IncomeY;
    public static int[] m_aMY;
    public static int[] m_aMX;
    public static int[] m_aRY;
    public static int[] m_aRX;
    public static short[] m_DiaIdx;
    public static short[] m_aDiaFo;
    public static int[] m_aDiaAr;
    public static int[] m_aDiaLe;



    /// <summary>
    /// Positions count down toward the end of each rail, so moving by l subtracts it from both ends
    /// and from the distance to the next form. Returns 1 when end 0 has used up its rail or the
    /// train stands at the form.
    /// </summary>
    public static byte advance(int n, long l)
    {
        byte r;

        int n2 = n * 2;

        m_aRP[n2 + 0] -= l;
        m_aRP[n2 + 1] -= l;

        m_NP[n] -= l;

        // Overshoot is handed back so the train halts exactly at the form: with m_NP 100 and l
        // 150, m_NP becomes -50, both ends gain 50 back, the net move is 100 and m_NP is set to 0.
        if (m_NP[n] < 0)
        {
            m_aRP[n2 + 0] -= m_NP[n];
            m_aRP[n2 + 1] -= m_NP[n];
            m_NP[n] = 0;
        }

        // Once end 1 runs past its rail it takes end 0's rail, and that rail's length is added to
        // its position.
        if (m_aRP[n2 + 1] <= 0)
        {
            m_aRN[n2 + 1] = m_aRN[n2];
            m_aRP[n2 + 1] += Rail.length_um(m_aRN[n2 + 0] & 4095);
        }

        if (m_aRP[n2 + 0] > 0 && m_NP[n] != 0)
        {
            r = 0;
        }

        else
        {
            r = 1;
        }

        return r;
    }
    /// <summary>
    /// Searches the log from the slot after the current one for the same form and arrival time and
    /// jumps there, wrapping to slot 0 at 512 or at an unused -1 form. The search runs only while
    /// the index is above 0; with no match the next slot is overwritten.
    /// </summary>
    public static void arrive(int n, int ms, int fn)
    {
        int i;

        int a = n * 512;

        for (i = (m_DiaIdx[n] + 1); i != m_DiaIdx[n] && m_DiaIdx[n] > 0; i++)
        {
            if (i == 512 || m_aDiaFo[a + i] == -1)
            {
                i = 0;
            }

            if (m_aDiaFo[a + i] == fn && m_aDiaAr[a + i] == ms)
            {
                m_DiaIdx[n] = (short)i;
                return ;
            }
        }

        m_DiaIdx[n]++;

        if (m_DiaIdx[n] == 512) { m_DiaIdx[n] = 0; }

        m_aDiaFo[a + m_DiaIdx[n]] = (short)fn;
        m_aDiaAr[a + m_DiaIdx[n]] = ms;
    }
	public static void leave(int n, int ms)
	{
        // An index of -1 means nothing is logged yet, so slot 0 is started with the next form
        // before the leave time is stored.
        if (m_DiaIdx[n] == -1) { m_DiaIdx[n] = 0; m_aDiaFo[n * 512 + m_DiaIdx[n]] = m_NF[n]; }

		m_aDiaLe[n * 512 + m_DiaIdx[n]] = ms;
	}


	public static int getAcceleration(int n)
	{
		return 40;
	}
	public static int getAngle360(int n)
	{
		return TUJLib.getAngle360(getVector(n));
	}

	public static int getAngle16(int n)
	{
		return TUJLib.getAngle16from360(getAngle360(n));
	}
    public static int getDiaIdx(int n)
    {
        int r;

        // Gives -1 for a train beyond the timetable arrays, which can be shorter than size() until
        // resizeDia runs.
        if (n >= m_DiaIdx.Length)
        {
            r = -1;
        }

        else
        {
            r = m_DiaIdx[n];
        }

        return r;
    }
	public static int getDiaFo(int n, int i)
	{
		return m_aDiaFo[n * 512 + i];
	}
	public static int getDiaAr(int n, int i)
	{
		int r;

		// -2 marks a negative slot, such as the -1 getDiaIdx gives for an empty log.
		if (i < 0)
		{
			r = -2;
		}

		else
		{
			r = m_aDiaAr[n * 512 + i];
		}

		return r;
	}
	public static int getDiaLe(int n, int i)
	{
		int r;

		if (i < 0)
		{
			r = -2;
		}

		else
		{
			r = m_aDiaLe[n * 512 + i];
		}

		return r;
	}
	public static int getMaxSP_km(int n)
	{
		// Type 0 gives (0 + 8) * 50 = 400, which getMaxSP_um scales by 2000 to 800000.
		return (m_Typ[n] + 8) * 50;
	}
	public static int getMaxSP_um(int n)
	{
		return getMaxSP_km(n) * 2000;
	}
	public static int[] getMYX(int n, int p)
	{
		int[] r   = null;

		r = getRYX(n, p);
		r[0] /= 64;
		r[1] /= 64;

		return r;
	}
	public static int getMY(int n, int p)
	{
		return m_aMY[n * 2 + p];
	}
	public static int getMX(int n, int p)
	{
		return m_aMX[n * 2 + p];
	}

	public static int[] getRYX(int n, int p)
	{
		int n2 = n * 2 + p;

        // Stored positions are 1152 * 1000 * 250 times finer than the unit Rail.getPos takes;
        // setArrow_main multiplies by the same factor.
        return Rail.getPos(m_aRN[n2], (int)(m_aRP[n2] / 1152 / 1000 / 250));
	}
	public static int[] getRCYX(int n)
	{
		return TUJLib.getCenter(getRYX(n, 0), getRYX(n, 1));
	}
	public static int getRCY(int n)
	{
		return (m_aRY[n * 2] + m_aRY[n * 2 + 1]) / 2;
	}
	public static int getRCX(int n)
	{
		return (m_aRX[n * 2] + m_aRX[n * 2 + 1]) / 2;
	}
	public static int getTakeP(int n)
	{
		int r = 0;
		int i;

		for (i = 0; i < 16; i++)
		{
			int j = n * 16 + i;

			r += m_aPaH[j];
			r += m_aPaO[j];
		}

		return r;
	}
	public static int getTakeRate(int n)
	{
		return getTakeP(n);
	}
	public static int[] getVector(int n)
	{
		return TUJLib.subVector(getRYX(n, 0), getRYX(n, 1));
	}
	public static int getVY(int n)
	{
		return  getVector(n)[0];
	}
	public static int getVX(int n)
	{
		return  getVector(n)[1];
	}
	/// <summary>
	/// Placed means the slot is in use and end 0 is on a rail rather than -1.
	/// </summary>
	public static byte isArrange(int n)
	{
		byte r;

		if (isValid(n) == 0)
		{
			r = 0;
		}

		else if (m_aRN[n * 2] >= 0)
		{
			r = 1;
		}

		else
		{
			r = 0;
		}
		return r;
	}
	public static byte isValid(int n)
	{
		byte r;

		if (n < 0 || n >= size())
		{
			r = 0;
		}

		else if (m_aRN[n * 2] == -2)
		{
			r = 0;
		}

		else
		{
			r = 1;
		}

		return r;
	}
	public static void moveRail(int n, int rb)
	{
		int n2 = n * 2;

		m_aRN[n2] = (short)rb ;
		m_aRP[n2] += Rail.length_um(rb & 4095);

		searchForm(n);
	}

	/// <summary>
	/// 線路 b が長さ l で区切られ先が a になった: 乗っている列車の位置を合わせる (Form.checkRail と同じ)
	/// </summary>
	public static void checkRail(int b, long l, int a)
	{
		long L = l + Rail.length_um(a);

		for (int i = 0; i < size() * 2; i++)
		{
			// i walks over ends, so i / 2 is the train; only ends on the split rail b are touched.
			if (isArrange(i / 2) == 0 || (m_aRN[i] & 4095) != b)
			{
				continue;
			}

			// An unflagged end beyond l moves to rail a, rebased by l. With l 100 and a 50 long, L
			// is 150: a flagged end at 80 stays on b at 80 - 50 = 30, one at 30 moves to a
			// unchanged.
			if ((m_aRN[i] & 0x4000) == 0)
			{
				if (m_aRP[i] > l)
				{
					m_aRN[i] = (short)a;
					m_aRP[i] -= l;
				}
			}

			else if (L - m_aRP[i] <= l)
			{
				m_aRP[i] -= L - l;
			}

			else
			{
				m_aRN[i] = (short)(a | 0x4000);
			}

			if (i % 2 == 0)
			{
				searchForm(i / 2);
			}
		}
	}

	public static int checkCollision(int n)
	{
		int i;
		int r;

		// Returns the first train sharing any map cell with train n, or -1.
		for (i = 0; i < size(); i++)
		{
			if (isCollision(n, i) != 0)
			{
				r = i;

				return r;
			}
		}

		r = -1;

		return r;
	}
	public static byte isCollision(int a, int b)
	{
		int n;
		int i;
		byte r;

		if (a == b || isArrange(a) == 0 || isArrange(b) == 0)
		{
			r = 0;
		}

		else
		{
			for (n = 0; n < 2; n++)
			{
				int i2 = a * 2 + n;

				for (i = 0; i < 2; i++)
				{
					int i3 = b * 2 + i;

					if (m_aMY[i2] == m_aMY[i3] && m_aMX[i2] == m_aMX[i3])
					{
						r = 1;

						return r;
					}
				}
			}

			r = 0;
		}

		return r;
	}
	public static byte isMYX(int n, int y, int x)
	{
		int i = n * 2;
		byte r;

		if (m_aMY[i + 0] == y && m_aMX[i + 0] == x)
		{
			r = 1;
		}

		else if (m_aMY[i + 1] == y && m_aMX[i + 1] == x)
		{
				r = 1;
		}

		else
		{
			r = 0;
		}

		return r;
	}
	public static byte isNonPlacement(int n)
	{
		byte r;

		// Out-of-range slots give 0 here but 1 from isNonPurchase.
		if (size() <= n || n < 0)
		{
			r = 0;
		}

		else if (m_aRN[n * 2] == -1)
		{
			r = 1;
		}

		else
		{
			r = 0;
		}

		return r;
	}
	public static byte isNonPlacementFromNo(int n)
	{
		return isNonPlacement(toIndex(n));
	}
	public static byte isNonPurchase(int n)
	{
		byte r;

		if (size() <= n || n < 0)
		{
			r = 1;
		}

		else if (m_aRN[n * 2] == -2)
		{
			r = 1;
		}

		else
		{
			r = 0;
		}

		return r;
	}

	public static byte isNonPurchaseFromNo(int n)
	{
		return isNonPurchase(toIndex(n));
	}
	public static byte renewMYX(int n)
	{
		int j;
		int i;

		int my,
		    mx;

		byte r = 0;

		renewRYX(n);

		for (j = 0; j < 2; j++)
		{
			i = n * 2 + j;

			my = m_aRY[i] / 4 / 16;
			mx = m_aRX[i] / 4 / 16;

			// An end lying exactly on a cell boundary in either axis keeps its old cell. Returns 1
			// if either end's cell changed.
			if (my * 64 == m_aRY[i] || mx * 64 == m_aRX[i])
			{
				continue;
			}

			{
				int oy = m_aMY[i],
				    ox = m_aMX[i];

				m_aMY[i] = (short)my;
				m_aMX[i] = (short)mx;

				if (oy != m_aMY[i] || ox != m_aMX[i])
				{
				    r = 1;
				}
			}
		}

		return r;
	}
	public static int[] renewMYX()
	{
		int i;
		int j;

		int[] r   = null;

		// Collects the placed trains whose cells changed, then trims the array to that count.
		r = new int[size()];
		j = 0;

		for (i = 0; i < size(); i++)
		{
			if (isArrange(i) == 0)
			{
				continue;
			}

			if (renewMYX(i) == 0)
			{
				continue;
			}

			r[j] = i;

			j++;
		}

		r = TUJLib.arrayresize(r, j);

		return r;
	}
	public static byte renewRYX(int n)
	{
		int n2;

		int[] a = null;

		byte r;

		if (isArrange(n) == 0)
		{
			r = 0;
		}

		else
		{
			for (n2 = 0; n2 < 2; n2++)
			{
				int i = n * 2 + n2;

                a = Rail.getPos(m_aRN[i], (int)(m_aRP[i] / 1152 / 1000 / 250));

				m_aRY[i] = a[0];
				m_aRX[i] = a[1];
			}

			r = 1;
		}

		return r;
	}
	public static void renewRYX()
	{
		int i;

		for (i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}

			renewRYX(i);
		}
	}
	/// <summary>
	/// Every per-train array grows together; m_n fills with -1, rails with -2 so new slots are
	/// unused, the timetable with -1, and Station.m_aSS keeps 16 entries per train.
	/// </summary>
	public static void resize(int i)
	{
		m_n     = TUJLib.arrayresize(m_n    , i    , -1);
		m_aRN   = TUJLib.arrayresize(m_aRN  , i * 2, -2);
		m_aRP   = TUJLib.arrayresize(m_aRP  , i * 2);
		m_NF    = TUJLib.arrayresize(m_NF   , i);
		m_NP    = TUJLib.arrayresize(m_NP   , i);
		m_aPaH  = TUJLib.arrayresize(m_aPaH , i * 16);
		m_aPaO  = TUJLib.arrayresize(m_aPaO , i * 16);
		Station.m_aSS = TUJLib.arrayresize(Station.m_aSS, i * 16);
		m_SP    = TUJLib.arrayresize(m_SP, i);
		m_Typ   = TUJLib.arrayresize(m_Typ  , i);
		m_Clr   = TUJLib.arrayresize(m_Clr, i);
		m_IncomeD = TUJLib.arrayresize(m_IncomeD, i);
		m_IncomeM = TUJLib.arrayresize(m_IncomeM, i);
		m_IncomeY = TUJLib.arrayresize(m_IncomeY, i);
		m_aMY   = TUJLib.arrayresize(m_aMY, i * 2);
		m_aMX   = TUJLib.arrayresize(m_aMX, i * 2);
		m_aRY   = TUJLib.arrayresize(m_aRY, i * 2);
		m_aRX   = TUJLib.arrayresize(m_aRX, i * 2);
		m_DiaIdx  = TUJLib.arrayresize(m_DiaIdx , i    , -1);
		m_aDiaFo  = TUJLib.arrayresize(m_aDiaFo , i * 512, -1);
		m_aDiaAr  = TUJLib.arrayresize(m_aDiaAr , i * 512, -1);
		m_aDiaLe  = TUJLib.arrayresize(m_aDiaLe , i * 512, -1);
	}
    public static void resizeDia()
    {
        if (m_DiaIdx == null || m_DiaIdx.Length < size())
        {
            resize(size());
        }
    }
    public static void resizeAuto(int i)
    {
        if (m_n.Length < i)
        {
            resize(i);
        }
    }
	/// <summary>
	/// Narrows ms to the most steps every placed train can take before end 0 ends its rail or
	/// reaches its form, returning 0 at once if any train is already there.
	/// </summary>
	public static int researchNextCount(int ms)
	{
		int r;
		int i;

		for (i = 0; i < size(); i++)
		{
			if (isArrange(i) == 0)
			{
				continue;
			}

			int spn = m_SP[i];

			// A negative speed caps ms at its magnitude.
			if (spn < 0)
			{
			    ms = -spn < ms ? -spn : ms;

				continue;
			}

			int acc        = getAcceleration(i);
			int maxSP_diff = getMaxSP_um(i) - spn;
			long c;
			long mc;

			if (maxSP_diff < 0)
			{
				maxSP_diff         = 0;
				m_SP[i] = getMaxSP_um(i);

				spn = m_SP[i];
			}

			{
				long preNP = m_aRP[i * 2] < m_NP[i] ? m_aRP[i * 2] : m_NP[i];

				c = preNP;
			}

			if (c <= 0)
			{
				r = 0;

				return r;
			}

			// At top speed the step count is the ceiling of c / (2 * spn): spn 1000 and c 4500
			// give 2, rounded up to 3.
			if (maxSP_diff == 0)
			{
				long d = c / (spn * 2);

				if (d * (spn * 2) != c)
				{
					d++;
				}

				if (ms > d)
				{
					ms = (int)d;
				}

				continue;
			}

			ms = maxSP_diff / acc < ms ? maxSP_diff / acc : ms;

			// Still accelerating, ms is capped at the steps to top speed, then checked against v
			// squared = spn squared + 2 * acc * c; if it overshoots, ms falls to (sqrt(bl) - spn)
			// / acc, at least 1.
			long bl = c * 2 * acc + (long)spn * spn;

			mc = ms * acc + spn;
			mc *= mc;

			if (mc <= bl)
			{
				continue;
			}

			{
				float a = (float)(TUJLib.sqrt_f(bl) - spn);

				ms = 1 > (int)((double)a / acc) ? 1 : (int)((double)a / acc);
			}
		}

		r = ms;

		return r;
	}
	/// <summary>
	/// A negative end 0 position is cleared and its amount added to end 1 before the swap; each end
	/// then flips direction and mirrors its position, and the speed is reset.
	/// </summary>
	public static void reverse(int n)
	{
		int i = n * 2;

		if (m_aRP[i] < 0)
		{
			m_aRP[i + 1] -= m_aRP[i + 0];

			m_aRP[i] = 0;
		}

		swap_aRN(i, i + 1);
		swap_aRP(i, i + 1);

		reverse_main(i);
		reverse_main(i + 1);

		searchForm(n);

		m_SP[n] = 0;
	}
	public static void remove(int n)
	{
		m_aRN[n * 2 + 0] = -2;
	}
	public static void reverse_main(int n)
	{
		// Flipping 0x4000 turns the direction, and the position becomes length minus position: on
		// a rail 300 long, 100 becomes 200.
		m_aRN[n] ^= 0x4000;

		m_aRP[n] = Rail.length_um(m_aRN[n] & 4095) - m_aRP[n];
	}
	public static int searchMYX(int y, int x)
	{
		int i;
		int r;

		for (i = 0; i < size(); i++)
		{
			if (isArrange(i) == 0)
			{
				continue;
			}

			if (isMYX(i, y, x) == 0)
			{
				continue;
			}

			r = i;

			return r;
		}

		r = -1;

		return r;
	}
	public static void searchForm(int n)
	{
		long[] f = null;

		f = Rail.searchForm(m_aRN[n * 2], m_aRP[n * 2]);
		m_NF[n] = (short)(int)f[0];
		m_NP[n] = f[1];
	}
	public static int searchFormIndex(int n)
	{
		return Form.searchIndex(getMY(n, 0), getMX(n, 0));
	}

	public static int searchStIndex(int n)
	{
		return Form.searchStIndex(getMY(n, 0), getMX(n, 0));
	}
	public static int searchTakeIndex(int n)
	{
		int i;
		int r;

		for (i = 0; i < 16; i++)
		{
			int i2 = n * 16 + i;
			if (m_aPaH[i2] == 0 && m_aPaO[i2] == 0)
			{
				r = i;
				return r;
			}
		}

		r = -1;

		return r;
	}
	public static void setNonPlacement(int ti)
	{
		m_aRN[ti * 2] = -1;
	}
	public static void setNonPlacement_Rail(int[] rn)
	{
		int i;

		for (i = 0; i < rn.Length; i++)
		{
			setNonPlacement_Rail(rn[i]);
		}
	}
	/// <summary>
	/// Every valid train with end 0 on rail rn, ignoring flag bits, becomes unplaced.
	/// </summary>
	public static void setNonPlacement_Rail(int rn)
	{
		int j;

		for (j = 0; j < size(); j++)
		{
			if (isValid(j) == 0)
			{
				continue;
			}

			if ((m_aRN[j * 2] & 4095) == rn)
			{
				setNonPlacement(j);
			}
		}
	}
	public static void setRail(int n, int my, int mx, int w, int v)
	{
		long[] b = null;
		int a;
		int  mx32
		    ,my32;

		// my * 64 + 32 is the cell centre; off the found rail's line it is replaced by the point
		// getPointOfSlant returns, divided by its first element.
		int fi = Rail.searchArrowM(my, mx, w, v);

		a  = fi & 4095;

		my32 = my * 64 + 32;
		mx32 = mx * 64 + 32;

		if (TUJLib.isPointOnLine(my32, mx32, Rail.m_iFY[a], Rail.m_iFX[a], Rail.m_iTY[a], Rail.m_iTX[a]) == 0)
		{
			b = TUJLib.getPointOfSlant(my32, mx32, Rail.m_iFY[a], Rail.m_iFX[a], Rail.m_iTY[a], Rail.m_iTX[a]);
			my32 = (int)(b[1] / b[0]);
			mx32 = (int)(b[2] / b[0]);
		}

		setArrow_main(n, fi, my32, mx32);
	}
	public static void setArrow(int n, int w, int v)
	{
		int fi;

		int my = getRCY(n);
			int mx = getRCX(n);

		fi = Rail.searchArrow(my, mx, w, v);

		// Nothing changes when no rail is found or end 0 is already on it.
		if (fi == -1)
		{
		}

		else if (fi != m_aRN[n * 2 + 0])
		{
			setArrow_main(n, fi, my, mx);
		}
	}

	public static void setArrow_main(int n, int rb, int y, int x)
	{
		int  n2 = n * 2;

		m_aRN[n2 + 1] = (short)rb;
		m_aRN[n2 + 0] = m_aRN[n2 + 1];

		// End 0 sits 9100800000 below the point and end 1 the same above it, so y, x lies midway;
		// speed and all 16 passenger slots are cleared before form and cells are refreshed.
		m_aRP[n2 + 0] = (long)Rail.getPos(rb, y, x) * 1152 * 1000 * 250 - 9100800000;
		m_aRP[n2 + 1] = m_aRP[n2 + 0] + 18201600000;

		m_SP[n] = 0;

		int i;

		for (i = 0; i < 16; i++)
		{
			int i2 = n * 16 + i;
			m_aPaH[i2] = 0;
			m_aPaO[i2] = 0;
		}

		searchForm(n);
		renewMYX(n);
	}
	public static void setRP(int n, int rb, int y, int x)
	{
		int n2 = n * 2;

		m_aRP[n2] = (long)Rail.getPos(rb ^ 0x4000, y, x) * 1152 * 1000 * 250;
		Rail.searchNext(rb);
	}
	public static int size()
	{
		return m_n.Length;
	}
	public static void swap_aRN(int a, int b)
	{
		short c;

		c = m_aRN[a];
		m_aRN[a] = m_aRN[b];
		m_aRN[b] = c;
	}
	public static void swap_aRP(int a, int b)
	{
		long c;

		c = m_aRP[a];
		m_aRP[a] = m_aRP[b];
		m_aRP[b] = c;
	}
	public static int toIndex(int a)
	{
		int i;
		int r;

		for (i = 0; i < size(); i++)
		{
			if (m_n[i] == a)
			{
				r = i;
				return r;
			}
		}

		r = -1;

		return r;
    }
}
