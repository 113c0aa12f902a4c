internal partial class Station {
	/// <summary>
	/// Origin cell of each station, indexed by station number. m_Y set to -1 marks a removed
	/// station.
	/// </summary>
	public static short[] m_Y;
	public static short[] m_X;
	public static int[] m_PDH;
	public static int[] m_PDO;
	public static int[] m_PLM;
	public static int[] m_PTM;
	public static sbyte[] m_aSS;
	/// <summary>
	/// Names are kept in fixed 18-byte fields, with field n starting at n * 18.
	/// </summary>
	public static sbyte[] m_sName;
	public static int addForm(int rn,long rp,int my,int mx) {
		return Form.add(getStIndexNeighbor(my,mx),rn,rp,my,mx);
	}
	public static int addStBuild(int my,int mx) {
		return StBuild.add(my,mx,getStIndexNeighbor(my,mx));
	}
	public static J_String getName(int my,int mx) {
		return getName(searchStIndex(my,mx));
	}
	public static J_String getName(int n) {
		return new J_String(m_sName,n * 18,TUJLib.strlen(m_sName,n * 18,18));
	}
	public static J_String getName_Form(int n) {
		return getName(Form.m_st[n]);
	}
	/// <summary>
	/// Picks the station for a new building or form at (my, mx). With nothing nearby, add creates
	/// one; exactly one neighbour entry gives that station; anything else merges through integrate.
	/// The count is of entries, not distinct stations, so two neighbouring entries of station 3
	/// also go through integrate, which then returns 3 unchanged.
	/// </summary>
	public static int getStIndexNeighbor(int my,int mx) {
		int[] neighbors = null;
		neighbors = searchStIndexNeighbor(my,mx);
		int n;
		if(neighbors == null) {
			n = add(my,mx);
		} else if(neighbors.Length != 1) {
			n = integrate(my,mx);
		} else {
			n = neighbors[0];
		}
		return n;
	}
	/// <summary>
	/// Merges all nearby stations into the lowest number. With neighbours {5, 2, 5}, every StBuild
	/// and Form entry of station 5 is renumbered to 2, and remove(5) runs once per repeated entry.
	/// </summary>
	public static int integrate(int my,int mx) {
		int[] v = null;
		v = searchStIndexNeighbor(my,mx);
		int min = int.MaxValue;
		int i = 0;
		while(i < v.Length) {
			if(min > v[i]) {
				min = v[i];
			}
			i = i + 1;
		}
		i = 0;
		while(i < v.Length) {
			if(min != v[i]) {
				StBuild.changeStation(v[i],min);
				Form.changeStation(v[i],min);
				remove(v[i]);
			}
			i = i + 1;
		}
		return min;
	}
	public static byte isOriginStBuild(int my,int mx) {
		byte n;
		int p = StBuild.searchStIndex(my,mx);
		if(p == -1) {
			// True only when the building's station has its origin on this same cell.
			n = 0;
		} else if(p == searchIndex(my,mx)) {
			n = 1;
		} else {
			n = 0;
		}
		return n;
	}
	public static int remove(int y,int x) {
		int s;
		int p = searchIndex(y,x);
		// Returns the station index on success, or -1 when no origin matches (y, x).
		if(remove(p) != 0) {
			s = p;
		} else {
			s = -1;
		}
		return s;
	}
	public static byte remove(int i) {
		byte r;
		if(i < 0 || i >= size()) {
			r = 0;
		} else {
			// Only the origin row is marked; names and other per-station values stay in place.
			m_Y[i] = -1;
			r = 1;
		}
		return r;
	}
	public static void removeForm(int my,int mx) {
		int p = Form.remove(my,mx);
		// The origin needs moving only when the removed entry's cell was its station's origin.
		if(p == -1 || m_Y[p] != my || m_X[p] != mx) {
			return;
		}
		changeStation(p);
	}
	public static void removeStBuild(int my,int mx) {
		int p = StBuild.remove(my,mx);
		if(p == -1 || m_Y[p] != my || m_X[p] != mx) {
			return;
		}
		changeStation(p);
	}
	/// <summary>
	/// Moves station n's origin to its first remaining building, else to its first remaining form,
	/// else removes the station. The entry being removed is already cleared, so the search skips
	/// it.
	/// </summary>
	public static void changeStation(int n) {
		int i = StBuild.searchStation(n);
		if(i != -1) {
			m_Y[n] = StBuild.m_my[i];
			m_X[n] = StBuild.m_mx[i];
		} else {
			i = Form.searchStation(n);
			if(i != -1) {
				m_Y[n] = Form.m_my[i];
				m_X[n] = Form.m_mx[i];
			} else {
				remove(n);
			}
		}
	}
	public static void resize(int i) {
		m_Y = TUJLib.arrayresize(m_Y,i);
		m_X = TUJLib.arrayresize(m_X,i);
		m_PDH = TUJLib.arrayresize(m_PDH,i);
		m_PDO = TUJLib.arrayresize(m_PDO,i);
		m_PLM = TUJLib.arrayresize(m_PLM,i);
		m_PTM = TUJLib.arrayresize(m_PTM,i);
		m_sName = TUJLib.arrayresize(m_sName,i * 18);
	}
	public static int searchIndex(int y,int x) {
		int i = 0;
		while(i < size()) {
			if(m_Y[i] == y && m_X[i] == x) {
				return i;
			}
			i = i + 1;
		}
		return -1;
	}
	/// <summary>
	/// Lookup order is a station whose origin is on the cell, then a building there, then a form
	/// there.
	/// </summary>
	public static int searchStIndex(int my,int mx) {
		int n;
		int p = searchIndex(my,mx);
		if(p != -1) {
			n = p;
		} else {
			p = StBuild.searchStIndex(my,mx);
			if(p != -1) {
				n = p;
			} else {
				p = Form.searchStIndex(my,mx);
				if(p != -1) {
					n = p;
				} else {
					n = -1;
				}
			}
		}
		return n;
	}
	public static int[] searchStIndexNeighbor(int my,int mx) {
		// Joins the building neighbour list and then the form neighbour list. Each list is null
		// when it is empty.
		return TUJLib.arrayadd(StBuild.searchStIndexNeighbor(my,mx),Form.searchStIndexNeighbor(my,mx));
	}
	public static void setName(int n,J_String s) {
		J_String name = new J_String(s);
		TUJLib.toByteAryNull(m_sName,n * 18,name,18);
	}
	public static int size() {
		return m_Y.Length;
	}
}
