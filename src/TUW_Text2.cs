// TUWnd2 と同じ符号付き座標 (bit 13 = 文字単位 12, bit 12 = 負, bit 14 = 中央から) のテキスト
internal class TUW_Text2 : TUW_Text {
	/// <summary>
	/// The m_iaV* tables keep the coded values given to add, while the inherited pixel tables hold
	/// what toPixel makes of them; add stores zeros there and fills them at once, and after m_iFont
	/// or the TUWnd2 sizes change, _wm_size must run to redo them.
	/// </summary>
	public static int m_iFont;
	public static int[] m_iaVY;
	public static int[] m_iaVX;
	public static int[] m_iaVW;
	public static int[] m_iaVV;
	public static new void init() {
		TUW_Text.init();
		m_iaVY = new int[0];
		m_iaVX = new int[0];
		m_iaVW = new int[0];
		m_iaVV = new int[0];
	}
	public static new int add(int y,int x,int w,int v,int fc,int bc,J_String s) {
		int n = TUW_Text.add(0,0,0,0,fc,bc,s);
		m_iaVY = TUJLib.arrayadd(m_iaVY,y);
		m_iaVX = TUJLib.arrayadd(m_iaVX,x);
		m_iaVW = TUJLib.arrayadd(m_iaVW,w);
		m_iaVV = TUJLib.arrayadd(m_iaVV,v);
		_wm_size_main(n);
		return n;
	}
	// 文字列を替え、幅を文字数に合わせる
	public static void setString(int n,J_String s) {
		if(n < 0) {
			return;
		}
		m_saS[n] = new J_String(s);
		// The width becomes six units per byte with bit 13 set, so toPixel gives
		// bytes*6*m_iFont/12: 5 bytes with m_iFont 12 give 30 pixels.
		m_iaVV[n] = s.getBytes().Length * 6 | 1 << 13;
		_wm_size_main(n);
	}
	public static void _wm_size(int y,int x) {
		int i = 0;
		while(i < m_saS.Length) {
			_wm_size_main(i);
			i = i + 1;
		}
	}
	/// <summary>
	/// Example: a = bit 14 | bit 12 | 240 with r = 320 gives 240*320/480 = 160, negated to -160,
	/// then shifted by r/2 to 0.
	/// </summary>
	public static int toPixel(int a,int r) {
		int p;
		if((a & 1 << 13) != 0) {
			p = (a & 4095) * m_iFont / 12;
		} else {
			p = (a & 4095) * r / 480;
		}
		if((a & 1 << 12) != 0) {
			p = -p;
		}
		if((a & 1 << 14) != 0) {
			p = p + r / 2;
		}
		return p;
	}
	public static void _wm_size_main(int n) {
		m_iaY[n] = toPixel(m_iaVY[n],TUWnd2.m_iRY);
		m_iaX[n] = toPixel(m_iaVX[n],TUWnd2.m_iRX);
		m_iaW[n] = toPixel(m_iaVW[n],TUWnd2.m_iRY);
		m_iaV[n] = toPixel(m_iaVV[n],TUWnd2.m_iRX);
	}
}
