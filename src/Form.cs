/// <summary>
/// Keeps a growable table of rail-side entries, one slot per index across the parallel static
/// arrays, each tying a map cell (m_my, m_mx) to a station number, a rail number and a position on
/// that rail, plus a 144-byte block in m_DD. A slot is live while its m_st value is not -1. remove
/// clears only m_st, and add reuses the first such slot before growing every array by one through
/// resize. Lookups by cell, station or rail position scan all slots in turn, and changeStation and
/// checkRail rewrite station or rail data in place.
/// </summary>
internal class Form {
	public static short[] m_st;
	public static short[] m_rail;
	public static long[] m_rp;
	public static sbyte[] m_DD;
	public static short[] m_my;
	public static short[] m_mx;
	public static int add(int st,int rn,long rp,int my,int mx) {
		int p;
		if(st == -1) {
			return -1;
		}
		int n = 0;
		while(n < size()) {
			// Finds the first free slot. n ends equal to size() when no slot is free, which
			// triggers the grow below.
			if(isValid(n) == 0) {
				break;
			}
			n = n + 1;
		}
		p = 0;
		while(p < size()) {
			// A live entry already on this cell rejects the add, so at most one live entry holds
			// each cell.
			if(isValid(p) != 0 && m_my[p] == my && m_mx[p] == mx) {
				return -1;
			}
			p = p + 1;
		}
		if(n == size()) {
			resize(n + 1);
		}
		m_st[n] = (short)st;
		m_rail[n] = (short)rn;
		m_rp[n] = rp;
		int i = 0;
		// Each slot owns 36 * 4 = 144 consecutive m_DD bytes starting at n * 144. All of them are
		// reset to 2, so a reused slot does not keep old values.
		while(i < 36 * 4) {
			m_DD[n * 144 + i] = 2;
			i = i + 1;
		}
		m_my[n] = (short)my;
		m_mx[n] = (short)mx;
		return n;
	}
	public static void changeStation(int f,int t) {
		int i = 0;
		while(i < size()) {
			if(m_st[i] == f) {
				m_st[i] = (short)t;
			}
			i = i + 1;
		}
	}
	public static void checkRail(int b,long l,int a) {
		int i = 0;
		while(i < size()) {
			if(isValid(i) == 0) {
			} else if(m_rail[i] != b) {
			} else {
				// Only entries strictly past l move. For example, position 100 with l = 40 becomes
				// position 60 on rail a, while a position of 40 or less stays on rail b.
				if(l < m_rp[i]) {
					m_rp[i] = m_rp[i] - l;
					m_rail[i] = (short)a;
				}
			}
			i = i + 1;
		}
	}
	public static sbyte getDD(int n,int t) {
		// Reading past the end grows the arrays first. t indexes within the slot's 144-byte block.
		if(size() <= n) {
			resize(n + 1);
		}
		return m_DD[n * 144 + t];
	}
	public static int getIndex_Rail(int n,long l) {
		int i = 0;
		while(i < size()) {
			if(isValid(i) == 0) {
			} else if(m_rail[i] != n) {
			} else if(m_rp[i] == l) {
				return i;
			}
			i = i + 1;
		}
		return -1;
	}
	public static int getRail(int n) {
		int r;
		if(isValid(n) == 0) {
			r = -1;
		} else {
			r = m_rail[n];
		}
		return r;
	}
	public static byte isValid(int i) {
		byte r;
		if(i < 0 || size() <= i) {
			r = 0;
		} else if(m_st[i] != -1) {
			r = 1;
		} else {
			r = 0;
		}
		return r;
	}
	public static int remove(int my,int mx) {
		return remove(searchIndex(my,mx));
	}
	public static int remove(int n) {
		int st;
		if(n < 0 || size() <= n) {
			st = -1;
		} else {
			st = m_st[n];
			// Only m_st is cleared, so the cell, rail and m_DD data stay until add reuses the
			// slot. Returns the former station number, or -1 when n is out of range.
			m_st[n] = -1;
		}
		return st;
	}
	public static void resize(int i) {
		m_st = TUJLib.arrayresize(m_st,i,-1);
		m_rail = TUJLib.arrayresize(m_rail,i,-1);
		m_rp = TUJLib.arrayresize(m_rp,i,-1L);
		m_DD = TUJLib.arrayresize(m_DD,i * (36 * 4),2);
		m_my = TUJLib.arrayresize(m_my,i,-1);
		m_mx = TUJLib.arrayresize(m_mx,i,-1);
	}
	public static int searchIndex(int my,int mx) {
		int i = 0;
		while(i < size()) {
			if(isValid(i) == 0) {
			} else if(m_my[i] == my && m_mx[i] == mx) {
				return i;
			}
			i = i + 1;
		}
		return -1;
	}
	public static int searchStation(int sn) {
		int i = 0;
		while(i < size()) {
			if(isValid(i) != 0 && m_st[i] == sn) {
				return i;
			}
			i = i + 1;
		}
		return -1;
	}
	public static int searchStIndex(int my,int mx) {
		int n;
		int p = searchIndex(my,mx);
		if(p == -1) {
			n = -1;
		} else {
			n = m_st[p];
		}
		return n;
	}
	/// <summary>
	/// Collects the station numbers of the 3x3 block of cells centred on (my, mx), the centre
	/// included, row by row. The result stays null when nothing matches and can repeat a number.
	/// </summary>
	public static int[] searchStIndexNeighbor(int my,int mx) {
		int p;
		int[] n = null;
		n = null;
		p = searchStIndex(my - 1,mx - 1);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		p = searchStIndex(my - 1,mx);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		p = searchStIndex(my - 1,mx + 1);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		p = searchStIndex(my,mx - 1);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		p = searchStIndex(my,mx);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		p = searchStIndex(my,mx + 1);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		p = searchStIndex(my + 1,mx - 1);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		p = searchStIndex(my + 1,mx);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		p = searchStIndex(my + 1,mx + 1);
		if(p != -1) {
			n = TUJLib.arrayadd(n,p);
		}
		return n;
	}
	public static int size() {
		return m_st.Length;
	}
}
