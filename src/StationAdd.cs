// Station: 駅の追加
internal partial class Station {
	/// <summary>
	/// Reuses the first slot whose Y is -1; when none is free it calls resize with one more than
	/// size() and uses the new last index.
	/// </summary>
	public static int add(int my,int mx) {
		int n = 0;
		while(n < size()) {
			if(m_Y[n] == -1) {
				break;
			}
			n = n + 1;
		}
		if(n == size()) {
			resize(n + 1);
		}
		m_Y[n] = (short)my;
		m_X[n] = (short)mx;
		m_PDH[n] = 0;
		m_PDO[n] = 0;
		m_PLM[n] = 0;
		m_PTM[n] = 0;
		setName(n,new J_String());
		return n;
	}
}
