// ウィンドウ管理 (TUWnd2 の土台): 位置・大きさ・色とテキストの表
internal class TUWnd {
	/// <summary>
	/// Slots 0..255 run in parallel across these arrays, and a colour of -2 marks a free slot.
	/// m_iaT keeps 256 text numbers per window at n*256+i, and each list ends at its first -1.
	/// </summary>
	public static int[] m_iaY;
	public static int[] m_iaX;
	public static int[] m_iaW;
	public static int[] m_iaV;
	public static int[] m_iaC;
	public static int[] m_iaT;
	public static TUGrph m_tug;
	public static void init() {
		m_iaY = new int[256];
		m_iaX = new int[256];
		m_iaW = new int[256];
		m_iaV = new int[256];
		m_iaC = new int[256];
		m_iaT = new int[256 * 256];
		int i = 0;
		while(i < 256) {
			m_iaC[i] = -2;
			i = i + 1;
		}
		i = 0;
		while(i < 256 * 256) {
			m_iaT[i] = -1;
			i = i + 1;
		}
	}
	// 空いている番号に登録する (c = -1 は背景なし)
	public static int add(int y,int x,int w,int v,int c) {
		int n = 0;
		// The search stops at 255, so when slots 0..254 are all in use, slot 255 is returned
		// whether it is free or not.
		while(n < 255 && m_iaC[n] != -2) {
			n = n + 1;
		}
		m_iaY[n] = y;
		m_iaX[n] = x;
		m_iaW[n] = w;
		m_iaV[n] = v;
		m_iaC[n] = c;
		return n;
	}
	public static void put(int n) {
		int y = m_iaY[n];
		int x = m_iaX[n];
		// Both -1 (no background) and -2 skip the fill, but the colour is still handed to each
		// text, so a text colour of -1 follows it.
		if(m_iaC[n] >= 0) {
			m_tug.setColor(m_iaC[n]);
			m_tug.m_g.fillRect(x,y,m_iaV[n],m_iaW[n]);
		}
		int i = 0;
		// Texts are drawn in list order up to the first -1, so a later text paints over an earlier
		// one where they overlap.
		while(i < 256 && getText(n,i) != -1) {
			TUW_Text.put(getText(n,i),y,x,m_iaC[n]);
			i = i + 1;
		}
	}
	public static int getText(int n,int i) {
		if(i < 0 || i >= 256) {
			return -1;
		}
		return m_iaT[n * 256 + i];
	}
	public static int getTextCount(int n) {
		int i = 0;
		while(getText(n,i) != -1) {
			i = i + 1;
		}
		return i;
	}
	public static void swapTextColor(int n,int i) {
		TUW_Text.swapColor(getText(n,i));
	}
	public static void setTextFC(int n,int i,int c) {
		int t = getText(n,i);
		if(t != -1) {
			TUW_Text.m_iaFC[t] = c;
		}
	}
	public static void setY(int n,int y) {
		m_iaY[n] = y;
	}
	public static void setString(int n,int i,J_String s) {
		TUW_Text2.setString(getText(n,i),s);
	}
}
