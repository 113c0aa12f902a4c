/// <summary>
/// Keeps station buildings as parallel arrays of station number and map cell. A station number of
/// -1 marks a free slot, which add reuses before growing the arrays by one. Unlike Form, it holds
/// no rail data, and its size() reports 0 while m_st is still null. searchIndex matches on the cell
/// without checking whether the slot is live, so lookups by cell can land on cleared slots.
/// </summary>
internal class StBuild {
	public static short[] m_st;
	public static short[] m_my;
	public static short[] m_mx;
	public static int add(int y,int x,int s) {
		if(s == -1) {
			return -1;
		}
		int n = 0;
		while(n < size()) {
			// Free slots are those with m_st == -1, whether never used or cleared by remove.
			if(m_st[n] == -1) {
				break;
			}
			n = n + 1;
		}
		if(n == size()) {
			resize(n + 1);
		}
		m_st[n] = (short)s;
		m_my[n] = (short)y;
		m_mx[n] = (short)x;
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
	public static byte isValid(int i) {
		byte r;
		if(i < 0 || size() <= i) {
			r = 0;
		} else if(m_st[i] == -1) {
			r = 0;
		} else {
			r = 1;
		}
		return r;
	}
	public static int remove(int my,int mx) {
		return remove(searchIndex(my,mx));
	}
	public static int remove(int i) {
		int n;
		if(i < 0 || i >= size()) {
			n = -1;
		} else {
			int st = m_st[i];
			// Only the station number is cleared. The cell stays, and the old station number is
			// returned to the caller.
			m_st[i] = -1;
			n = st;
		}
		return n;
	}
	public static void resize(int i) {
		m_st = TUJLib.arrayresize(m_st,i,-1);
		m_my = TUJLib.arrayresize(m_my,i);
		m_mx = TUJLib.arrayresize(m_mx,i);
	}
	public static int searchIndex(int my,int mx) {
		int i = 0;
		while(i < size()) {
			// Cleared slots keep their cells, so this can return a removed slot. searchStIndex
			// then reads -1 from it, and remove on that cell returns -1.
			if(m_my[i] == my && m_mx[i] == mx) {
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
	/// Same 3x3 scan as Form's, centre cell included. The result is null when no building is near.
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
		int n;
		// A null m_st counts as an empty table, so add works before any resize.
		if(m_st == null) {
			n = 0;
		} else {
			n = m_st.Length;
		}
		return n;
	}
}
