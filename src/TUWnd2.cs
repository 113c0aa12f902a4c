/// <summary>
/// Adds resolution-independent layout to the base window list. Each of 256 window slots keeps its
/// requested position and size as encoded values, and _wm_size_main turns them into pixel values in
/// TUWnd's arrays. This is redone for every window when _wm_size reports a new screen size or font.
/// m_ia2Pos is a per-window cursor over its text items: cursor moves wrap around and bracket the
/// change with swapTextColor calls, and cmdSet moves the cursor to the text under a point. put adds
/// an optional inset frame in colour m_iaF.
/// </summary>
internal class TUWnd2 : TUWnd {
	public static int[] m_ia2Pos;
	public static int[] m_iaVY;
	public static int[] m_iaVX;
	public static int[] m_iaVW;
	public static int[] m_iaVV;
	public static int[] m_iaF;
	public static int m_iRY;
	public static int m_iRX;
	public static void init() {
		TUWnd.init();
		m_ia2Pos = new int[256];
		m_iaVY = new int[256];
		m_iaVX = new int[256];
		m_iaVW = new int[256];
		m_iaVV = new int[256];
		m_iaF = new int[256];
		// Reference screen size is 480 by 480 until _wm_size supplies the real one.
		m_iRY = 480;
		m_iRX = 480;
		TUW_Text2.m_iFont = 48;
		TUW_Text2.init();
	}
	public static int add(int y,int x,int w,int v) {
		return add(y,x,w,v,-1);
	}
	public static int add(int y,int x,int w,int v,int c) {
		int n = TUWnd.add(y,x,w,v,c);
		m_iaVY[n] = y;
		m_iaVX[n] = x;
		m_iaVW[n] = w;
		m_iaVV[n] = v;
		// A value of -1 means put draws no frame.
		m_iaF[n] = -1;
		_wm_size_main(n);
		return n;
	}
	public static unsafe void addText(int n,int y,int x,int c,sbyte* cp) {
		addText(n,y,x,c,-1,cp);
	}
	public static void addText(int n,int y,int x,int c,J_String s) {
		addText(n,y,x,c,-1,s);
	}
	public static unsafe void addText(int n,int y,int x,int fc,int bc,sbyte* cp) {
		J_String s = null;
		s = new J_String(cp);
		addText(n,y,x,fc,bc,s);
	}
	public static void addText(int n,int y,int x,int fc,int bc,J_String s) {
		int i = 0;
		while(i < 256) {
			// Texts of window n live in slots n * 256 to n * 256 + 255. When all of them are
			// taken, the text is dropped.
			int nt = n * 256 + i;
			if(TUWnd.m_iaT[nt] == -1) {
				int v;
				// Height is 12 and width is 6 per byte, both with bit 13 set, the flag
				// _wm_size_main reads as font-relative.
				int w = 12 | 1 << 13;
				v = s.getBytes().Length * 6 | 1 << 13;
				TUWnd.m_iaT[nt] = TUW_Text2.add(y,x,w,v,fc,bc,s);
				break;
			}
			i = i + 1;
		}
	}
	public static void cmdDown(int n) {
		// The first swap is applied at the old position, and the second is applied at the new
		// position after the move.
		swapTextColor(n);
		m_ia2Pos[n] = m_ia2Pos[n] + 1;
		// Stepping past the last text wraps to the first.
		if(TUWnd.getText(n,m_ia2Pos[n]) == -1) {
			m_ia2Pos[n] = 0;
		}
		swapTextColor(n);
	}
	public static void cmdUp(int n) {
		swapTextColor(n);
		int prev = m_ia2Pos[n];
		m_ia2Pos[n] = m_ia2Pos[n] - 1;
		// Stepping back from 0 wraps to the last text.
		if(prev == 0) {
			m_ia2Pos[n] = TUWnd.getTextCount(n) - 1;
		}
		swapTextColor(n);
	}
	public static void endCmd(int n) {
		swapTextColor(n);
	}
	public static void put(int n) {
		TUWnd.put(n);
		if(m_iaF[n] != -1) {
			int y;
			int x;
			int w;
			int v = TUWnd.m_iaV[n];
			w = TUWnd.m_iaW[n];
			x = TUWnd.m_iaX[n];
			y = TUWnd.m_iaY[n];
			TUWnd.m_tug.setColor(m_iaF[n]);
			// The frame sits one pixel inside the window edge, and its four lines stop short of
			// the corners.
			TUWnd.m_tug.m_g.drawLine(x + 2,y + 1,x + v - 3,y + 1);
			TUWnd.m_tug.m_g.drawLine(x + 1,y + 2,x + 1,y + w - 3);
			TUWnd.m_tug.m_g.drawLine(x + v - 2,y + 2,x + v - 2,y + w - 3);
			TUWnd.m_tug.m_g.drawLine(x + 2,y + w - 2,x + v - 3,y + w - 2);
		}
	}
	public static void setTextFont(int n) {
		TUW_Text2.m_iFont = n;
	}
	public static void startCmd(int n) {
		swapTextColor(n);
	}
	public static void swapTextColor(int n) {
		TUWnd.swapTextColor(n,m_ia2Pos[n]);
	}
	public static void _wm_size(int y,int x,int f) {
		m_iRY = y;
		m_iRX = x;
		// The font is set before the loop because font-relative values read it.
		setTextFont(f);
		int i = 0;
		while(i < 256) {
			// Slots whose m_iaC is -2 are skipped.
			if(TUWnd.m_iaC[i] != -2) {
				_wm_size_main(i);
			}
			i = i + 1;
		}
		TUW_Text2._wm_size(y,x);
	}
	public static void _wm_size_main(int n) {
		int v;
		int w;
		int x;
		// The low 12 bits hold the magnitude. Bit 13 scales it by font size / 12, otherwise it is
		// scaled by screen size / 480. Bit 12 negates the result, and bit 14 then adds half the
		// screen. For example, 100 on a 960-high screen gives 200, and 100 | 1 << 13 with font 48
		// gives 400.
		int y = m_iaVY[n] & 4095;
		if((m_iaVY[n] & 1 << 13) != 0) {
			TUWnd.m_iaY[n] = y * TUW_Text2.m_iFont / 12;
		} else {
			TUWnd.m_iaY[n] = y * m_iRY / 480;
		}
		if((m_iaVY[n] & 1 << 12) != 0) {
			TUWnd.m_iaY[n] = -TUWnd.m_iaY[n];
		}
		if((m_iaVY[n] & 1 << 14) != 0) {
			TUWnd.m_iaY[n] = TUWnd.m_iaY[n] + m_iRY / 2;
		}
		x = m_iaVX[n] & 4095;
		if((m_iaVX[n] & 1 << 13) != 0) {
			TUWnd.m_iaX[n] = x * TUW_Text2.m_iFont / 12;
		} else {
			TUWnd.m_iaX[n] = x * m_iRX / 480;
		}
		if((m_iaVX[n] & 1 << 12) != 0) {
			TUWnd.m_iaX[n] = -TUWnd.m_iaX[n];
		}
		if((m_iaVX[n] & 1 << 14) != 0) {
			TUWnd.m_iaX[n] = TUWnd.m_iaX[n] + m_iRX / 2;
		}
		w = m_iaVW[n] & 4095;
		if((m_iaVW[n] & 1 << 13) != 0) {
			TUWnd.m_iaW[n] = w * TUW_Text2.m_iFont / 12;
		} else {
			// Height W scales with screen height and width V with screen width. Neither takes the
			// sign or centring bits.
			TUWnd.m_iaW[n] = w * m_iRY / 480;
		}
		v = m_iaVV[n] & 4095;
		if((m_iaVV[n] & 1 << 13) != 0) {
			TUWnd.m_iaV[n] = v * TUW_Text2.m_iFont / 12;
		} else {
			TUWnd.m_iaV[n] = v * m_iRX / 480;
		}
	}
	public static byte cmdSet(int n,int y,int x) {
		byte r;
		// Returns 1 only when the point lies in the window, hits a text item, and that item
		// differs from the current cursor.
		if(y < TUWnd.m_iaY[n]) {
			r = 0;
		} else if(y >= TUWnd.m_iaY[n] + TUWnd.m_iaW[n]) {
			r = 0;
		} else if(x < TUWnd.m_iaX[n]) {
			r = 0;
		} else if(x >= TUWnd.m_iaX[n] + TUWnd.m_iaV[n]) {
			r = 0;
		} else {
			int i = searchTextIndex(n,y,x);
			if(i == -1 || i == m_ia2Pos[n]) {
				r = 0;
			} else {
				swapTextColor(n);
				m_ia2Pos[n] = i;
				swapTextColor(n);
				r = 1;
			}
		}
		return r;
	}
	public static int searchTextIndex(int n,int y,int x) {
		int i = 0;
		while(i < 256) {
			int nt = TUWnd.getText(n,i);
			if(nt == -1) {
				break;
			}
			// Text regions are tested with coordinates relative to the window origin.
			if(TUW_Text2.isRegion(nt,y - TUWnd.m_iaY[n],x - TUWnd.m_iaX[n]) != 0) {
				return i;
			}
			i = i + 1;
		}
		return -1;
	}
}
