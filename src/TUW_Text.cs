// ウィンドウ内のテキスト: 文字列と前景色・背景色 (-1 はウィンドウの色)
internal class TUW_Text {
	/// <summary>
	/// Parallel tables indexed by the number add returns; each add appends one entry to every
	/// table, so all stay the same length. Y and X are offsets inside the window, W is the extent
	/// along y and V the extent along x, as put and isRegion use them.
	/// </summary>
	public static J_String[] m_saS;
	public static int[] m_iaFC;
	public static int[] m_iaBC;
	public static int[] m_iaY;
	public static int[] m_iaX;
	public static int[] m_iaW;
	public static int[] m_iaV;
	public static TUGrph m_tug;
	public static void init() {
		m_saS = new J_String[0];
		m_iaFC = new int[0];
		m_iaBC = new int[0];
		m_iaY = new int[0];
		m_iaX = new int[0];
		m_iaW = new int[0];
		m_iaV = new int[0];
	}
	public static int add(int y,int x,int w,int v,int fc,int bc,J_String s) {
		int n = m_saS.Length;
		System.Array.Resize(ref m_saS,n + 1);
		m_iaFC = TUJLib.arrayadd(m_iaFC,fc);
		m_iaBC = TUJLib.arrayadd(m_iaBC,bc);
		m_iaY = TUJLib.arrayadd(m_iaY,y);
		m_iaX = TUJLib.arrayadd(m_iaX,x);
		m_iaW = TUJLib.arrayadd(m_iaW,w);
		m_iaV = TUJLib.arrayadd(m_iaV,v);
		m_saS[n] = new J_String(s);
		return n;
	}
	// 強調表示: 前景色と背景色を入れ替える
	public static void swapColor(int n) {
		// A negative number, such as the -1 TUWnd.getText gives past the end of a window's list,
		// does nothing.
		if(n < 0) {
			return;
		}
		int c = m_iaFC[n];
		m_iaFC[n] = m_iaBC[n];
		m_iaBC[n] = c;
	}
	// ウィンドウ (y, x, 色 wc) の中に描く
	public static unsafe void put(int n,int y,int x,int wc) {
		int fc = m_iaFC[n] == -1 ? wc : m_iaFC[n];
		if(m_iaBC[n] != -1) {
			m_tug.setColor(m_iaBC[n]);
			m_tug.m_g.fillRect(x + m_iaX[n],y + m_iaY[n],m_iaV[n],m_iaW[n]);
		}
		// A foreground of -1 takes the window colour, and if that is also negative (no background,
		// or a free slot's -2) the text is drawn black.
		m_tug.setColor(fc < 0 ? 0 : fc);
		sbyte[] s = m_saS[n].getBytes();
		sbyte[] b = TUJLib.arrayresize(s,s.Length + 1);
		fixed(sbyte* p = b) {
			m_tug.m_g.drawString(p,x + m_iaX[n],y + m_iaY[n]);
		}
	}
	public static byte isRegion(int n,int y,int x) {
		byte r = 0;
		// The bounds are half-open, so a point on the bottom or right edge counts as outside.
		if(y >= m_iaY[n] && y < m_iaY[n] + m_iaW[n] && x >= m_iaX[n] && x < m_iaX[n] + m_iaV[n]) {
			r = 1;
		}
		return r;
	}
}
