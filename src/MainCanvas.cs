/*
 * Runs a tile simulation on a 240 by 240 map and the screens around it. scanKey turns raw key bits
 * into a press phase for each key. The check*Key methods read those phases and the mouse fields to
 * move a map cursor, a rail cursor or a window selection, and paint draws the screen that m_iState
 * selects. Simulated time is kept in m_la[0] as milliseconds: nextFrame feeds it to advanceTrain
 * in chunks cut at hour boundaries, and for each hour passed it runs renewPassenger and develop,
 * which move passengers and grow buildings on the map layers. Map state sits in parallel
 * 57600-entry arrays indexed y*240+x, rail positions use 64 units per cell and the 3D cursor uses
 * 1600 units per cell. Money moves through addFund into m_la[1], and the packed arrays m_sba,
 * m_swa, m_sdwa and m_la hold fixed slots that setSaveAry restores.
 */
using System;


internal partial class MainCanvas : Canvas {
    public DJFont m_fontM;
    public DJFont m_fontS;
    public DJFont m_fontT;
    /// <summary>
    /// State for RND_get. RND_count runs from 1 to 2047, and each wrap of the count raises
    /// RND_type, which itself goes back to 1 after 1048575.
    /// </summary>
    public int RND_type;
    public int RND_count;
    /// <summary>
    /// Screen state. paint draws nothing below 2 and switches on m_iState - 2, where state 11 is
    /// the map screen with its command, train and dialog windows. getDJFont ignores the font
    /// setting below 11.
    /// </summary>
    public int m_iState;
    public int m_iWndBG;
    public int m_iWndTitleBG;
    public int m_iWndTitleMenu;
    public int m_iWndTitleHajime;
    public int m_iWndTitleSonotaA;
    public int m_iWndTitleSonotaB;
    public int m_iWndTitleLogin;
    public int m_iWndCmd;
    public int m_iWndCRail;
    public int m_iWndCTrain;
    public int m_iWndCStation;
    public int m_iWndCTochi;
    public int m_iWndCFunc;
    public int m_iWndCFCPut;
    public int m_iWndCFCBalance;
    public int m_iWndCFCRRate;
    public int m_iWndCFCFont;
    public int m_iWndDate;
    public int m_iWndFund;
    public int m_iWndTime;
    public int m_iWndMsg;
    public int m_iWndCoordinate;
    public int m_iWndPointCmd;
    public int m_iWndFormCmd;
    public int m_iWndStationName;
    public int m_iWndStationNameS;
    public int m_iWndStationCmd;
    public int m_iWndStationState;
    public int m_iWndTrainCmd;
    public int m_iWndTrainState;
    public int m_iWndTrainStateB;
    public int m_iWndDiaM;
    public int m_iWndDiaTime;
    public int m_iWndTrainList;
    public int m_iWndRank;
    public int m_iWndYesNo;
    public int m_iWndBuyTrain;
    public int m_iWndEntryMain;
    public int m_iWndEntryCmd;
    public int m_iWndRankResultMain;
    public int m_iWndRankResultCmd;
    /// <summary>
    /// Nonzero while the message window is shown. putMsg sets it, and the map and rail cursor
    /// handlers clear it when the player gives input.
    /// </summary>
    public int m_iMsgWait;
    public int m_bRepaint;
    public int m_bPaint;
    public int m_bSend;
    public int m_bLogin;
    /// <summary>
    /// processIMEEvent sets this to 3, and paint returns without drawing while it is nonzero.
    /// </summary>
    public static int m_b2IME;
    public J_String m_sNickName;
    /// <summary>
    /// One of the 16 directions used by getVY and getVX, for the arrow drawn at the cursor. -1
    /// means no arrow, and then the 3D view draws its cursor instead.
    /// </summary>
    public int m_iArrow;
    public int m_bCmd;
    public int m_bCRail;
    public int m_bCStation;
    public int m_bCTrain;
    public int m_bCTochi;
    public int m_bCFunc;
    public int m_bCFCPut;
    public int m_bCFCBalance;
    public int m_bCFCRRate;
    public int m_bCFCFont;
    public int m_iCmdNow;
    public int m_bCursorM;
    public int m_bCursorR;
    public int m_iYesNoY;
    public int m_iSubCmdPos;
    /// <summary>
    /// Cost total of the last preview or action. extendRail and selectRegion recompute it from
    /// zero, and buyTochi, sellTochi and constructRail read it afterwards, so the computing call
    /// must run first.
    /// </summary>
    public long m_sqwCost;
    /// <summary>
    /// Start point of the rail being planned, in rail units of 64 per cell. paint treats m_iFY ==
    /// -1 as no plan in progress, and a committing extendRail moves this point to the end of the
    /// new segment.
    /// </summary>
    public int m_iFY;
    public int m_iFX;
    /// <summary>
    /// Plan kind read by putMap3D: 0 draws the planned rail, and any other value draws the selected
    /// land region.
    /// </summary>
    public int m_iFT;
    public int m_iSY;
    public int m_iDia;
    public int m_bPointDia;
    public int m_bPointCmd;
    public int m_bFormDia;
    public int m_bFormCmd;
    public int m_bStation;
    public int m_bTrainCmd;
    public int m_bBuyTrain;
    public int m_bYesNo;
    public int m_bDblClk;
    /// <summary>
    /// Timetable cursor in 10-minute slots from 0 to 143, as getDiaTime counts them. m_iDiaPS is
    /// the step per key press, and m_iDiaPF is the lower bound checkDiaKey holds, or -1 for free
    /// wrapping.
    /// </summary>
    public int m_iDiaPos;
    public int m_iDiaPF;
    public int m_iDiaPS;
    public int m_iTrainIdx;
    public int m_bTrainLock;
    /// <summary>
    /// m_iTrainC is the highlighted row of the train list window and m_iTrainS is how many entries
    /// are scrolled past, so their sum addresses the entry.
    /// </summary>
    public int m_iTrainC;
    public int m_iTrainS;
    public int m_bTrain;
    public uint m_dwCount;
    public int m_iBeforeHour;
    public int m_iBeforeDay;
    public int m_iBeforeMonth;
    public int m_iBeforeYear;
    public int m_iBuyTrain;
    public int m_iBuyTrainClr;
    /// <summary>
    /// Pacing clock for paint, in timeGetTime units. Each paint moves it forward by at most
    /// getRRate, and it is reset to the current time once it falls more than ten rates behind.
    /// </summary>
    public uint m_dwLastRefresh;
    public long m_lSaveDT;
    public int m_iNextCount;
    public int m_iScanKeyCount;
    /// <summary>
    /// Makes paint redraw the map on its next pass even while an overlay would otherwise stop the
    /// redraw.
    /// </summary>
    public byte m_bPutMap;
    /// <summary>
    /// Set by putRail in 3D mode, together with the m_iPutRail* fields, so that putMap3D renders
    /// the planned rail instead of drawing it at once.
    /// </summary>
    public byte m_bPutRail3D;
    public int m_iPutRailFY;
    public int m_iPutRailFX;
    public int m_iPutRailTY;
    public int m_iPutRailTX;
    /// <summary>
    /// One flag per map cell for the region selectRegion picks in 3D mode. putMap3D renders a
    /// marker on each flagged cell.
    /// </summary>
    public sbyte[] m_sbaSelectRegion;
    public Transform m_trans;
    public Primitive m_prCursorW;
    public Primitive m_prCursorP;
    public Primitive m_prArrow;
    public Primitive m_prSelectRegion;
    public Primitive m_prSea;
    public Primitive m_prPlatform;
    public Primitive m_prTrain;
    public Primitive m_prRail;
    public Primitive[] m_praGround;
    public Primitive[] m_praBuilding;
    public Group[] m_graBuilding;
    public int m_iMouseY;
    public int m_iMouseX;
    /// <summary>
    /// Left button state. Values above 1 enable drag scrolling, and -1 marks a release that
    /// isMouseClickL may count as a click. m_iMouseLY/LX hold the pointer position at the press,
    /// and m_iMouseLRCY/LRCX hold the scroll at that moment, which anchors the drag.
    /// </summary>
    public int m_iMouseL;
    public int m_iMouseLY;
    public int m_iMouseLX;
    public int m_iMouseLRCY;
    public int m_iMouseLRCX;
    public int m_iMouseR;
    /// <summary>
    /// Wheel notches still to handle. checkWndKey consumes them one at a time, moving up for
    /// positive values and down for negative ones.
    /// </summary>
    public int m_iMouseWheel;
    public int m_bMouseMove;
    public int m_bMouseClick;
    public int m_bCursorMap;
    /// <summary>
    /// Pixel size of one map cell, set by renewBlockSize. Every conversion between rail units and
    /// screen pixels scales by m_iBlockSize / 64.
    /// </summary>
    public int m_iBlockSize;
    /// <summary>
    /// Pixel height and width of one timetable cell, each 1/80 of the matching canvas side.
    /// </summary>
    public int m_iDiaSizeY;
    public int m_iDiaSizeX;
    /// <summary>
    /// Packed byte settings restored by setSaveAry. The slots read here are: [2] pauses nextFrame
    /// when positive, [4] sets the fund window rows, [5] enables saveAuto, [6] is 1 in 3D mode,
    /// [12] picks the getRRate interval and [13] picks the font.
    /// </summary>
    public sbyte[] m_sba;
    /// <summary>
    /// Packed shorts. [0] is the zoom divisor used by renewBlockSize and the 3D view, [1] and [2]
    /// are the cursor cell row and column, [3] and [4] are the rail cursor in rail units, and [5]
    /// and [6] are the 2D scroll centre in rail units.
    /// </summary>
    public short[] m_swa;
    /// <summary>
    /// Packed ints. In addFund, [0] to [2] gather incoming amounts and [6] to [8] outgoing amounts.
    /// [12] and [13] hold the 3D cursor point at 1600 units per cell, and [14] is develop's
    /// position in RndMap.
    /// </summary>
    public int[] m_sdwa;
    /// <summary>
    /// Packed longs. [0] is the simulated clock in ms, [1] the fund, [2] the running cost gathered
    /// so far, and [3] the total that purchases raise and sales lower. [4] is compared with [1] +
    /// [3] when paint draws state 12.
    /// </summary>
    public long[] m_la;
    /// <summary>
    /// Cell type layer. Values used here: 0 is land bought through buyTochi, 1 and 2 are buyable
    /// open land, 3 is the type createMap grows in patches, 4 is rail, 5 to 7 are roads, 8 is a
    /// station building, and 9 to 20 and 21 to 32 are two building groups with levels 0 to 11.
    /// </summary>
    public sbyte[] m_sbaMapTyp;
    /// <summary>
    /// Object index for each cell: a Building index on building cells, a StBuild index on station
    /// cells, and a Form index or -1 on rail cells. setSaveAry does not load this layer;
    /// setMapIdxAll rebuilds it.
    /// </summary>
    public int[] m_sdwaMapIdx;
    /// <summary>
    /// Land value for each cell, stored as an sbyte. getLandValue turns it into a price through
    /// pow_2_8, so every 8 steps double the price.
    /// </summary>
    public sbyte[] m_sbaMapVal;
    /// <summary>
    /// Permutation of all 57600 cell indices, built by createMap. develop walks 64 entries per
    /// call, so land values update in scattered order.
    /// </summary>
    public int[] RndMap;
    /// <summary>
    /// Colour for each train type as 0xRRGGBB. The buy dialog edits the entry for m_iBuyTrain one
    /// byte at a time.
    /// </summary>
    public int[] BuyTrainClr;
    /// <summary>
    /// Zero-terminated login name and password, up to 15 bytes each. toString and getPostHed read
    /// them up to the first zero.
    /// </summary>
    public sbyte[] LoginID;
    public sbyte[] LoginPass;
    public sbyte[] Plugin;
    /// <summary>
    /// Shared drawing helper. paint points its graphics at the frame being drawn and hands the
    /// helper to TUW_Text and TUWnd, so the window classes draw through it.
    /// </summary>
    public readonly TUGrph m_tug = new TUGrph();
    public sbyte m_sbVer;

    /// <summary>
    /// Stores the IME text and sets m_b2IME to 3, which makes paint skip drawing until the flag
    /// goes back to 0.
    /// </summary>
    public override unsafe void processIMEEvent(sbyte* s) {
        MainCanvas.m_sIME.op_Assign(s);
        MainCanvas.m_b2IME = 3;
    }

    /// <summary>
    /// Fills the mask that each key slot tests against getKeypadState. The handlers depend on slot
    /// order: slots 0 to 3 move the cursor (0 raises the row, 1 lowers it, 2 lowers the column, 3
    /// raises it), slot 4 confirms and slot 5 cancels.
    /// </summary>
    public void initKey() {
        MainCanvas.m_iaKA[0] = 131072;
        MainCanvas.m_iaKA[1] = 524288;
        MainCanvas.m_iaKA[2] = 65536;
        MainCanvas.m_iaKA[3] = 262144;
        MainCanvas.m_iaKA[4] = 1048576;
        MainCanvas.m_iaKA[5] = 2097153;
        MainCanvas.m_iaKA[6] = 1024;
        MainCanvas.m_iaKA[7] = 2097152;
        MainCanvas.m_iaKA[8] = 4194304;
        MainCanvas.m_iaKA[9] = 1;
        MainCanvas.m_iaKA[10] = 2;
        MainCanvas.m_iaKA[11] = 4;
        MainCanvas.m_iaKA[12] = 8;
        MainCanvas.m_iaKA[13] = 16;
        MainCanvas.m_iaKA[14] = 32;
        MainCanvas.m_iaKA[15] = 64;
        MainCanvas.m_iaKA[16] = 128;
        MainCanvas.m_iaKA[17] = 256;
        MainCanvas.m_iaKA[18] = 512;
        return;
    }

    /// <summary>
    /// Sizes the fonts from the shorter canvas side. A side of zero returns 0. Otherwise the fonts
    /// are reloaded only when DJFont.m_iScr differs from that side, and 1 is returned in both
    /// cases.
    /// </summary>
    public byte initFont() {
        int size;
        if (this.getHeight() < this.getWidth()) {
            size = this.getHeight();
        }
        else {
            size = this.getWidth();
        }
        byte result;
        switch (size) {
            case 0: {
                result = 0;
                break;
            }
            default: {
                if (DJFont.m_iScr != size) {
                    DJFont.m_iScr = size;
                    this.m_fontM = DJFont.getFont(3);
                    this.m_fontS = DJFont.getFont(2);
                    this.m_fontT = DJFont.getFont(1);
                    result = 1;
                    break;
                }
                else {
                    result = 1;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Updates the press phase and timer of all 19 key slots from one keypad reading and returns
    /// that reading. The phases in m_sbaKey are 0 up, 1 first scan down, 2 held and 3 repeat tick.
    /// Handlers test (phase &amp; 1) so they react to the first press and to each repeat tick.
    /// </summary>
    public int scanKey(int ms) {
        int state = this.getKeypadState();
        for (int key = 0; key < 19; key++) {
            if ((state & MainCanvas.m_iaKA[key]) == 0) {
                // On release, a positive hold timer drops to 0. After that the timer falls by ms
                // on each scan, which measures time since release, and stops at -32768 so the
                // short never wraps.
                if (MainCanvas.m_swaKey[key] > 0) {
                    MainCanvas.m_swaKey[key] = 0;
                }
                else {
                    int step;
                    if (ms < MainCanvas.m_swaKey[key] + 32768) {
                        step = ms;
                    }
                    else {
                        step = MainCanvas.m_swaKey[key] + 32768;
                    }
                    MainCanvas.m_swaKey[key] = (short)(MainCanvas.m_swaKey[key] - step);
                }
                MainCanvas.m_sbaKey[key] = 0;
            }
            else {
                // First scan with the key down: phase 1, timer 0.
                if (MainCanvas.m_sbaKey[key] == 0) {
                    MainCanvas.m_sbaKey[key] = 1;
                    MainCanvas.m_swaKey[key] = 0;
                }
                else {
                    // While held, the timer grows by ms. At 192 or more the phase becomes 3 and
                    // the timer resets to 160, so each further 32 ms of holding gives a repeat.
                    // With 50 ms scans the timer reads 50, 100 and 150, then 200 gives a repeat
                    // and 160, and every later scan repeats as well.
                    MainCanvas.m_swaKey[key] = (short)(MainCanvas.m_swaKey[key] + ms);
                    MainCanvas.m_sbaKey[key] = 2;
                    if (MainCanvas.m_swaKey[key] >= 192) {
                        MainCanvas.m_swaKey[key] = 160;
                        MainCanvas.m_sbaKey[key] = 3;
                    }
                }
            }
        }
        return state;
    }

    /// <summary>
    /// Length up to the first zero byte, or the whole array length when there is no zero.
    /// </summary>
    public int strlen(sbyte[] a) {
        int length = 0;
        for (; length < a.Length; length++) {
            if (a[length] == 0) {
                break;
            }
        }
        return length;
    }

    /// <summary>
    /// Returns a fixed sequence. Each call divides 1561650090 - RND_type by RND_count and then
    /// increments the count, and out-of-range state is reset first. On a fresh object the first
    /// call returns 1561650089 % n, which is 1 for n = 8, and the next call gives 780825044 % 8 =
    /// 4. The dividend stays positive, so results lie in 0..n-1 for positive n.
    /// </summary>
    public int RND_get(int n) {
        if (this.RND_count < 1 || this.RND_count > 2047) {
            this.RND_count = 1;
            this.RND_type++;
        }
        if (this.RND_type < 1 || this.RND_type > 1048575) {
            this.RND_type = 1;
        }
        int result;
        int value = (1561650090 - this.RND_type) / this.RND_count;
        this.RND_count++;
        result = value % n;
        return result;
    }

    public int abs(int n) {
        int result;
        if (n > 0) {
            result = n;
        }
        else {
            result = -n;
        }
        return result;
    }

    /// <summary>
    /// Number of decimal digits in |n|. Zero counts as one digit, and anything from 10^11 up
    /// reports 12.
    /// </summary>
    public int getKeta(long n) {
        if (n < 0L) {
            n = -n;
        }
        int digits;
        if (n < 10L) {
            digits = 1;
        }
        else if (n < 100L) {
            digits = 2;
        }
        else if (n < 1000L) {
            digits = 3;
        }
        else if (n < 10000L) {
            digits = 4;
        }
        else if (n < 100000L) {
            digits = 5;
        }
        else if (n < 1000000L) {
            digits = 6;
        }
        else if (n < 10000000L) {
            digits = 7;
        }
        else if (n < 100000000L) {
            digits = 8;
        }
        else if (n < 1000000000L) {
            digits = 9;
        }
        else if (n < 10000000000L) {
            digits = 10;
        }
        else if (n < 100000000000L) {
            digits = 11;
        }
        else {
            digits = 12;
        }
        return digits;
    }

    public int getKeta(int n) {
        int digits = this.getKeta((long)n);
        return digits;
    }

    public int getSign(int n) {
        int sign;
        if (n > 0) {
            sign = 1;
        }
        else if (n < 0) {
            sign = -1;
        }
        else {
            sign = 0;
        }
        return sign;
    }

    /// <summary>
    /// Counts the set bits among the low eight bits of a; higher bits are ignored.
    /// </summary>
    public int countBitByte(int a) {
        int count = 0;
        if ((a & 1) == 1) {
            count++;
        }
        if ((a & 2) == 2) {
            count++;
        }
        if ((a & 4) == 4) {
            count++;
        }
        if ((a & 8) == 8) {
            count++;
        }
        if ((a & 16) == 16) {
            count++;
        }
        if ((a & 32) == 32) {
            count++;
        }
        if ((a & 64) == 64) {
            count++;
        }
        if ((a & 128) == 128) {
            count++;
        }
        return count;
    }

    /// <summary>
    /// Number of hex digits in |n|, capped at 8.
    /// </summary>
    public int getKetaHex(long n) {
        if (n < 0L) {
            n = -n;
        }
        int digits;
        if (n < 16L) {
            digits = 1;
        }
        else if (n < 256L) {
            digits = 2;
        }
        else if (n < 4096L) {
            digits = 3;
        }
        else if (n < 65536L) {
            digits = 4;
        }
        else if (n < 1048576L) {
            digits = 5;
        }
        else if (n < 16777216L) {
            digits = 6;
        }
        else if (n < 268435456L) {
            digits = 7;
        }
        else {
            digits = 8;
        }
        return digits;
    }

    /// <summary>
    /// Computes 2^n by repeated doubling. An n of 0 or less gives 1, and from n = 31 the result no
    /// longer fits an int.
    /// </summary>
    public int pow_2(int n) {
        int result = 1;
        while (true) {
            n--;
            if (n < 0) {
                break;
            }
            result *= 2;
        }
        return result;
    }

    /// <summary>
    /// Approximates 256 * 2^(n/8) with integers. pow_2(n / 8) supplies the whole octaves, and the
    /// remainder picks a fraction close to 2^(rest/8), such as 239/169 for 2^(4/8). For n = 12 this
    /// gives 512 * 239 / 169 = 724, where the exact value is 724.08. A negative n with a nonzero
    /// remainder reaches the last branch and uses the whole-octave value only.
    /// </summary>
    public int pow_2_8(int n) {
        int result;
        int baseValue = this.pow_2(n / 8) * 256;
        int rest = n % 8;
        if (rest == 1) {
            result = baseValue * 253 / 232;
        }
        else if (rest == 2) {
            result = baseValue * 44 / 37;
        }
        else if (rest == 3) {
            result = baseValue * 83 / 64;
        }
        else if (rest == 4) {
            result = baseValue * 239 / 169;
        }
        else if (rest == 5) {
            result = baseValue * 128 / 83;
        }
        else if (rest == 6) {
            result = baseValue * 37 / 22;
        }
        else if (rest == 7) {
            result = baseValue * 255 / 139;
        }
        else {
            result = baseValue;
        }
        return result;
    }

    /// <summary>
    /// Sets bit ib of a bit array packed eight bits per byte, low bit first, to d, which must be 0
    /// or 1. For ib = 10 this is byte 1 with mask 4. The mask is cleared first (255 - mask is
    /// evaluated before the &amp;), and then mask * d is ORed back.
    /// </summary>
    public void setABit(sbyte[] asb, int ib, int d) {
        int index = ib / 8;
        int mask = 1 << ib % 8;
        asb[index] = (sbyte)(asb[index] & 255 - mask);
        asb[index] = (sbyte)((int)asb[index] | mask * d);
        return;
    }

    /// <summary>
    /// Copies the bytes of s into a from index off, padding with zeros after s runs out. The loop
    /// stops after len bytes or after a.Length iterations, whichever comes first.
    /// </summary>
    public void setSByteA(sbyte[] a, int off, int len, J_String s) {
        sbyte[] bytes = s.getBytes();
        for (int i = 0; i < a.Length && len > 0; i++, len--) {
            if (i < bytes.Length) {
                a[i + off] = bytes[i];
            }
            else {
                a[i + off] = 0;
            }
        }
        return;
    }

    /// <summary>
    /// Copies s into a from index 0. len is large enough that a.Length becomes the limit.
    /// </summary>
    public void setSByteA(sbyte[] a, J_String s) {
        J_String copy = new J_String(s);
        this.setSByteA(a, 0, 65535, copy);
        return;
    }

    /// <summary>
    /// Expands n bytes starting at asb[i] into n*8 entries of 0 or 1, low bit of each byte first.
    /// putPointDia uses it to turn 18 packed bytes into 144 timetable slots.
    /// </summary>
    public sbyte[] toASBFromABit(sbyte[] asb, int i, int n) {
        sbyte[] bits = new sbyte[n * 8];
        for (int k = 0; k < n; k++) {
            this.toASBFromBit(bits, k * 8, asb[k + i]);
        }
        return bits;
    }

    public void toASBFromBit(sbyte[] asb, int i, int bt) {
        for (int bit = 0; bit < 8; bit++) {
            asb[i + bit] = (sbyte)this.toBitFromByte(bt, bit);
        }
        return;
    }

    /// <summary>
    /// Returns bit i of bt as 0 or 1: the mask keeps only that bit, and dividing by the mask moves
    /// it down. This also works for sign-extended sbyte input, because only the masked bit
    /// survives.
    /// </summary>
    public int toBitFromByte(int bt, int i) {
        int mask = 1 << i;
        int bit = (bt & mask) / mask;
        return bit;
    }

    /// <summary>
    /// Builds a string from the bytes before the first zero.
    /// </summary>
    public J_String toString(sbyte[] a) {
        J_String text = new J_String(a, 0, this.strlen(a));
        return text;
    }

    /// <summary>
    /// Allocates the packed setting arrays with their fixed slot counts and the per-cell map layers
    /// (57600 = 240 * 240), then empties the model containers through resizeModel.
    /// </summary>
    public MainCanvas() {
        TUWnd2.init();
        this.m_sba = new sbyte[14];
        this.m_swa = new short[7];
        this.m_sdwa = new int[15];
        this.m_la = new long[5];
        this.m_sbaMapTyp = new sbyte[57600];
        this.m_sdwaMapIdx = new int[57600];
        this.m_sbaMapVal = new sbyte[57600];
        this.RndMap = new int[57600];
        this.m_sbaSelectRegion = new sbyte[57600];
        this.resizeModel();
        this.BuyTrainClr = new int[28];
        this.LoginID = new sbyte[(15)];
        this.LoginPass = new sbyte[(15)];
        this.Plugin = new sbyte[3];
        return;
    }

    // 駅・ホーム・列車・線路・建物・分岐の配列を空にする
    public void resizeModel() {
        Station.resize(0);
        StBuild.resize(0);
        Form.resize(0);
        Train.resize(0);
        Rail.resize(0);
        Building.resize(0);
        Bunki.resize(0);
        Bunki.init(256);
    }

    /// <summary>
    /// Builds a request header through TUFile, passing the login name and password read up to their
    /// zero terminators.
    /// </summary>
    public unsafe void getPostHed(ref J_String a, sbyte* apl, sbyte* cmd, J_String prm) {
        TUFile.getPostHed(ref a, this.toString(this.LoginID), this.toString(this.LoginPass), new J_String(apl), new J_String(cmd), prm);
    }

    /// <summary>
    /// Registers a branch point at rail position (y, x) facing d, and returns -1 when
    /// Bunki.addIndex gives -1. With s = 0, the preview case, it only returns the index that would
    /// be used and leaves the rail alone. Otherwise it splits the rail at that point and then
    /// records the point with Bunki.add.
    /// </summary>
    public int addPoint(int y, int x, int d, int s) {
        int result;
        int index = Bunki.addIndex();
        if (index == -1) {
            result = -1;
        }
        else if (s == 0) {
            result = index;
        }
        else {
            Rail.division(y, x);
            result = Bunki.add(y, x, d);
        }
        return result;
    }

    /// <summary>
    /// Lets passengers of train n get off at station st. Each train owns 16 slots, n*16 to n*16+15.
    /// Each slot holds two passenger counts (m_aPaH and m_aPaO) and the boarding station in
    /// Station.m_aSS. Occupied slots are kept packed at the front, so the first empty slot ends the
    /// scan.
    /// </summary>
    public void trainGetOff(int n, int st) {
        for (int slot = 0; slot < 16; slot++) {
            int idx = n * 16 + slot;
            int paH = Train.m_aPaH[idx];
            int paO = Train.m_aPaO[idx];
            if (paH + paO == 0) {
                return;
            }
            int fromSt = Station.m_aSS[idx];
            int dist = this.distance(fromSt, st);
            // A slot boarded at this same station has its counts removed from the station's
            // waiting totals, clamped at 0. The slot is then cleared below and no fare is paid.
            if (st == fromSt) {
                int clampH, clampO;
                Station.m_PDH[fromSt] = Station.m_PDH[fromSt] - paH;
                if (0 > Station.m_PDH[fromSt]) {
                    clampH = 0;
                }
                else {
                    clampH = Station.m_PDH[fromSt];
                }
                Station.m_PDH[fromSt] = clampH;
                Station.m_PDO[fromSt] = Station.m_PDO[fromSt] - paO;
                if (0 > Station.m_PDO[fromSt]) {
                    clampO = 0;
                }
                else {
                    clampO = Station.m_PDO[fromSt];
                }
                Station.m_PDO[fromSt] = clampO;
            }
            else {
                // Trips shorter than 6 map cells stay on board.
                if (dist < 6) {
                    continue;
                }
                // The alighting counts come from the buildings around st, and each is capped at
                // the slot's count.
                int offH = this.trainGetOff_main(st, 0, paH);
                int offO = this.trainGetOff_main(st, 1, paO);
                Train.m_aPaH[idx] = (short)(Train.m_aPaH[idx] - offH);
                Train.m_aPaO[idx] = (short)(Train.m_aPaO[idx] - offO);
                // Both stations add the total alighting to m_PTM. The m_aPaH count that alights
                // goes to the boarding station's m_PDH and the destination's m_PDO, and the m_aPaO
                // count goes the other way round.
                Station.m_PTM[fromSt] = Station.m_PTM[fromSt] + (offH + offO);
                Station.m_PTM[st] = Station.m_PTM[st] + (offH + offO);
                Station.m_PDH[fromSt] = Station.m_PDH[fromSt] + offH;
                Station.m_PDH[st] = Station.m_PDH[st] + offO;
                Station.m_PDO[fromSt] = Station.m_PDO[fromSt] + offO;
                Station.m_PDO[st] = Station.m_PDO[st] + offH;
                // The fare is distance times passengers / 5. For a 10-cell trip with 20 + 5
                // alighting, 50 goes to the fund and 50 * 300000 = 15,000,000 goes to each of
                // m_IncomeD, m_IncomeM and m_IncomeY.
                int income = dist * (offH + offO) / 5;
                this.addFund(income);
                Train.m_IncomeD[n] = Train.m_IncomeD[n] + income * 300000L;
                Train.m_IncomeM[n] = Train.m_IncomeM[n] + income * 300000L;
                Train.m_IncomeY[n] = Train.m_IncomeY[n] + income * 300000L;
                // A slot that still carries passengers stays where it is. An emptied slot falls
                // through to the compaction below.
                if (Train.m_aPaH[idx] + Train.m_aPaO[idx] > 0) {
                    continue;
                }
            }
            // Later slots shift down one place and the last slot is cleared. slot is stepped back
            // so that the slot now in this position is examined next.
            for (int j = slot; j < 15; j++) {
                int k = n * 16 + j;
                Station.m_aSS[k] = Station.m_aSS[k + 1];
                Train.m_aPaO[k] = Train.m_aPaO[k + 1];
                Train.m_aPaH[k] = Train.m_aPaH[k + 1];
            }
            Train.m_aPaO[n * 16 + 15] = 0;
            Train.m_aPaH[n * 16 + 15] = 0;
            slot--;
        }
    }

    /// <summary>
    /// Places up to p passengers of kind t into map cells around station s, walking rings at
    /// Manhattan distance 1 to 15. For each row offset dy, dx = |dy| - radius is the left column
    /// offset and -dx is its mirror, so radius 1 visits (-1,0), (0,-1), (0,1) and (1,0). Returns
    /// how many were placed, which cannot exceed p because each cell takes at most what remains.
    /// </summary>
    public int trainGetOff_main(int s, int t, int p) {
        int remaining = p;
        int sy = Station.m_Y[s];
        int sx = Station.m_X[s];
        for (int radius = 1; radius < 16; radius++) {
            for (int dy = -radius; dy <= radius; dy++) {
                // Checked before each row, so the search stops as soon as everyone is placed.
                if (remaining == 0) {
                    return p - remaining;
                }
                int dx = this.abs(dy) - radius;
                remaining = remaining - this.trainGetOff_main_main(sy + dy, sx + dx, radius, t, remaining);
                if (dx != 0 && remaining > 0) {
                    remaining = remaining - this.trainGetOff_main_main(sy + dy, sx - dx, radius, t, remaining);
                }
            }
        }
        return p - remaining;
    }

    /// <summary>
    /// Types 5, 6 and 7 are the road types.
    /// </summary>
    public byte isMapRoad(int t) {
        byte result;
        if (t == 5) {
            result = 1;
        }
        else if (t == 6) {
            result = 1;
        }
        else if (t == 7) {
            result = 1;
        }
        else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Returns how many passengers cell (y, x) takes at ring distance l, for passenger kind pt,
    /// with pe still waiting. A road cell takes one passenger. Other non-building cells and off-map
    /// cells take none.
    /// </summary>
    public int trainGetOff_main_main(int y, int x, int l, int pt, int pe) {
        int typ = this.getMapTyp(y, x);
        int result;
        int kind = -1;
        int level = 0;
        if (typ >= 9 && typ <= 20) {
            kind = 0;
            level = typ - 9;
        }
        if (typ >= 21 && typ <= 32) {
            kind = 1;
            level = typ - 21;
        }
        if (kind == -1) {
            if (this.isMapRoad(typ) != 0) {
                result = 1;
            }
            else {
                result = 0;
            }
        }
        else {
            // Building capacity: (100 - current intake) * 2^level, scaled by (16 - l), divided by
            // a random 128 to 159 and then capped at pe. With intake 0, level 2, l = 1 and a
            // divisor of 150 this gives 400 * 15 / 150 = 40.
            int count = (100 - this.getBuildingIn(y, x)) * this.pow_2(level);
            count = count * (16 - l) / (this.RND_get(32) + 128);
            if (count > pe) {
                count = pe;
            }
            // A building in the same group as the passenger kind takes only a sixteenth.
            if (kind == pt) {
                count = count / 16;
            }
            if (count <= 0) {
                result = 0;
            }
            else {
                // The building's intake rises by count * 8 / 2^level + 1, which leaves less room
                // for later passengers until renewPassenger lowers it again.
                this.addBuildingIn(y, x, count * 8 / this.pow_2(level) + 1);
                result = count;
            }
        }
        return result;
    }

    /// <summary>
    /// Advances the clock and every placed train by up to ms. Returns an array whose [0] is the
    /// time actually advanced and whose later entries are the trains that produced an event. Each
    /// pass is capped so m_la[0] does not cross a multiple of 10,000 ms, and
    /// Train.researchNextCount may shorten it further. The method returns after the first pass that
    /// has an event or lands on a 10,000 ms boundary; with m_la[0] = 123,456 and ms = 20,000, the
    /// first pass is at most 6,544 ms.
    /// </summary>
    public int[] advanceTrain_nextCount(int ms) {
        int count = 0;
        int[] events = new int[Train.size() + 1];
        while (ms > 0) {
            int step = (int)(10000L - this.m_la[0] % 10000L);
            int limit;
            if (step < ms) {
                limit = step;
            }
            else {
                limit = ms;
            }
            step = Train.researchNextCount(limit);
            ms = ms - step;
            this.m_la[0] = this.m_la[0] + step;
            events[0] = events[0] + step;
            for (int t = 0; t < Train.size(); t++) {
                if (Train.isArrange(t) == 0) {
                    continue;
                }
                int speed = Train.m_SP[t];
                // A negative speed is a dwell countdown that climbs by the elapsed time. When it
                // reaches exactly 0, the train leaves at the current timetable time and passengers
                // board through takeTrain.
                if (speed < 0) {
                    Train.m_SP[t] = Train.m_SP[t] + step;
                    if (Train.m_SP[t] == 0) {
                        Train.leave(t, this.getDiaRecordTime());
                        this.takeTrain(t);
                        count++;
                        events[count] = t;
                    }
                    continue;
                }
                // The running cost per ms is a tenth of getMaxSP_km, tripled while the train is
                // below top speed. Speed then rises by the acceleration per ms, capped at
                // getMaxSP_um.
                int accel = 0;
                int margin = Train.getMaxSP_um(t) - speed;
                int runCost = Train.getMaxSP_km(t) / 10;
                if (margin > 0) {
                    accel = Train.getAcceleration(t);
                    runCost = runCost * 3;
                    int newSpeed;
                    if (Train.getMaxSP_um(t) < speed + accel * step) {
                        newSpeed = Train.getMaxSP_um(t);
                    }
                    else {
                        newSpeed = speed + accel * step;
                    }
                    Train.m_SP[t] = newSpeed;
                }
                // The distance for the pass is the starting speed times step plus accel * step² /
                // 2, computed in long.
                if (Train.advance(t, (long)speed * step + (long)accel * step * step / 2L) != 0) {
                    count++;
                    events[count] = t;
                }
                // The cost of the pass is added to m_la[2] and taken from the train's three income
                // records. For example, getMaxSP_km of 120 while accelerating gives 36 per ms, so
                // a 100 ms pass costs 3,600.
                this.m_la[2] = this.m_la[2] + (long)runCost * step;
                Train.m_IncomeD[t] = Train.m_IncomeD[t] - (long)runCost * step;
                Train.m_IncomeM[t] = Train.m_IncomeM[t] - (long)runCost * step;
                Train.m_IncomeY[t] = Train.m_IncomeY[t] - (long)runCost * step;
            }
            if (count > 0 || this.m_la[0] % 10000L == 0) {
                break;
            }
        }
        // Trims the array to the time entry plus one entry per event.
        return TUJLib.arrayresize(events, count + 1);
    }

    /// <summary>
    /// Time to cross one step at speed s. Odd v takes 814587 / s and even v takes 576000 / s, a
    /// ratio of about √2.
    /// </summary>
    public int advanceTrain_timeRequired(int v, int s) {
        int result;
        if ((v & 1) == 1) {
            result = 814587 / s;
        }
        else {
            result = 576000 / s;
        }
        return result;
    }

    /// <summary>
    /// selectRegion with s = 0 turns every buyable cell between the plan start and the cursor into
    /// type 0 and totals their prices in m_sqwCost. That total is then charged to the fund and
    /// added to m_la[3]; the region call has to come first because it sets the cost.
    /// </summary>
    public void buyTochi() {
        this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[1], this.m_swa[2], 0);
        this.m_la[3] = this.m_la[3] + this.m_sqwCost;
        this.addFund(-this.m_sqwCost);
        return;
    }

    /// <summary>
    /// With s = -3, each type-0 cell in the rectangle becomes type 1 and only land value is
    /// totalled. m_la[3] drops by that total and 95% is paid back, so land worth 10,000 returns
    /// 9,500.
    /// </summary>
    public void sellTochi() {
        this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[1], this.m_swa[2], -3);
        this.m_la[3] = this.m_la[3] - this.m_sqwCost;
        this.addFund(this.m_sqwCost * 95L / 100L);
        return;
    }

    /// <summary>
    /// Buys a train of type m_iBuyTrain into the first reusable slot. The affordability test adds
    /// m_la[3] to the fund, so the fund alone may go negative. Returns 0 when every slot up to the
    /// limit is taken or the sum is too small, and 1 on success.
    /// </summary>
    public byte buyTrain() {
        byte result;
        int cost = this.getCostTrain(this.m_iBuyTrain);
        if (this.m_la[1] + this.m_la[3] < cost) {
            result = 0;
        }
        else {
            int limit;
            int number = this.m_iTrainC + this.m_iTrainS;
            int maxTrains;
            // The slot limit is 1000 when isPlugin(2) is nonzero and 50 otherwise.
            if (this.isPlugin(2) != 0) {
                maxTrains = 1000;
            }
            else {
                maxTrains = 50;
            }
            limit = maxTrains;
            int slot;
            // A slot is free when it lies beyond the current Train size or when m_aRN[slot * 2]
            // holds -2, the mark sellTrain leaves.
            for (slot = 0; slot < limit; slot++) {
                if (Train.size() <= slot || Train.m_aRN[slot * 2] == -2) {
                    break;
                }
            }
            if (slot == limit) {
                result = 0;
            }
            else {
                // The fund pays the full cost while 80% is added to m_la[3]. For type 2 at 40,000
                // that is 32,000.
                this.m_la[3] = this.m_la[3] + cost * 8 / 10;
                this.addFund(-(long)cost);
                if (Train.size() <= slot) {
                    Train.resize(slot + 1);
                }
                // The new train's number is the train list position the player is on.
                Train.m_n[slot] = (short)number;
                Train.m_aRN[slot * 2] = -1;
                Train.m_Typ[slot] = (sbyte)this.m_iBuyTrain;
                Train.m_Clr[slot] = this.BuyTrainClr[this.m_iBuyTrain];
                Train.m_IncomeD[slot] = 0L;
                Train.m_IncomeM[slot] = 0L;
                Train.m_IncomeY[slot] = 0L;
                result = 1;
            }
        }
        return result;
    }

    /// <summary>
    /// Price of train type n. pow_2_8(n * 4) grows by √2 per type, the result is scaled by 20 per
    /// 256 and rounded down to whole thousands. Type 0 costs 20,000; type 1 gives 362 * 20000 /
    /// 256000 = 28, so 28,000; type 2 costs 40,000.
    /// </summary>
    public int getCostTrain(int n) {
        int cost = (int)(this.pow_2_8(n * 4) * 20000L / 256000L * 1000L);
        return cost;
    }

    /// <summary>
    /// Takes back buyTrain's 80% from m_la[3] and refunds 70%, so a 40,000 train returns 28,000. It
    /// then marks the slot with -2 so buyTrain can reuse it.
    /// </summary>
    public void sellTrain(int n) {
        int cost = this.getCostTrain(Train.m_Typ[n]);
        this.m_la[3] = this.m_la[3] - cost * 8 / 10;
        this.addFund(cost * 7 / 10);
        Train.m_aRN[n * 2] = -2;
        return;
    }

    /// <summary>
    /// A fresh press of any of keys 0 to 3 moves m_iArrow to the next angle that Rail.getAllAngle16
    /// lists for the cursor cell, wrapping after the last. Returns 1 for confirm, -1 for cancel and
    /// 0 otherwise.
    /// </summary>
    public int checkArrowKey() {
        int result;
        if (MainCanvas.m_sbaKey[0] == 1 || MainCanvas.m_sbaKey[1] == 1 || MainCanvas.m_sbaKey[2] == 1 || MainCanvas.m_sbaKey[3] == 1) {
            int[] angles = Rail.getAllAngle16(this.m_swa[1], this.m_swa[2]);
            int next = TUJLib.searchIndex(angles, this.m_iArrow) + 1;
            if (next == angles.Length) {
                next = 0;
            }
            this.m_iArrow = angles[next];
            this.repaint();
        }
        if (MainCanvas.m_sbaKey[4] == 1) {
            result = 1;
        }
        else if (MainCanvas.m_sbaKey[5] == 1) {
            result = -1;
        }
        else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Moves the map cursor (m_swa[1], m_swa[2]) and handles confirm and cancel. In 2D the arrow
    /// keys step one cell on press and on repeat, and the view scrolls when the cursor nears an
    /// edge. In 3D, held keys slide the 3D point and the cell is derived from it. Returns 1 for
    /// confirm or click, -1 for cancel or right click, and otherwise 0 after checkFunctionKey.
    /// </summary>
    public int checkCursorKeyM(int ms) {
        int result, top, scrollX, scrollY;
        if (this.m_sba[6] == 0) {
            if ((MainCanvas.m_sbaKey[0] & 1) == 1) {
                // Cursor rows grow upward on screen. Once the cursor's upward screen y comes
                // within a font height plus a cell of the top, the view scrolls by 64 rail units,
                // which is one cell.
                if (this.m_swa[1] + 1 < 240) {
                    this.m_swa[1] = (short)(this.m_swa[1] + 1);
                    if (this.getCursorY(this.m_swa[1]) >= this.getHeight() - this.getFontSize() - this.m_iBlockSize) {
                        this.m_swa[5] = (short)(this.m_swa[5] + 64);
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((MainCanvas.m_sbaKey[1] & 1) == 1) {
                if (this.m_swa[1] > 0) {
                    this.m_swa[1] = (short)(this.m_swa[1] - 1);
                    // Going down, the margin is one font height plus two for each fund window row
                    // (m_sba[4] & 3), because paint places that window along the bottom edge.
                    top = this.m_sba[4] & 3;
                    top = top * (this.getFontSize() * 2);
                    if (this.getCursorY(this.m_swa[1]) < top + this.getFontSize()) {
                        this.m_swa[5] = (short)(this.m_swa[5] - 64);
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((MainCanvas.m_sbaKey[2] & 1) == 1) {
                if (this.m_swa[2] > 0) {
                    this.m_swa[2] = (short)(this.m_swa[2] - 1);
                    if (this.getCursorX(this.m_swa[2]) < this.m_iBlockSize) {
                        this.m_swa[6] = (short)(this.m_swa[6] - 64);
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((MainCanvas.m_sbaKey[3] & 1) == 1) {
                if (this.m_swa[2] + 1 < 240) {
                    this.m_swa[2] = (short)(this.m_swa[2] + 1);
                    if (this.getCursorX(this.m_swa[2]) > this.getWidth() - this.m_iBlockSize * 2) {
                        this.m_swa[6] = (short)(this.m_swa[6] + 64);
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            // Mouse movement puts the cursor on the cell under the pointer. y is flipped because
            // pixel rows grow downward while map rows grow upward, and both results are clamped to
            // 0..239.
            if (this.m_bMouseMove != 0) {
                this.m_bMouseMove = 0;
                this.m_swa[1] = (short)this.getMYfromSY(this.getHeight() - this.m_iMouseY - 1);
                this.m_swa[2] = (short)this.getMXfromSX(this.m_iMouseX);
                this.m_swa[1] = (short)System.Math.Min(239, System.Math.Max(0, (int)this.m_swa[1]));
                this.m_swa[2] = (short)System.Math.Min(239, System.Math.Max(0, (int)this.m_swa[2]));
                this.repaint();
            }
        }
        else {
            // In 3D mode the camera in putMap3D looks along the diagonal, so each key moves both
            // coordinates, by m_swa[0] * ms * 2 per scan. With zoom 4 and 16 ms scans that is 128
            // units, or 0.08 of a cell.
            if (MainCanvas.m_sbaKey[0] > 0) {
                this.m_sdwa[12] = this.m_sdwa[12] + this.m_swa[0] * ms * 2;
                this.m_sdwa[13] = this.m_sdwa[13] + this.m_swa[0] * ms * 2;
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (MainCanvas.m_sbaKey[1] > 0) {
                this.m_sdwa[12] = this.m_sdwa[12] - this.m_swa[0] * ms * 2;
                this.m_sdwa[13] = this.m_sdwa[13] - this.m_swa[0] * ms * 2;
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (MainCanvas.m_sbaKey[2] > 0) {
                this.m_sdwa[12] = this.m_sdwa[12] + this.m_swa[0] * ms * 2;
                this.m_sdwa[13] = this.m_sdwa[13] - this.m_swa[0] * ms * 2;
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (MainCanvas.m_sbaKey[3] > 0) {
                this.m_sdwa[12] = this.m_sdwa[12] - this.m_swa[0] * ms * 2;
                this.m_sdwa[13] = this.m_sdwa[13] + this.m_swa[0] * ms * 2;
                this.m_iMsgWait = 0;
                this.repaint();
            }
            int highX, highY, lowX, lowY;
            // Clamps the 3D point to 0..383999, the extent of 240 cells at 1600 units each, then
            // derives the cell.
            if (0 > this.m_sdwa[12]) {
                lowY = 0;
            }
            else {
                lowY = this.m_sdwa[12];
            }
            this.m_sdwa[12] = lowY;
            if (0 > this.m_sdwa[13]) {
                lowX = 0;
            }
            else {
                lowX = this.m_sdwa[13];
            }
            this.m_sdwa[13] = lowX;
            if (383999 < this.m_sdwa[12]) {
                highY = 383999;
            }
            else {
                highY = this.m_sdwa[12];
            }
            this.m_sdwa[12] = highY;
            if (383999 < this.m_sdwa[13]) {
                highX = 383999;
            }
            else {
                highX = this.m_sdwa[13];
            }
            this.m_sdwa[13] = highX;
            this.m_swa[1] = (short)(this.m_sdwa[12] / 1600);
            this.m_swa[2] = (short)(this.m_sdwa[13] / 1600);
        }
        // Drag scrolling sets the scroll to its value at the press plus the pointer travel in rail
        // units. The y travel is added and the x travel subtracted, because pixel rows run
        // opposite to map rows.
        if (this.m_iMouseL > 1 && this.m_bCursorMap != 0) {
            scrollY = this.m_iMouseLRCY + (this.m_iMouseY - this.m_iMouseLY) * 64 / this.m_iBlockSize;
            scrollX = this.m_iMouseLRCX + (this.m_iMouseLX - this.m_iMouseX) * 64 / this.m_iBlockSize;
            if (this.m_swa[5] != scrollY || this.m_swa[6] != scrollX) {
                this.m_swa[5] = (short)scrollY;
                this.m_swa[6] = (short)scrollX;
                this.repaint();
            }
        }
        if (MainCanvas.m_sbaKey[4] == 1 || this.isMouseClickL() != 0) {
            this.m_iMsgWait = 0;
            result = 1;
        }
        else if (MainCanvas.m_sbaKey[5] == 1 || this.m_iMouseR == 1) {
            this.m_iMsgWait = 0;
            result = -1;
        }
        else {
            this.checkFunctionKey();
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Moves the rail cursor (m_swa[3], m_swa[4]) in half-cell steps of 32 rail units and keeps it
    /// on a cell edge line: if a step leaves both coordinates off multiples of 64, a second 32-unit
    /// step follows. From (64, 32), key 0 gives (96, 32) and then (128, 32). The cell cursor is
    /// derived afterwards; the rest of the handling mirrors checkCursorKeyM.
    /// </summary>
    public int checkCursorKeyR(int ms) {
        int snap, rx, ry, result, top, scrollX, scrollY;
        if (this.m_sba[6] == 0) {
            if ((MainCanvas.m_sbaKey[0] & 1) == 1) {
                // 15360 is 240 cells of 64 units, so the cursor stays inside the far map edge.
                if (this.m_swa[3] + 32 < 15360) {
                    this.m_swa[3] = (short)(this.m_swa[3] + 32);
                    if (this.m_swa[3] % 64 != 0 && this.m_swa[4] % 64 != 0) {
                        this.m_swa[3] = (short)(this.m_swa[3] + 32);
                    }
                    if (this.getSYfromRY(this.m_swa[3]) >= this.getHeight() - this.getFontSize() - this.m_iBlockSize) {
                        this.m_swa[5] = (short)(this.m_swa[5] + 64);
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((MainCanvas.m_sbaKey[1] & 1) == 1) {
                if (this.m_swa[3] > 0) {
                    this.m_swa[3] = (short)(this.m_swa[3] - 32);
                    if (this.m_swa[3] % 64 != 0 && this.m_swa[4] % 64 != 0) {
                        this.m_swa[3] = (short)(this.m_swa[3] - 32);
                    }
                    top = this.m_sba[4] & 3;
                    top = top * (this.getFontSize() * 2);
                    if (this.getSYfromRY(this.m_swa[3]) < top + this.getFontSize()) {
                        this.m_swa[5] = (short)(this.m_swa[5] - 64);
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((MainCanvas.m_sbaKey[2] & 1) == 1) {
                if (this.m_swa[4] > 0) {
                    this.m_swa[4] = (short)(this.m_swa[4] - 32);
                    if (this.m_swa[3] % 64 != 0 && this.m_swa[4] % 64 != 0) {
                        this.m_swa[4] = (short)(this.m_swa[4] - 32);
                    }
                    if (this.getSXfromRX(this.m_swa[4]) < this.m_iBlockSize) {
                        this.m_swa[6] = (short)(this.m_swa[6] - 64);
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if ((MainCanvas.m_sbaKey[3] & 1) == 1) {
                if (this.m_swa[4] + 32 < 15360) {
                    this.m_swa[4] = (short)(this.m_swa[4] + 32);
                    if (this.m_swa[3] % 64 != 0 && this.m_swa[4] % 64 != 0) {
                        this.m_swa[4] = (short)(this.m_swa[4] + 32);
                    }
                    if (this.getSXfromRX(this.m_swa[4]) > this.getWidth() - this.m_iBlockSize * 2) {
                        this.m_swa[6] = (short)(this.m_swa[6] + 64);
                    }
                }
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (this.m_bMouseMove != 0) {
                this.m_bMouseMove = 0;
                // Pointer positions snap down to multiples of 32, clamp to 0..15328 and are
                // accepted only when one coordinate lies on a 64 line; otherwise the cursor keeps
                // its old place.
                ry = this.getRYfromSY(this.getHeight() - this.m_iMouseY - 1);
                rx = this.getRXfromSX(this.m_iMouseX);
                snap = 32;
                ry = ry / snap * snap;
                rx = rx / snap * snap;
                ry = System.Math.Min(15328, System.Math.Max(0, ry));
                rx = System.Math.Min(15328, System.Math.Max(0, rx));
                if (ry % 64 == 0 || rx % 64 == 0) {
                    this.m_swa[3] = (short)ry;
                    this.m_swa[4] = (short)rx;
                    this.repaint();
                }
            }
            this.m_swa[1] = (short)(this.m_swa[3] / 64);
            this.m_swa[2] = (short)(this.m_swa[4] / 64);
        }
        else {
            if (MainCanvas.m_sbaKey[0] > 0) {
                this.m_sdwa[12] = this.m_sdwa[12] + this.m_swa[0] * ms * 2;
                this.m_sdwa[13] = this.m_sdwa[13] + this.m_swa[0] * ms * 2;
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (MainCanvas.m_sbaKey[1] > 0) {
                this.m_sdwa[12] = this.m_sdwa[12] - this.m_swa[0] * ms * 2;
                this.m_sdwa[13] = this.m_sdwa[13] - this.m_swa[0] * ms * 2;
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (MainCanvas.m_sbaKey[2] > 0) {
                this.m_sdwa[12] = this.m_sdwa[12] + this.m_swa[0] * ms * 2;
                this.m_sdwa[13] = this.m_sdwa[13] - this.m_swa[0] * ms * 2;
                this.m_iMsgWait = 0;
                this.repaint();
            }
            if (MainCanvas.m_sbaKey[3] > 0) {
                this.m_sdwa[12] = this.m_sdwa[12] - this.m_swa[0] * ms * 2;
                this.m_sdwa[13] = this.m_sdwa[13] + this.m_swa[0] * ms * 2;
                this.m_iMsgWait = 0;
                this.repaint();
            }
            int highX, highY, lowX, lowY;
            if (0 > this.m_sdwa[12]) {
                lowY = 0;
            }
            else {
                lowY = this.m_sdwa[12];
            }
            this.m_sdwa[12] = lowY;
            if (0 > this.m_sdwa[13]) {
                lowX = 0;
            }
            else {
                lowX = this.m_sdwa[13];
            }
            this.m_sdwa[13] = lowX;
            if (383999 < this.m_sdwa[12]) {
                highY = 383999;
            }
            else {
                highY = this.m_sdwa[12];
            }
            this.m_sdwa[12] = highY;
            if (383999 < this.m_sdwa[13]) {
                highX = 383999;
            }
            else {
                highX = this.m_sdwa[13];
            }
            this.m_sdwa[13] = highX;
            // In 3D mode, 800 units of the 3D point equal 32 rail units, so the rail cursor moves
            // in half-cell steps derived from the point.
            this.m_swa[3] = (short)(this.m_sdwa[12] / 800 * 32);
            this.m_swa[4] = (short)(this.m_sdwa[13] / 800 * 32);
        }
        if (this.m_iMouseL > 1 && this.m_bCursorMap != 0) {
            scrollY = this.m_iMouseLRCY + (this.m_iMouseY - this.m_iMouseLY) * 64 / this.m_iBlockSize;
            scrollX = this.m_iMouseLRCX + (this.m_iMouseLX - this.m_iMouseX) * 64 / this.m_iBlockSize;
            if (this.m_swa[5] != scrollY || this.m_swa[6] != scrollX) {
                this.m_swa[5] = (short)scrollY;
                this.m_swa[6] = (short)scrollX;
                this.repaint();
            }
        }
        if (MainCanvas.m_sbaKey[4] == 1 || this.isMouseClickL() != 0) {
            this.m_iMsgWait = 0;
            result = 1;
        }
        else if (MainCanvas.m_sbaKey[5] == 1 || this.m_iMouseR == 1) {
            this.m_iMsgWait = 0;
            result = -1;
        }
        else {
            this.checkFunctionKey();
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Moves the highlight through the train list window. Each move first restores the old row's
    /// colour and then highlights the new row. At the top row the list scrolls up through
    /// m_iTrainS. Past the last row, where getText returns -1, it scrolls down while the addressed
    /// entry stays below the slot limit.
    /// </summary>
    public int checkTrainListKey() {
        int result;
        int maxTrains = this.isPlugin(2) != 0 ? 1000 : 50;	// buyTrain と同じ上限
        if ((MainCanvas.m_sbaKey[0] & 1) == 1) {
            TUW_Text.swapColor(TUWnd.getText(this.m_iWndTrainList, this.m_iTrainC));
            int previous = this.m_iTrainC;
            this.m_iTrainC = this.m_iTrainC - 1;
            if (previous == 0) {
                this.m_iTrainC = 0;
                if (this.m_iTrainS > 0) {
                    this.m_iTrainS = this.m_iTrainS - 1;
                    this.putTrainList();
                }
            }
            TUWnd.swapTextColor(this.m_iWndTrainList, this.m_iTrainC);
            this.repaint();
        }
        if ((MainCanvas.m_sbaKey[1] & 1) == 1) {
            TUW_Text.swapColor(TUWnd.getText(this.m_iWndTrainList, this.m_iTrainC));
            this.m_iTrainC = this.m_iTrainC + 1;
            if (TUWnd.getText(this.m_iWndTrainList, this.m_iTrainC) == -1) {
                this.m_iTrainC = this.m_iTrainC - 1;
                if (this.m_iTrainS + this.m_iTrainC < maxTrains - 1) {
                    this.m_iTrainS = this.m_iTrainS + 1;
                    this.putTrainList();
                }
            }
            TUWnd.swapTextColor(this.m_iWndTrainList, this.m_iTrainC);
            this.repaint();
        }
        if ((MainCanvas.m_sbaKey[2] & 1) == 1) {
            this.repaint();
        }
        if ((MainCanvas.m_sbaKey[3] & 1) == 1) {
            this.repaint();
        }
        // Returns 1 for confirm and -1 for cancel; left and right only repaint.
        if (MainCanvas.m_sbaKey[4] == 1) {
            result = 1;
        }
        else if (MainCanvas.m_sbaKey[5] == 1) {
            result = -1;
        }
        else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Moves the timetable cursor m_iDiaPos left or right by m_iDiaPS, then passes up, down,
    /// confirm and cancel to checkWndKey. With a step of 1 the cursor wraps through 0..143. With a
    /// larger step, a move that would go below m_iDiaPF or reach m_iDiaPF + 144 is undone.
    /// </summary>
    public int checkDiaKey(int iWnd) {
        if ((MainCanvas.m_sbaKey[2] & 1) == 1) {
            this.m_iDiaPos = this.m_iDiaPos - this.m_iDiaPS;
            if (this.m_iDiaPS > 1 && this.m_iDiaPos < this.m_iDiaPF) {
                this.m_iDiaPos = this.m_iDiaPos + this.m_iDiaPS;
            }
            if (this.m_iDiaPS == 1 && this.m_iDiaPos < 0) {
                this.m_iDiaPos = 143;
            }
            this.repaint();
        }
        if ((MainCanvas.m_sbaKey[3] & 1) == 1) {
            this.m_iDiaPos = this.m_iDiaPos + this.m_iDiaPS;
            if (this.m_iDiaPF == -1 && this.m_iDiaPos == 144) {
                this.m_iDiaPos = 0;
            }
            if (this.m_iDiaPS > 1 && this.m_iDiaPF != -1 && this.m_iDiaPF <= this.m_iDiaPos - 144) {
                this.m_iDiaPos = this.m_iDiaPos - this.m_iDiaPS;
            }
            if (this.m_iDiaPF + 144 < this.m_iDiaPos) {
                this.m_iDiaPos = this.m_iDiaPos - this.m_iDiaPS;
            }
            this.repaint();
        }
        return this.checkWndKey(iWnd);
    }

    /// <summary>
    /// Counts as a click only a left release (m_iMouseL == -1) that has not been consumed
    /// (m_bMouseClick == 0) and lands on the same pixel as the press, so a drag that ends elsewhere
    /// is not a click.
    /// </summary>
    public byte isMouseClickL() {
        byte result;
        if (this.m_iMouseL == -1 && this.m_bMouseClick == 0 && this.m_iMouseLY == this.m_iMouseY && this.m_iMouseLX == this.m_iMouseX) {
            result = 1;
        }
        else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Drives a TUWnd2 command window. Key 1 moves the selection down and key 0 moves it up, on
    /// first press only; hovering selects the item under the pointer, and each wheel notch moves
    /// one item. Confirm returns the selected position + 1 and marks the click consumed, and cancel
    /// returns -(position + 1). Position 2 therefore gives 3 or -3, and 0 means no decision.
    /// </summary>
    public int checkWndKey(int iWnd) {
        if (MainCanvas.m_sbaKey[1] == 1) {
            TUWnd2.cmdDown(iWnd);
            this.repaint();
        }
        if (MainCanvas.m_sbaKey[0] == 1) {
            TUWnd2.cmdUp(iWnd);
            this.repaint();
        }
        if (this.m_bMouseMove != 0) {
            this.m_bMouseMove = 0;
            if (TUWnd2.cmdSet(iWnd, this.m_iMouseY, this.m_iMouseX) != 0) {
                this.repaint();
            }
        }
        while (this.m_iMouseWheel > 0) {
            this.m_iMouseWheel--;
            TUWnd2.cmdUp(iWnd);
            this.repaint();
        }
        while (this.m_iMouseWheel < 0) {
            this.m_iMouseWheel++;
            TUWnd2.cmdDown(iWnd);
            this.repaint();
        }
        int result;
        if (MainCanvas.m_sbaKey[4] == 1 || this.isMouseClickL() != 0) {
            this.m_bMouseClick = 1;
            result = TUWnd2.m_ia2Pos[iWnd] + 1;
        }
        else if (MainCanvas.m_sbaKey[5] == 1 || this.m_iMouseR == 1) {
            result = -TUWnd2.m_ia2Pos[iWnd] - 1;
        }
        else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Handles the yes/no window and optional rows above it in iWnd. m_iYesNoY is 0 on the yes/no
    /// row and -1 or -2 on the rows above, which are text items m_iYesNoY + 2 of iWnd. In the train
    /// purchase dialog those rows choose the colour channel (m_iBuyTrainClr: 0 for none, 1 to 3)
    /// and the train type.
    /// </summary>
    public int checkYesNoKey(int iWnd, int bSub) {
        int result;
        // && binds tighter than ||, so key 1 (down) is handled even when iWnd is 0, while key 0
        // (up) needs a nonzero iWnd.
        if (iWnd != 0 && (MainCanvas.m_sbaKey[0] & 1) == 1 || (MainCanvas.m_sbaKey[1] & 1) == 1) {
            if (this.m_bBuyTrain != 0 && this.m_iBuyTrainClr != 0) {
                // Channel 3 - m_iBuyTrainClr maps 1 to bits 16-23 and 3 to the low byte. Each
                // press moves that byte by one, and the bounds 0 and 255 keep any carry from
                // reaching the next byte.
                int channel = 3 - this.m_iBuyTrainClr;
                int level = this.getByteFromInt(this.BuyTrainClr[this.m_iBuyTrain], channel);
                if ((MainCanvas.m_sbaKey[0] & 1) == 1) {
                    if (level < 255) {
                        this.BuyTrainClr[this.m_iBuyTrain] = this.BuyTrainClr[this.m_iBuyTrain] + (1 << channel * 8);
                    }
                }
                else if (level > 0) {
                    this.BuyTrainClr[this.m_iBuyTrain] = this.BuyTrainClr[this.m_iBuyTrain] - (1 << channel * 8);
                }
            }
            else {
                // Leaving row 0 dims the unselected yes/no item to 6710886 (0x666666). Returning
                // to row 0 restores WHITE and the highlight.
                if (this.m_iYesNoY == 0) {
                    TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
                    TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 6710886);
                }
                else {
                    TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 2);
                }
                if ((MainCanvas.m_sbaKey[0] & 1) == 1) {
                    if (this.m_iYesNoY > -2) {
                        this.m_iYesNoY = this.m_iYesNoY - 1;
                    }
                }
                else if (this.m_iYesNoY < 0) {
                    this.m_iYesNoY = this.m_iYesNoY + 1;
                }
                if (this.m_iYesNoY == 0) {
                    TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], WHITE);
                    TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
                }
                else {
                    TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 2);
                }
            }
            this.repaint();
        }
        // Left and right do different things per row. On row 0 they switch between the two
        // answers. On row -1 during a purchase they pick the colour channel 0..3, and on row -2
        // during a purchase they step the train type within 0..24.
        if ((MainCanvas.m_sbaKey[2] & 1) == 1 || (MainCanvas.m_sbaKey[3] & 1) == 1) {
            if (this.m_iYesNoY == 0) {
                TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
                TUWnd2.m_ia2Pos[this.m_iWndYesNo] = 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo];
                TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
            }
            else if (this.m_iYesNoY == -1) {
                if (this.m_bBuyTrain != 0) {
                    if ((MainCanvas.m_sbaKey[2] & 1) == 1) {
                        if (this.m_iBuyTrainClr > 0) {
                            this.m_iBuyTrainClr = this.m_iBuyTrainClr - 1;
                        }
                    }
                    else if (this.m_iBuyTrainClr < 3) {
                        this.m_iBuyTrainClr = this.m_iBuyTrainClr + 1;
                    }
                }
            }
            else if (this.m_bBuyTrain != 0) {
                if ((MainCanvas.m_sbaKey[2] & 1) == 1) {
                    if (this.m_iBuyTrain > 0) {
                        this.m_iBuyTrain = this.m_iBuyTrain - 1;
                    }
                }
                else if (this.m_iBuyTrain < 24) {
                    this.m_iBuyTrain = this.m_iBuyTrain + 1;
                }
            }
            this.repaint();
        }
        if (this.m_bMouseMove != 0) {
            this.m_bMouseMove = 0;
            if (iWnd != 0 && TUWnd2.cmdSet(iWnd, this.m_iMouseY, this.m_iMouseX) != 0) {
                this.repaint();
            }
            if (TUWnd2.cmdSet(this.m_iWndYesNo, this.m_iMouseY, this.m_iMouseX) != 0) {
                this.repaint();
            }
        }
        // Confirm clears the channel selection. On row 0 it closes the window and returns position
        // + 1. On an upper row with bSub at 0 it returns position + 1 at once and leaves the
        // window open. With bSub set, a nonzero position returns 0 and stays, while position 0
        // resets the row, closes the window and returns 1.
        if (MainCanvas.m_sbaKey[4] == 1 || this.isMouseClickL() != 0) {
            this.m_iBuyTrainClr = 0;
            if (this.m_iYesNoY == 0) {
                TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
            }
            else {
                if (bSub == 0) {
                    return TUWnd2.m_ia2Pos[this.m_iWndYesNo] + 1;
                }
                TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 2);
                if (TUWnd2.m_ia2Pos[this.m_iWndYesNo] != 0) {
                    return 0;
                }
                TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], WHITE);
                this.m_iYesNoY = 0;
            }
            this.m_bYesNo = 0;
            result = TUWnd2.m_ia2Pos[this.m_iWndYesNo] + 1;
        }
        else if (MainCanvas.m_sbaKey[5] == 1 || this.m_iMouseR == 1) {
            // Cancel restores the colours and resets the row only when bSub is set. It then closes
            // the window and the purchase dialog and returns -(position + 1).
            if (this.m_iYesNoY == 0) {
                TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
            }
            else {
                TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 2);
                TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], WHITE);
                if (bSub != 0) {
                    this.m_iYesNoY = 0;
                }
            }
            this.m_bBuyTrain = 0;
            this.m_bYesNo = 0;
            result = -TUWnd2.m_ia2Pos[this.m_iWndYesNo] - 1;
        }
        else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Commits the planned segment toward the rail cursor by calling extendRail with s = 1. It then
    /// charges the m_sqwCost total that pass leaves and autosaves.
    /// </summary>
    public void constructRail() {
        this.extendRail(TUJLib.getAngle360(this.m_swa[3] - this.m_iFY, this.m_swa[4] - this.m_iFX), 1);
        this.addFund(-this.m_sqwCost);
        this.saveAuto();
        return;
    }

    /// <summary>
    /// Builds a station building on the cursor cell, returning -1 when Station.addStBuild gives -1.
    /// Land not already owned (any type other than 0) is paid at land value first. The building
    /// then costs 15,000 from the fund, of which 12,000 is added to m_la[3].
    /// </summary>
    public int constructStation() {
        int my = this.m_swa[1];
        int mx = this.m_swa[2];
        int index = Station.addStBuild(my, mx);
        int result;
        if (index == -1) {
            result = -1;
        }
        else {
            if (this.getMapTyp(my, mx) != 0) {
                int landValue = this.getLandValue(my, mx);
                this.m_la[3] = this.m_la[3] + landValue;
                this.addFund(-(long)landValue);
            }
            this.setMapTyp(my, mx, 8, index);
            this.m_la[3] = this.m_la[3] + 12000L;
            this.addFund(-15000L);
            result = index;
        }
        return result;
    }

    /// <summary>
    /// Registers a platform on the rail at the cursor cell and records its index in the index
    /// layer; the cell type stays as it is.
    /// </summary>
    public int constructForm() {
        int index = Rail.addForm(this.m_swa[1], this.m_swa[2]);
        int result;
        if (index == -1) {
            result = -1;
        }
        else {
            this.setMapIdx(this.m_swa[1], this.m_swa[2], index);
            result = index;
        }
        return result;
    }

    /// <summary>
    /// Generates a new map with RND_get. All land starts as type 2 with value 0, then type-3
    /// patches are grown, building clusters are scattered, and RndMap is shuffled.
    /// </summary>
    public void createMap() {
        for (int my = 0; my < 240; my++) {
            for (int mx = 0; mx < 240; mx++) {
                this.setMapTyp(my, mx, 2);
                this.m_sbaMapVal[my * 240 + mx] = 0;
            }
        }
        // Places two seeds within the 64 by 64 block at row and column 0.
        this.m_sbaMapTyp[this.RND_get(64) * 240 + this.RND_get(64)] = 3;
        this.m_sbaMapTyp[this.RND_get(64) * 240 + this.RND_get(64)] = 3;
        int grown = 0;
        // Each full sweep turns a type-2 cell next to a type-3 cell into type 3, with 1-in-8 odds
        // per neighbour. The count is checked only between sweeps, so the total may pass 500.
        // Cells converted early in a sweep can seed cells later in the same sweep.
        while (grown < 500) {
            for (int my = 0; my < 240; my++) {
                for (int mx = 0; mx < 240; mx++) {
                    if (this.getMapTyp(my, mx) != 2) {
                        continue;
                    }
                    if (this.getMapTyp(my - 1, mx) == 3 && this.RND_get(8) == 0 || (this.getMapTyp(my + 1, mx) == 3 && this.RND_get(8) == 0 || (this.getMapTyp(my, mx - 1) == 3 && this.RND_get(8) == 0 || this.getMapTyp(my, mx + 1) == 3 && this.RND_get(8) == 0))) {
                        this.setMapTyp(my, mx, 3);
                        grown++;
                    }
                }
            }
        }
        int scattered = 0;
        // Adds 400 more single type-3 cells at random type-2 spots, which the next growth phase
        // (to 1000 more) spreads from.
        while (scattered < 400) {
            int ry = this.RND_get(240);
            int rx = this.RND_get(240);
            if (this.getMapTyp(ry, rx) == 2) {
                this.setMapTyp(ry, rx, 3);
                scattered++;
            }
        }
        int spread = 0;
        while (spread < 1000) {
            for (int my = 0; my < 240; my++) {
                for (int mx = 0; mx < 240; mx++) {
                    if (this.getMapTyp(my, mx) != 2) {
                        continue;
                    }
                    if (this.getMapTyp(my - 1, mx) == 3 && this.RND_get(8) == 0 || (this.getMapTyp(my + 1, mx) == 3 && this.RND_get(8) == 0 || (this.getMapTyp(my, mx - 1) == 3 && this.RND_get(8) == 0 || this.getMapTyp(my, mx + 1) == 3 && this.RND_get(8) == 0))) {
                        this.setMapTyp(my, mx, 3);
                        spread++;
                    }
                }
            }
        }
        int homes = 0;
        // Places 128 to 131 buildings in clusters. Each centre lies in 6..195, and four tries land
        // within one cell of it. RND_get(5) / 4 + 9 gives 10 when the draw is 4 and 9 otherwise.
        while (homes < 128) {
            int centerY = this.RND_get(190) + 6;
            int centerX = this.RND_get(190) + 6;
            for (int k = 0; k < 4; k++) {
                int by = centerY + this.RND_get(3) - 1;
                int bx = centerX + this.RND_get(3) - 1;
                if (this.getMapTyp(by, bx) == 2) {
                    this.constructBuilding(by, bx, this.RND_get(5) / 4 + 9);
                    homes++;
                }
            }
        }
        int offices = 0;
        // Places 48 buildings of the second group, only on type-2 cells next to a cell of type 9
        // or higher. RND_get(5) / 3 + 21 gives 21 for draws 0 to 2 and 22 for draws 3 and 4.
        while (offices < 48) {
            int oy = this.RND_get(186) + 8;
            int ox = this.RND_get(186) + 8;
            if (this.getMapTyp(oy, ox) == 2) {
                if (this.getMapTyp(oy - 1, ox) >= 9 || this.getMapTyp(oy + 1, ox) >= 9 || this.getMapTyp(oy, ox - 1) >= 9 || this.getMapTyp(oy, ox + 1) >= 9) {
                    this.constructBuilding(oy, ox, this.RND_get(5) / 3 + 21);
                    offices++;
                }
            }
        }
        Rail.resize(0);
        // RndMap starts as the identity, and each position is swapped with a random one, which
        // leaves a permutation of all cell indices.
        for (int k = 0; k < 57600; k++) {
            this.RndMap[k] = k;
        }
        for (int k = 0; k < 57600; k++) {
            int swap = this.RndMap[k];
            int other = this.RND_get(57600);
            this.RndMap[k] = this.RndMap[other];
            this.RndMap[other] = swap;
        }
        return;
    }

    /// <summary>
    /// Builds the triangle and quad primitives for building model no from one face list. It stores
    /// them at m_praBuilding[no * 2] and [no * 2 + 1] and groups whichever are non-null.
    /// </summary>
    public Group createGroup_main(int no, int[] ia, int clr) {
        this.m_praBuilding[no * 2] = this.createPrimitive(ia, clr, Primitive.PRIMITIVE_TRIANGLES);
        this.m_praBuilding[no * 2 + 1] = this.createPrimitive(ia, clr, Primitive.PRIMITIVE_QUADS);
        Group group = new Group();
        if (this.m_praBuilding[no * 2] != null) {
            group.addElement(this.m_praBuilding[no * 2]);
        }
        if (this.m_praBuilding[no * 2 + 1] != null) {
            group.addElement(this.m_praBuilding[no * 2 + 1]);
        }
        return group;
    }

    /// <summary>
    /// In the face list, each face is a vertex count followed by count * 3 coordinates. The first
    /// pass counts faces with verts vertices (3 for triangles, 4 otherwise), skipping each face by
    /// its count, and no match gives null. The second pass copies the coordinates of matching faces
    /// in order and gives each face the colour clr. For {3, nine values, 4, twelve values}, the
    /// triangle pass finds one face at index 0.
    /// </summary>
    public Primitive createPrimitive(int[] ia, int clr, int type) {
        int verts;
        Primitive result;
        int count = 0;
        if (type == Primitive.PRIMITIVE_TRIANGLES) {
            verts = 3;
        }
        else {
            verts = 4;
        }
        for (int k = 0; k < ia.Length; k++) {
            if (ia[k] == verts) {
                count++;
            }
            // Skips this face's coordinates; the loop's k++ then lands on the next count.
            k = k + ia[k] * 3;
        }
        if (count == 0) {
            result = null;
        }
        else {
            Primitive prim = new Primitive(type, Primitive.COLOR_PER_FACE | Primitive.NORMAL_PER_FACE, count);
            int[] vertex = prim.getVertexArray();
            int[] colors = prim.getColorArray();
            int face = 0;
            for (int k = 0; k < ia.Length; k++) {
                if (ia[k] != verts) {
                    k = k + ia[k] * 3;
                    continue;
                }
                // k advances with each copied coordinate and ends on the face's last value.
                for (int v = face * verts * 3; v < (face + 1) * verts * 3; v++) {
                    k++;
                    vertex[v] = ia[k];
                }
                colors[face] = clr;
                face++;
            }
            this.createNormalArray(prim);
            result = prim;
        }
        return result;
    }

    /// <summary>
    /// Face normal from the three vertices starting at idx: edge1 after calling cross with edge2,
    /// where the edges run from vertex 0 to vertices 1 and 2. It is not normalised here.
    /// </summary>
    public Vector3D createNormalArray(int[] ia, int idx) {
        Vector3D edge1 = new Vector3D(ia[idx + 3] - ia[idx], ia[idx + 4] - ia[idx + 1], ia[idx + 5] - ia[idx + 2]);
        Vector3D edge2 = new Vector3D(ia[idx + 6] - ia[idx], ia[idx + 7] - ia[idx + 1], ia[idx + 8] - ia[idx + 2]);
        edge1.cross(edge2);
        return edge1;
    }

    /// <summary>
    /// Writes each face's normal in fixed point, with 4096 standing for 1.0, and normalises it.
    /// Faces are 9 ints apart for triangles and 12 for quads.
    /// </summary>
    public void createNormalArray(Primitive pr) {
        int stride = 12;
        if (pr.getPrimitiveType() == Primitive.PRIMITIVE_TRIANGLES) {
            stride = 9;
        }
        int[] normals = pr.getNormalArray();
        for (int k = 0; k < pr.size(); k++) {
            Vector3D normal = this.createNormalArray(pr.getVertexArray(), k * stride);
            normals[k * 3] = (int)((double)normal.getX() * 4096.0);
            normals[k * 3 + 1] = (int)((double)normal.getY() * 4096.0);
            normals[k * 3 + 2] = (int)((double)normal.getZ() * 4096.0);
            Primitive.normalize(normals, k * 3);
        }
        return;
    }

    /// <summary>
    /// nextFrame calls this once per hour passed. First, each station with at least 5 waiting may
    /// raise one building nearby; then 64 cells taken from RndMap update their land value and
    /// roads.
    /// </summary>
    public void develop() {
        for (int st = 0; st < Station.size(); st++) {
            if (Station.m_Y[st] == -1) {
                continue;
            }
            int office = 0;
            int range = 256;
            int bonus = 0;
            int demand = Station.m_PDH[st];
            // The larger waiting count picks the group. m_PDH builds in types 9..20 over a wide
            // range. m_PDO builds in types 21..32 at half the count, over a narrower range and
            // with a -1 level penalty.
            if (Station.m_PDH[st] < Station.m_PDO[st]) {
                office = 1;
                demand = Station.m_PDO[st] / 2;
                bonus = -1;
                range = 128;
            }
            if (demand < 5) {
                continue;
            }
            // The offset on each axis is the product of two draws / 4096 with a random sign, so
            // small offsets are most frequent. The largest offset is 15 cells for range 256 and 3
            // for range 128.
            int dy = this.RND_get(range) * this.RND_get(range) / 4096 * (this.RND_get(2) * 2 - 1);
            int dx = this.RND_get(range) * this.RND_get(range) / 4096 * (this.RND_get(2) * 2 - 1);
            int ty = dy + Station.m_Y[st];
            int tx = dx + Station.m_X[st];
            int evictCost = this.eviction(ty, tx);
            // Second-group builds lose the penalty next to any cell of type 21 or more. They
            // double the count for each neighbour of type 22 or more, up to 16 times.
            if (office == 1) {
                if (this.getMapTyp(ty - 1, tx) >= 21) {
                    bonus = 0;
                }
                if (this.getMapTyp(ty + 1, tx) >= 21) {
                    bonus = 0;
                }
                if (this.getMapTyp(ty, tx - 1) >= 21) {
                    bonus = 0;
                }
                if (this.getMapTyp(ty, tx + 1) >= 21) {
                    bonus = 0;
                }
                if (this.getMapTyp(ty - 1, tx) >= 22) {
                    demand = demand * 2;
                }
                if (this.getMapTyp(ty + 1, tx) >= 22) {
                    demand = demand * 2;
                }
                if (this.getMapTyp(ty, tx - 1) >= 22) {
                    demand = demand * 2;
                }
                if (this.getMapTyp(ty, tx + 1) >= 22) {
                    demand = demand * 2;
                }
            }
            // The road factor is 5 / (roads + 1): 5 with no adjacent road, 2 with one, and 1 with
            // two or more. It weights the distance from the station.
            int roadFactor = 5 / (this.getRoadNeighbor(ty, tx) + 1);
            // The cap keeps demand * 750, the largest sum fed to the root below, within int range:
            // 2,863,311 * 750 = 2,147,483,250.
            if (demand > 2863311) {
                demand = 2863311;
            }
            // The level is the fourth root of a random value near demand * 500, divided by the
            // weighted distance plus 5, minus the eviction cost, plus the bonus. Demand 1000 with
            // a draw of 250,000 gives the root of 500,000, which is 26. At offset 0 on open land,
            // 26 / 5 = 5, which builds type 5 - 1 + 9 = 13.
            int level = (int)Math.Sqrt(Math.Sqrt(this.RND_get(demand * 500) + demand * 250)) / (this.abs(dy) * roadFactor + 5 + this.abs(dx) * roadFactor) - evictCost + bonus;
            // Cells whose eviction cost is Int32.MaxValue (off map, rail, road, station or owned)
            // end below 1. On other cells the level must also reach the eviction cost, unless the
            // cell is type 3.
            if (level < 1 || level < evictCost && this.getMapTyp(ty, tx) != 3) {
                continue;
            }
            if (level >= 12) {
                level = 12;
            }
            // A successful build uses up that station's waiting count.
            if (office == 0) {
                Station.m_PDH[st] = 0;
            }
            else {
                Station.m_PDO[st] = 0;
            }
            this.constructBuilding(ty, tx, level - 1 + office * 12 + 9);
        }
        // In the cell pass, station cells move their value one step toward the square root of
        // m_PLM, staying below 127. Other cells rise to the best neighbour value minus 1 (minus 2
        // off a road) and are not lowered here.
        for (int k = 0; k < 64; k++) {
            int yx = this.RndMap[this.m_sdwa[14]];
            int my = yx / 240;
            int mx = yx % 240;
            if (this.m_sbaMapTyp[yx] == 8) {
                int station = StBuild.m_st[this.m_sdwaMapIdx[yx]];
                if (this.m_sbaMapVal[yx] < Math.Sqrt(Station.m_PLM[station]) && this.m_sbaMapVal[yx] < 127) {
                    this.addMapVal(yx, 1);
                }
                else {
                    this.addMapVal(yx, -1);
                }
            }
            else {
                int value = this.searchNeiLandVal(yx) - 1;
                if (this.isMapRoad(this.m_sbaMapTyp[yx]) == 0) {
                    value = value - 1;
                }
                if (this.m_sbaMapVal[yx] < value) {
                    this.setMapVal(yx, value);
                }
                // A cell with a value above 1 may become or extend a road, as getRoadExtends
                // decides.
                if (this.m_sbaMapVal[yx] > 1) {
                    int road = this.getRoadExtends(yx);
                    if (road != -1) {
                        this.setMapTyp(my, mx, road);
                    }
                }
            }
            // Wraps at 57600 so the scan keeps cycling through RndMap.
            this.m_sdwa[14]++;
            if (this.m_sdwa[14] == 57600) {
                this.m_sdwa[14] = 0;
            }
        }
        return;
    }

    /// <summary>
    /// Sets the cell type first, then stores the index that Building.add returns in the index
    /// layer.
    /// </summary>
    public void constructBuilding(int my, int mx, int t) {
        this.setMapTyp(my, mx, t);
        this.setMapIdx(my, mx, Building.add(my, mx, t));
        return;
    }

    /// <summary>
    /// Highest land value among the four neighbours. Off-map neighbours count as -1, so the result
    /// is at least -1.
    /// </summary>
    public int searchNeiLandVal(int yx) {
        int value;
        int my = yx / 240;
        int mx = yx % 240;
        int best = -1;
        value = this.getMapVal(my - 1, mx);
        if (best < value) {
            best = value;
        }
        value = this.getMapVal(my + 1, mx);
        if (best < value) {
            best = value;
        }
        value = this.getMapVal(my, mx - 1);
        if (best < value) {
            best = value;
        }
        value = this.getMapVal(my, mx + 1);
        if (best < value) {
            best = value;
        }
        return best;
    }

    /// <summary>
    /// Circular distance between two of 8 directions. For 1 and 7 the difference is 6, which gives
    /// 8 - 6 = 2.
    /// </summary>
    public int diffVector(int a, int b) {
        int diff = this.abs(a - b);
        int result;
        if (diff < 4) {
            result = diff;
        }
        else {
            result = 8 - diff;
        }
        return result;
    }

    /// <summary>
    /// Straight-line distance between two stations in whole cells, truncated.
    /// </summary>
    public int distance(int a, int b) {
        int dy = Station.m_Y[a] - Station.m_Y[b];
        int dx = Station.m_X[a] - Station.m_X[b];
        int dist = (int)Math.Sqrt(dy * dy + dx * dx);
        return dist;
    }

    /// <summary>
    /// Draws the direction arrow in 2D only, as a 16711680 (0xFF0000) triangle at the cursor cell.
    /// Its tip lies at twice the scaled direction vector from the centre, and its base sits a
    /// quarter vector behind the centre, spread sideways by half the vector.
    /// </summary>
    public void drawArrow() {
        if (this.m_sba[6] == 1) {
            return;
        }
        int half = (this.m_iBlockSize + 1) / 2;
        int vy = this.getVY(this.m_iArrow) * half;
        int vx = this.getVX(this.m_iArrow) * half;
        int py = this.getPYfromMY_AY() - half;
        int px = this.getSXfromMX_AX() + half;
        int[] ys = new int[3];
        int[] xs = new int[3];
        ys[0] = py - vy * 2;
        xs[0] = px + vx * 2;
        py = py + vy / 4;
        px = px - vx / 4;
        xs[1] = px + vy / 2;
        ys[1] = py + vx / 2;
        xs[2] = px - vy / 2;
        ys[2] = py - vx / 2;
        this.m_tug.setColor(16711680);
        m_tug.m_g.fillPolygon(xs, ys, 3);
        return;
    }

    /// <summary>
    /// Cost of clearing a cell for a new building. Int32.MaxValue blocks off-map, rail, road,
    /// station and owned cells; open land is free; type 3 costs 2; buildings cost 2^(level+1), for
    /// example 16 at level 3.
    /// </summary>
    public int eviction(int y, int x) {
        int typ = this.getMapTyp(y, x);
        int cost;
        if (typ == -1) {
            cost = Int32.MaxValue;
        }
        else if (typ == 4 || this.isMapRoad(typ) != 0 || typ == 8 || typ == 0) {
            cost = Int32.MaxValue;
        }
        else if (typ == 2 || typ == 1) {
            cost = 0;
        }
        else if (typ == 3) {
            cost = 2;
        }
        else if (typ < 21) {
            cost = this.pow_2(typ - 9) * 2;
        }
        else {
            cost = this.pow_2(typ - 21) * 2;
        }
        return cost;
    }

    /// <summary>
    /// Extends the rail from (m_iFY, m_iFX) toward the rail cursor along direction d in degrees.
    /// With s = 0 it only prices the route in m_sqwCost and draws a preview. With any other s it
    /// buys the cells, adds the rail and moves the start to the new end. A negative d leaves
    /// m_sqwCost at 0 and does nothing.
    /// </summary>
    public void extendRail(int d, int s) {
        this.m_sqwCost = 0L;
        if (d < 0) {
            return;
        }
        int d16 = TUJLib.getAngle16from360(d);
        int vy = this.getVY(d16);
        int vx = this.getVX(d16);
        // The direction is adjusted so that each step keeps one coordinate on a multiple of 64.
        // From a cell corner, a straight move along an axis gains a half step sideways, so (2, 0)
        // becomes (2, ±1).
        if (this.m_iFY % 64 == 0 && this.m_iFX % 64 == 0) {
            if (this.abs(vy) + this.abs(vx) == 2) {
                if (vx == 0) {
                    if (d > 90 && d < 270) {
                        vx = -1;
                    }
                    else {
                        vx = 1;
                    }
                }
                else if (d < 180) {
                    vy = 1;
                }
                else {
                    vy = -1;
                }
            }
        }
        else if (this.m_iFY % 64 == 0) {
            // Starting on a line where y is a multiple of 64 needs a full y step, and a full x
            // step is halved so x moves by at most 32. Otherwise the roles of x and y swap. A
            // direction that cannot meet this rule ends the call with cost 0.
            if (this.abs(vy) < 2) {
                return;
            }
            if (this.abs(vx) == 2) {
                vx = vx / 2;
            }
        }
        else {
            if (this.abs(vx) < 2) {
                return;
            }
            if (this.abs(vy) == 2) {
                vy = vy / 2;
            }
        }
        d = TUJLib.getAngle360(vy, vx);
        // Vector components of 2 and 1 become 64 and 32 rail units.
        vy = vy * 64 / 2;
        vx = vx * 64 / 2;
        this.m_sqwCost = 0L;
        int prevY = 0;
        int prevX = 0;
        // Starts one step behind, so the first pass examines the start point itself.
        int nextY = this.m_iFY - vy;
        int nextX = this.m_iFX - vx;
        int branch = -1;
        int dist2 = -1;
        int stopAt = Int32.MaxValue;
        int prevDist2 = Int32.MaxValue;
        // Loops while each step gets closer to the rail cursor. Setting stopAt lets exactly one
        // more pass run after a join, so the segment ends on the joined point.
        for (int step = 0; dist2 < prevDist2 && step < stopAt; step++) {
            prevY = nextY;
            prevX = nextX;
            nextY = prevY + vy;
            nextX = prevX + vx;
            // A branch found on the previous pass is placed at the point that pass reached, for
            // 500.
            if (branch != -1) {
                this.m_sqwCost = this.m_sqwCost + 500L;
                this.addPoint(prevY, prevX, branch, s);
                branch = -1;
            }
            int[] ends = Rail.searchRailEnd(nextY, nextX);
            int[] rails = Rail.getRailAll(nextY, nextX);
            // On reaching a lone rail end, the loop stops if TUJLib.diffAngle90 reports more than
            // 30 between the two angles; otherwise the rail joins that end.
            if (ends != null && ends.Length == 1 && rails.Length == 1) {
                if (TUJLib.diffAngle90(d, Rail.getAngle360(ends[0])) > 30) {
                    break;
                }
                if (dist2 != -1) {
                    stopAt = step + 2;
                }
            }
            else if (rails != null) {
                // Crossing existing rail where a branch can be set: the first pass branches
                // forward, and later passes place a branch facing back along the new rail, pay the
                // cell's price and stop after one more pass. Where no branch can be set, the first
                // pass stops, and later passes continue only through a crossing that
                // Rail.isSetCross allows.
                int aheadY, aheadX;
                if (dist2 == -1) {
                    aheadY = nextY + vy;
                    aheadX = nextX + vx;
                }
                else {
                    aheadY = nextY - vy;
                    aheadX = nextX - vx;
                }
                if (Bunki.isSet(nextY, nextX, d, aheadY, aheadX) != 0) {
                    if (dist2 != -1) {
                        branch = (d + 180) % 360;
                        this.m_sqwCost = this.m_sqwCost + this.getPrice(this.getMYfromRY(nextY), this.getMXfromRX(nextX));
                        stopAt = step + 2;
                    }
                    else {
                        branch = d;
                    }
                }
                else {
                    if (dist2 == -1) {
                        break;
                    }
                    if (Rail.isSetCross(nextY, nextX, d) == 0) {
                        break;
                    }
                }
            }
            // Squared distances to the cursor before and after the step; the step is abandoned
            // once it no longer gets closer.
            int dy = this.m_swa[3] - prevY;
            int dx = this.m_swa[4] - prevX;
            prevDist2 = dy * dy + dx * dx;
            dy = this.m_swa[3] - nextY;
            dx = this.m_swa[4] - nextX;
            dist2 = dy * dy + dx * dx;
            if (dist2 >= prevDist2) {
                break;
            }
            // The cell under the step's midpoint is the one priced. After the first pass, a
            // station cell ends the rail.
            int cellY = (prevY + vy / 2) / 64;
            int cellX = (prevX + vx / 2) / 64;
            if (step > 0 && this.getMapTyp(cellY, cellX) == 8) {
                break;
            }
            int price = this.getPrice(cellY, cellX);
            // Each step costs the cell price plus 36. The commit pass also pays the price from the
            // fund, adds it to m_la[3] and marks the cell as rail with no index.
            this.m_sqwCost = this.m_sqwCost + (price + 36);
            if (s != 0 && step > 0) {
                this.m_la[3] = this.m_la[3] + price;
                this.addFund(-(long)price);
                this.setMapTyp(cellY, cellX, 4, -1);
            }
        }
        // dist2 still at -1 means the first pass broke off, so nothing is built and the cost is 0.
        // The preview draws in 16776960 (0xFFFF00).
        if (dist2 == -1) {
            this.m_sqwCost = 0L;
        }
        else if (s == 0) {
            this.putRail(this.m_iFY, this.m_iFX, prevY, prevX, 16776960);
        }
        else {
            Rail.add((short)this.m_iFY, (short)this.m_iFX, (short)prevY, (short)prevX);
            this.m_iFY = prevY;
            this.m_iFX = prevX;
        }
        return;
    }

    /// <summary>
    /// Circular difference between the axes of two direction masks. getDirection folds opposite
    /// bits onto one of 4 axes, so axes 0 and 3 are 1 apart.
    /// </summary>
    public int getAngle(int pa, int pb) {
        int dirA = this.getDirection(pa);
        int dirB = this.getDirection(pb);
        int diff = this.abs(dirA - dirB);
        int result;
        if (diff < 2) {
            result = diff;
        }
        else {
            result = 4 - diff;
        }
        return result;
    }

    public int getClrR(int c) {
        int value = this.getByteFromInt(c, 2);
        return value;
    }

    public int getClrG(int c) {
        int value = this.getByteFromInt(c, 1);
        return value;
    }

    public int getClrB(int c) {
        int value = this.getByteFromInt(c, 0);
        return value;
    }

    /// <summary>
    /// Byte n of v counting from the low end. Any other n returns all bits from 16 up, which is the
    /// red byte for colours within 0xFFFFFF.
    /// </summary>
    public int getByteFromInt(int v, int n) {
        int value;
        if (n == 0) {
            value = v & 255;
        }
        else if (n == 1) {
            value = v >> 8 & 255;
        }
        else {
            value = v >> 16;
        }
        return value;
    }

    /// <summary>
    /// Time of day in ms, with times before 03:00 moved past 24:00, so a timetable day runs from
    /// 03:00 to 27:00. For example, 01:30 gives 5,400,000 + 86,400,000 = 91,800,000.
    /// </summary>
    public int getDiaRecordTime() {
        int time = (int)(this.m_la[0] % 86400000L);
        if (time < 10800000) {
            time = time + 86400000;
        }
        return time;
    }

    /// <summary>
    /// Map cell from a long position, at 18,432,000,000 per cell, which is 64 times getUfR's
    /// 288,000,000 per rail unit.
    /// </summary>
    public int getMfU(long a) {
        return (int)((a + 626065408L) / 18432000000L);
    }

    /// <summary>
    /// Rail unit from a long position, rounded to the nearest unit: 144,000,000 is half of
    /// 288,000,000.
    /// </summary>
    public int getRfU(long a) {
        return (int)((a + 144000000L) / 288000000L);
    }

    /// <summary>
    /// Long position of the centre of map cell a: a cells of 18,432,000,000 plus half a cell.
    /// </summary>
    public long getUfM(int a) {
        return a * 1152L * 1000L * 1000L * 16L + 9216000000L;
    }

    /// <summary>
    /// Long position of rail unit a: a * 288,000,000.
    /// </summary>
    public long getUfR(int a) {
        return a * 1152L * 1000L * 250L;
    }

    /// <summary>
    /// Converts a screen y to a map row through rail units. Callers pass y already flipped (height
    /// - pointer y - 1).
    /// </summary>
    public int getMYfromSY(int y) {
        return this.getMYfromRY(this.getRYfromSY(y));
    }

    /// <summary>
    /// Integer division, so rail values from -63 to 63 all fall into row 0.
    /// </summary>
    public int getMYfromRY(int y) {
        return y / 64;
    }

    /// <summary>
    /// Takes screen y relative to the canvas centre, scales it from pixels to rail units and adds
    /// the scroll m_swa[5]. With height 480, block 16, scroll 3200 and y 300: (300 - 240) * 4 +
    /// 3200 = 3440, which is map row 53.
    /// </summary>
    public int getRYfromSY(int y) {
        y = y - this.getHeight() / 2;
        y = y * 64 / this.m_iBlockSize;
        return y + this.m_swa[5];
    }

    public short getRYfromMY(int y) {
        return (short)(y * 64);
    }

    /// <summary>
    /// Centre of a map cell in rail units.
    /// </summary>
    public short getRYfromMYC(int y) {
        return (short)(this.getRYfromMY(y) + 32);
    }

    public int getSYfromMY(int y) {
        return this.getSYfromRY(y * 64);
    }

    /// <summary>
    /// Pixel row for drawing; flips the upward-growing screen y back to downward pixel rows.
    /// </summary>
    public int getPYfromMY(int y) {
        return this.getHeight() - this.getSYfromMY(y) - 1;
    }

    public int getPYfromMY_AY() {
        return this.getPYfromMY(this.m_swa[1]);
    }

    /// <summary>
    /// Inverse of getRYfromSY.
    /// </summary>
    public int getSYfromRY(int y) {
        y = y - this.m_swa[5];
        y = y * this.m_iBlockSize / 64;
        return y + this.getHeight() / 2;
    }

    public int getPYfromRY(int y) {
        return this.getHeight() - this.getSYfromRY(y) - 1;
    }

    public int getMXfromSX(int x) {
        return this.getMXfromRX(this.getRXfromSX(x));
    }

    public int getMXfromRX(int x) {
        return x / 64;
    }

    /// <summary>
    /// x counterpart of getRYfromSY, offset by m_swa[6]; x is not flipped.
    /// </summary>
    public int getRXfromSX(int x) {
        x = x - this.getWidth() / 2;
        x = x * 64 / this.m_iBlockSize;
        return x + this.m_swa[6];
    }

    public short getRXfromMX(int x) {
        return (short)(x * 64);
    }

    public short getRXfromMXC(int x) {
        return (short)(this.getRXfromMX(x) + 32);
    }

    public int getSXfromMX(int x) {
        return this.getSXfromRX(x * 64);
    }

    public int getSXfromMX_AX() {
        return this.getSXfromMX(this.m_swa[2]);
    }

    public int getSXfromRX(int x) {
        x = x - this.m_swa[6];
        x = x * this.m_iBlockSize / 64;
        return x + this.getWidth() / 2;
    }

    /// <summary>
    /// 10-minute slot of the day, from 0 to 143: 144 slots of 600,000 ms make 24 hours.
    /// </summary>
    public int getDiaTime() {
        int slot = (int)(this.m_la[0] / 1000L / 60L / 10L % 144L);
        return slot;
    }

    /// <summary>
    /// Folds an 8-bit direction mask onto 4 axes. Bits 0 and 4 (17) give 0, bits 1 and 5 (34) give
    /// 1, bits 2 and 6 (68) give 2, and bits 3 and 7 (136) give 3. A mask with none of these bits
    /// gives 0.
    /// </summary>
    public int getDirection(int p) {
        int dir;
        if ((p & 17) != 0) {
            dir = 0;
        }
        else if ((p & 34) != 0) {
            dir = 1;
        }
        else if ((p & 68) != 0) {
            dir = 2;
        }
        else if ((p & 136) != 0) {
            dir = 3;
        }
        else {
            dir = 0;
        }
        return dir;
    }

    /// <summary>
    /// Below state 11, m_fontM is used whatever m_sba[13] says. From state 11 on, setting 0 picks
    /// m_fontM, 1 picks m_fontS and any other value picks m_fontT.
    /// </summary>
    public DJFont getDJFont() {
        DJFont font;
        if (this.m_sba[13] == 0 || this.m_iState < 11) {
            font = this.m_fontM;
        }
        else if (this.m_sba[13] == 1) {
            font = this.m_fontS;
        }
        else {
            font = this.m_fontT;
        }
        return font;
    }

    public int getFontSize() {
        int size = this.getDJFont().getHeight();
        return size;
    }

    /// <summary>
    /// Hours since clock zero at m_la[0] + ams, not reduced modulo 24. nextFrame compares two of
    /// these to detect an hour change.
    /// </summary>
    public int getHour(int ams) {
        int hour = (int)((this.m_la[0] + ams) / 1000L / 60L / 60L);
        return hour;
    }

    public int getHour() {
        int hour = this.getHour(0);
        return hour;
    }

    public int getLandValue(int y, int x) {
        int value = this.getLandValue(this.getMapVal(y, x));
        return value;
    }

    /// <summary>
    /// Price for land value v is pow_2_8(v) / 4: 64 at 0, 128 at 8, doubling every 8 steps.
    /// </summary>
    public int getLandValue(int v) {
        int value = this.pow_2_8(v) / 4;
        return value;
    }

    /// <summary>
    /// Text columns across the canvas, counting two per font height. A 240 px canvas with a 16 px
    /// font gives 30.
    /// </summary>
    public int getTextWidth() {
        int width = this.getWidth() * 2 / this.getFontSize();
        return width;
    }

    /// <summary>
    /// Index of the lowest set bit of d, from 0 to 7, or -1 when none of the low 8 bits is set.
    /// </summary>
    public int getVector(int d) {
        int vector;
        if ((d & 1) != 0) {
            vector = 0;
        }
        else if ((d & 2) != 0) {
            vector = 1;
        }
        else if ((d & 4) != 0) {
            vector = 2;
        }
        else if ((d & 8) != 0) {
            vector = 3;
        }
        else if ((d & 16) != 0) {
            vector = 4;
        }
        else if ((d & 32) != 0) {
            vector = 5;
        }
        else if ((d & 64) != 0) {
            vector = 6;
        }
        else if ((d & 128) != 0) {
            vector = 7;
        }
        else {
            vector = -1;
        }
        return vector;
    }

    /// <summary>
    /// Circular distance of two 8-direction indices, from 0 to 4.
    /// </summary>
    public int getVectorDiff(int v, int w) {
        int diff = this.abs(v - w);
        if (diff > 4) {
            diff = 8 - diff;
        }
        return diff;
    }

    public int getVectorDiffFromD(int a, int b) {
        int diff = this.getVectorDiff(this.getVector(a), this.getVector(b));
        return diff;
    }

    /// <summary>
    /// Intake of the Building whose index is stored at the cell, or -1 off the map. The cell must
    /// hold a building index.
    /// </summary>
    public int getBuildingIn(int y, int x) {
        int value;
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            value = -1;
        }
        else {
            value = Building.m_in[this.m_sdwaMapIdx[y * 240 + x]];
        }
        return value;
    }

    public int getBuildingOut(int y, int x) {
        int value;
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            value = -1;
        }
        else {
            value = Building.m_out[this.m_sdwaMapIdx[y * 240 + x]];
        }
        return value;
    }

    public int getMapVal(int y, int x) {
        int value;
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            value = -1;
        }
        else {
            value = this.m_sbaMapVal[y * 240 + x];
        }
        return value;
    }

    /// <summary>
    /// First train whose position m_aMY[t * 2], m_aMX[t * 2] falls on cell (y, x), or -1 if there
    /// is none.
    /// </summary>
    public int getMapTrain(int y, int x) {
        for (int t = 0; t < Train.size(); t++) {
            if (this.getMfU(Train.m_aMY[t * 2]) == y && this.getMfU(Train.m_aMX[t * 2]) == x) {
                return t;
            }
        }
        return -1;
    }

    /// <summary>
    /// Off-map cells read as -1, which no type test matches, so the neighbour checks in this class
    /// need no bounds tests of their own at the edges.
    /// </summary>
    public int getMapTyp(int y, int x) {
        int typ;
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            typ = -1;
        }
        else {
            typ = this.m_sbaMapTyp[y * 240 + x];
        }
        return typ;
    }

    public int getMapIdx(int y, int x) {
        int index;
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            index = -1;
        }
        else {
            index = this.m_sdwaMapIdx[y * 240 + x];
        }
        return index;
    }

    /// <summary>
    /// Road type a cell should become, judged from its neighbours, or -1. Links along x (17) give
    /// type 5, links along y (68) give type 6, and both (85) give the crossing type 7. Rail,
    /// station and crossing cells never change.
    /// </summary>
    public int getRoadExtends(int a) {
        int result;
        int typ = this.m_sbaMapTyp[a];
        if (typ == 4 || typ == 8 || typ == 7) {
            result = -1;
        }
        else {
            int links = (this.getRoadExtends_main(a, -1, 0) | this.getRoadExtends_main(a, 1, 0) | this.getRoadExtends_main(a, 0, -1) | this.getRoadExtends_main(a, 0, 1));
            if (links == 17) {
                result = 5;
            }
            else if (links == 68) {
                result = 6;
            }
            else if (links == 85) {
                result = 7;
            }
            else {
                result = -1;
            }
        }
        return result;
    }

    /// <summary>
    /// Link code toward the neighbour at (a + w, a + v). A road already running along that axis
    /// links directly. A station, or a rail cell with an index, links only when the cell beyond it
    /// is also a station or rail.
    /// </summary>
    public int getRoadExtends_main(int a, int w, int v) {
        int ny = a / 240 + w;
        int nx = a % 240 + v;
        int typ = this.getMapTyp(ny, nx);
        if ((typ == 6 || typ == 7) && w != 0) {
            return 68;
        }
        if ((typ == 5 || typ == 7) && v != 0) {
            return 17;
        }
        if (typ != 8) {
            if (typ != 4 || this.getMapIdx(ny, nx) == -1) {
                return 0;
            }
        }
        ny = ny + w;
        nx = nx + v;
        int result;
        if (this.getMapTyp(ny, nx) != 8 && this.getMapTyp(ny, nx) != 4) {
            result = 0;
        }
        else if (v == 0) {
            result = 68;
        }
        else {
            result = 17;
        }
        return result;
    }

    /// <summary>
    /// Counts adjacent roads that run toward the cell: type 6 above or below, type 5 left or right.
    /// </summary>
    public int getRoadNeighbor(int y, int x) {
        int count = 0;
        if (this.getMapTyp(y - 1, x) == 6) {
            count++;
        }
        if (this.getMapTyp(y + 1, x) == 6) {
            count++;
        }
        if (this.getMapTyp(y, x - 1) == 5) {
            count++;
        }
        if (this.getMapTyp(y, x + 1) == 5) {
            count++;
        }
        return count;
    }

    /// <summary>
    /// Refresh interval that paint uses, chosen by m_sba[12]: 16, 20, 40, 50, 100 or 200 for 0 to
    /// 5, and 1000 for any other value.
    /// </summary>
    public int getRRate() {
        int rate;
        switch ((int)this.m_sba[12]) {
            case 0: {
                rate = 16;
                break;
            }
            case 1: {
                rate = 20;
                break;
            }
            case 2: {
                rate = 40;
                break;
            }
            case 3: {
                rate = 50;
                break;
            }
            case 4: {
                rate = 100;
                break;
            }
            case 5: {
                rate = 200;
                break;
            }
            default: {
                rate = 1000;
                break;
            }
        }
        return rate;
    }

    /// <summary>
    /// x part of the doubled vector for direction d out of 16. 0 points to +x, 4 to +y, 8 to -x and
    /// 12 to -y; d = 1 gives (vy, vx) = (1, 2).
    /// </summary>
    public int getVX(int d) {
        int vx;
        if (d >= 6 && d <= 10) {
            vx = -2;
        }
        else if (d == 5 || d == 11) {
            vx = -1;
        }
        else if (d == 4 || d == 12) {
            vx = 0;
        }
        else if (d == 3 || d == 13) {
            vx = 1;
        }
        else {
            vx = 2;
        }
        return vx;
    }

    /// <summary>
    /// y part of the same vector. Together with getVX it gives (2, 2) for d = 2 and (-1, 2) for d =
    /// 15.
    /// </summary>
    public int getVY(int d) {
        int vy;
        if (d >= 2 && d <= 6) {
            vy = 2;
        }
        else if (d == 1 || d == 7) {
            vy = 1;
        }
        else if (d == 0 || d == 8) {
            vy = 0;
        }
        else if (d == 9 || d == 15) {
            vy = -1;
        }
        else {
            vy = -2;
        }
        return vy;
    }

    /// <summary>
    /// Adds a to the zoom divisor m_swa[0], which wraps to 7 below 1. The cell size becomes the
    /// shorter side * 8 / zoom / 20, but not less than max(2, side / 240); a 480 px side at zoom 4
    /// gives 3840 / 4 / 20 = 48 px. The cursor cell is then nudged until it lies inside the screen
    /// margins.
    /// </summary>
    public byte renewBlockSize(int a) {
        this.m_iDiaSizeY = this.getHeight() / 80;
        this.m_iDiaSizeX = this.getWidth() / 80;
        byte changed;
        int previous = this.m_iBlockSize;
        this.m_swa[0] = (short)(this.m_swa[0] + a);
        if (this.m_swa[0] < 1) {
            this.m_swa[0] = 7;
        }
        int minSide;
        if (this.getHeight() < this.getWidth()) {
            minSide = this.getHeight();
        }
        else {
            minSide = this.getWidth();
        }
        int minSize;
        if (2 > minSide / 240) {
            minSize = 2;
        }
        else {
            minSize = minSide / 240;
        }
        int size;
        if (minSide * 8 / this.m_swa[0] / 20 > minSize) {
            size = minSide * 8 / this.m_swa[0] / 20;
        }
        else {
            size = minSize;
        }
        this.m_iBlockSize = size;
        while (this.getPYfromMY_AY() < this.getFontSize() + this.m_iBlockSize) {
            this.m_swa[1] = (short)(this.m_swa[1] - 1);
        }
        while (this.getPYfromMY_AY() > this.getHeight() - this.getFontSize()) {
            this.m_swa[1] = (short)(this.m_swa[1] + 1);
        }
        while (this.getSXfromMX_AX() > this.getWidth() - this.m_iBlockSize * 2) {
            this.m_swa[2] = (short)(this.m_swa[2] - 1);
        }
        while (this.getSXfromMX_AX() < this.m_iBlockSize) {
            this.m_swa[2] = (short)(this.m_swa[2] + 1);
        }
        // Reports a change when the size differs, or when a positive a leaves the size at its
        // minimum.
        if (previous == this.m_iBlockSize && (this.m_iBlockSize != minSize || a <= 0)) {
            changed = 0;
        }
        else {
            changed = 1;
        }
        return changed;
    }

    public void renewDiaPos() {
        this.m_iDiaPos = this.getDiaTime();
        return;
    }

    /// <summary>
    /// Advances the simulation by up to ms and returns the ms actually used. Returns 0 when ms is 0
    /// or when m_sba[2] pauses the game. Chunks are at most an hour and are cut at the next hour
    /// boundary, so the hourly updates run once for each hour passed.
    /// </summary>
    public int nextFrame(int ms) {
        int result;
        if (ms == 0) {
            result = 0;
        }
        else {
            int done = 0;
            if (ms == 0 || this.m_sba[2] > 0) {
                result = 0;
            }
            else {
                do {
                    int chunk;
                    if (ms - done < 3600000) {
                        chunk = ms - done;
                    }
                    else {
                        chunk = 3600000;
                    }
                    long hour = this.getHour(chunk);
                    if (hour != this.getHour()) {
                        // Example: at 09:59:00 (35,940,000 ms) with 120,000 requested, the hour
                        // would change, so the chunk becomes 3,600,000 - 3,540,000 = 60,000.
                        chunk = (int)(3600000L - this.m_la[0] % 3600000L);
                    }
                    hour = this.getHour();
                    int advanced = this.advanceTrain(chunk);
                    done = done + advanced;
                    // renewPassenger receives the hour of day that just ended.
                    if (this.getHour() != hour) {
                        this.renewPassenger((int)(hour % 24L));
                        this.develop();
                        this.putDT();
                    }
                    // Stops at END_TIME or when advanceTrain used less than the chunk, leaving the
                    // rest for the next call.
                    if (this.m_la[0] == END_TIME || advanced != chunk) {
                        break;
                    }
                } while (ms > done);
                this.putDT();
                result = done;
            }
        }
        return result;
    }

    public void getTimeString(ref J_String a, long t) {
        Calendar calendar = Calendar.getInstance();
        calendar.setTimeInMillis(t);
        this.getTimeString_main(ref a, calendar);
        return;
    }

    /// <summary>
    /// Shows year, month, day and hour when at least 25 columns fit, drops the hour at 23 or 24
    /// columns, and shows only year and month below that.
    /// </summary>
    public void getTimeString_main(ref J_String a, Calendar c) {
        int width = this.getTextWidth();
        if (width >= 25) {
            this.createTimeString(ref a, c.@get(Calendar.YEAR), c.@get(Calendar.MONTH), c.@get(Calendar.DAY_OF_MONTH), c.@get(Calendar.HOUR_OF_DAY));
        }
        else if (width >= 23) {
            this.createTimeString(ref a, c.@get(Calendar.YEAR), c.@get(Calendar.MONTH), c.@get(Calendar.DAY_OF_MONTH));
        }
        else {
            this.createTimeString(ref a, c.@get(Calendar.YEAR), c.@get(Calendar.MONTH));
        }
        return;
    }

    /// <summary>
    /// Draws the screen for m_iState. Nothing is drawn below state 2 or while IME input is pending.
    /// m_bPaint is set while drawing, and m_bRepaint is cleared at the end.
    /// </summary>
    public void paint(Graphics g) {
        J_String maskedPass = default(J_String);
        if (this.m_iState < 2) {
            return;
        }
        if (MainCanvas.m_b2IME != 0) {
            return;
        }
        this.m_bPaint = 1;
        int screen, fundRows;
        uint elapsed;
        // m_dwLastRefresh advances by the elapsed time, capped at getRRate. With rate 50, last
        // 1000 and now 1130 it moves to 1050. It is reset to the current time only when it trails
        // by more than 10 rates.
        if ((uint)this.getRRate() < Module1.timeGetTime() - this.m_dwLastRefresh) {
            elapsed = (uint)this.getRRate();
        }
        else {
            elapsed = Module1.timeGetTime() - this.m_dwLastRefresh;
        }
        this.m_dwLastRefresh = this.m_dwLastRefresh + elapsed;
        if (Module1.timeGetTime() - this.m_dwLastRefresh > (uint)(this.getRRate() * 10)) {
            this.m_dwLastRefresh = Module1.timeGetTime();
        }
        // The graphics stays locked for the whole pass. The shared drawing object is pointed at it
        // first, so the window classes draw into this frame.
        g.@lock();
        this.m_tug.m_g = g;
        TUW_Text.m_tug = this.m_tug;
        TUWnd.m_tug = TUW_Text.m_tug;
        this.m_tug.setFont(this.getDJFont());
        screen = this.m_iState;
        screen = screen - 2;
        switch (screen) {
            case 0: {
                TUWnd2.put(this.m_iWndBG);
                TUWnd2.put(this.m_iWndTitleBG);
                TUWnd2.put(this.m_iWndTitleMenu);
                if (this.m_iMsgWait != 0) {
                    TUWnd2.put(this.m_iWndMsg);
                }
                break;
            }
            case 1: {
                TUWnd2.put(this.m_iWndBG);
                TUWnd2.put(this.m_iWndTitleBG);
                TUWnd2.put(this.m_iWndTitleHajime);
                break;
            }
            case 2: {
                TUWnd2.put(this.m_iWndBG);
                TUWnd2.put(this.m_iWndTitleBG);
                TUWnd2.put(this.m_iWndTitleSonotaA);
                break;
            }
            case 3: {
                TUWnd2.put(this.m_iWndBG);
                TUWnd2.put(this.m_iWndTitleBG);
                // Login screen: the password is shown masked through toAsterString.
                TUWnd.setString(this.m_iWndTitleLogin, 4, new J_String(this.LoginID));
                this.toAsterString(ref maskedPass, this.LoginPass);
                TUWnd.setString(this.m_iWndTitleLogin, 5, maskedPass);
                TUWnd2.put(this.m_iWndTitleLogin);
                TUWnd.setY(this.m_iWndYesNo, this.getHeight() * 3 / 5);
                TUWnd2.put(this.m_iWndYesNo);
                if (this.m_iMsgWait != 0) {
                    TUWnd2.put(this.m_iWndMsg);
                }
                break;
            }
            case 4: {
                TUWnd2.put(this.m_iWndBG);
                TUWnd2.put(this.m_iWndTitleBG);
                TUWnd2.put(this.m_iWndTitleLogin);
                TUWnd2.put(this.m_iWndMsg);
                break;
            }
            case 5: {
                TUWnd2.put(this.m_iWndBG);
                TUWnd2.put(this.m_iWndTitleBG);
                TUWnd2.put(this.m_iWndTitleSonotaB);
                if (this.m_iMsgWait != 0) {
                    TUWnd2.put(this.m_iWndMsg);
                }
                break;
            }
            case 6:
            case 7: {
                TUWnd2.put(this.m_iWndMsg);
                break;
            }
            case 8: {
                this.m_tug.setColor(0);
                g.fillRect(0, 0, this.getWidth(), this.getHeight());
                break;
            }
            case 9: {
                // The map is redrawn unless a command, branch-point or form timetable window is
                // open while m_bRepaint is set. m_bPutMap forces the redraw.
                if (this.m_bCmd == 0 && this.m_bPointDia == 0 && this.m_bFormDia == 0 || (this.m_bRepaint == 0 || this.m_bPutMap != 0)) {
                    this.m_bPutMap = 0;
                    this.putMap(g);
                }
                // Windows are drawn back to front, so the message and yes/no windows, drawn last,
                // sit on top.
                TUWnd2.put(this.m_iWndDate);
                TUWnd2.put(this.m_iWndTime);
                if (this.m_sba[4] != 0) {
                    // Fund window rows are m_sba[4] & 3, except that a value of 4 means one row.
                    fundRows = this.m_sba[4] & 3;
                    if (this.m_sba[4] == 4) {
                        fundRows = 1;
                    }
                    TUWnd.m_iaY[this.m_iWndFund] = this.getHeight() - this.getFontSize() * 13 / 6 * fundRows;
                    TUWnd2.put(this.m_iWndFund);
                }
                if (this.m_bTrain != 0) {
                    TUWnd2.put(this.m_iWndTrainList);
                }
                if (this.m_bCmd != 0) {
                    TUWnd2.put(this.m_iWndCmd);
                    if (this.m_bCRail != 0) {
                        TUWnd2.put(this.m_iWndCRail);
                    }
                    if (this.m_bCTrain != 0) {
                        TUWnd2.put(this.m_iWndCTrain);
                    }
                    if (this.m_bCStation != 0) {
                        TUWnd2.put(this.m_iWndCStation);
                    }
                    if (this.m_bCTochi != 0) {
                        TUWnd2.put(this.m_iWndCTochi);
                    }
                    if (this.m_bCFunc != 0) {
                        TUWnd2.put(this.m_iWndCFunc);
                    }
                    if (this.m_bCFCPut != 0) {
                        TUWnd2.put(this.m_iWndCFCPut);
                    }
                    if (this.m_bCFCBalance != 0) {
                        TUWnd2.put(this.m_iWndCFCBalance);
                    }
                    if (this.m_bCFCRRate != 0) {
                        TUWnd2.put(this.m_iWndCFCRRate);
                    }
                    if (this.m_bCFCFont != 0) {
                        TUWnd2.put(this.m_iWndCFCFont);
                    }
                }
                if (this.m_bCTrain != 0) {
                    TUWnd2.put(this.m_iWndCTrain);
                }
                // Only one of the map cursor, the rail cursor and the plan preview is drawn per
                // frame, in that order of priority.
                if (this.m_bCursorM != 0) {
                    this.putCursorM(g);
                }
                else if (this.m_bCursorR != 0) {
                    this.putCursorR(g);
                }
                else if (this.m_iFY != -1) {
                    this.putPlan();
                }
                if (this.m_iArrow != -1) {
                    this.drawArrow();
                }
                if (this.m_bPointDia != 0) {
                    this.putPointDia();
                }
                if (this.m_bFormDia != 0) {
                    this.putFormDia();
                }
                if (this.m_bStation != 0) {
                    this.putStation();
                }
                if (this.m_bTrainCmd != 0) {
                    TUWnd2.put(this.m_iWndTrainCmd);
                }
                if (this.m_iTrainIdx != -1) {
                    this.putTrainState();
                    TUWnd2.put(this.m_iWndTrainState);
                    TUWnd2.put(this.m_iWndTrainStateB);
                }
                if (this.m_bBuyTrain != 0) {
                    this.putBuyTrain();
                    TUWnd2.put(this.m_iWndBuyTrain);
                }
                if (this.m_iMsgWait != 0) {
                    TUWnd2.put(this.m_iWndMsg);
                }
                if (this.m_bYesNo != 0) {
                    TUWnd.setY(this.m_iWndYesNo, this.getHeight() * 3 / 5);
                    TUWnd2.put(this.m_iWndYesNo);
                }
                break;
            }
            case 10: {
                this.putMap(g);
                TUWnd2.put(this.m_iWndDate);
                TUWnd2.put(this.m_iWndTime);
                TUWnd2.put(this.m_iWndRank);
                // The yes/no window appears only when m_la[4] is below the current fund plus
                // m_la[3].
                if (this.m_la[4] < this.m_la[1] + this.m_la[3]) {
                    TUWnd.setY(this.m_iWndYesNo, this.getHeight() / 2 + this.m_fontM.getHeight() * 6 / 2);
                    TUWnd2.put(this.m_iWndYesNo);
                }
                break;
            }
            case 11: {
                TUWnd2.put(this.m_iWndEntryMain);
                TUWnd2.put(this.m_iWndEntryCmd);
                break;
            }
            case 12: {
                this.putMap(g);
                TUWnd2.put(this.m_iWndDate);
                TUWnd2.put(this.m_iWndTime);
                TUWnd2.put(this.m_iWndRank);
                break;
            }
            case 13: {
                TUWnd2.put(this.m_iWndRankResultMain);
                TUWnd2.put(this.m_iWndRankResultCmd);
                break;
            }
        }
        g.unlock(1);
        this.m_bRepaint = 0;
        this.m_bPaint = 0;
        return;
    }

    /// <summary>
    /// Upward pixel row of a cell using the scroll rounded down to whole cells, unlike getSYfromMY,
    /// which keeps the scroll's fraction of a cell.
    /// </summary>
    public int getCursorY(int y) {
        return (y - this.m_swa[5] / 64) * this.m_iBlockSize + this.getHeight() / 2;
    }

    public int getCursorX(int x) {
        return (x - this.m_swa[6] / 64) * this.m_iBlockSize + this.getWidth() / 2;
    }

    /// <summary>
    /// Price to take a cell. Owned land and rail are free. Type 3 costs land value plus 100,
    /// buildings cost land value plus 2^level * (level + 2) * 200 (8,000 extra at level 3), and
    /// other cells cost land value.
    /// </summary>
    public int getPrice(int my, int mx) {
        int typ = this.getMapTyp(my, mx);
        int price;
        int landValue = this.getLandValue(my, mx);
        if (typ == 0) {
            price = 0;
        }
        else if (typ == 4) {
            price = 0;
        }
        else if (typ == 3) {
            price = landValue + 100;
        }
        else if (typ >= 9 && typ <= 20) {
            typ = typ - 9;
            price = landValue + this.pow_2(typ) * (typ + 2) * 200;
        }
        else if (typ >= 21 && typ <= 32) {
            typ = typ - 21;
            price = landValue + this.pow_2(typ) * (typ + 2) * 200;
        }
        else {
            price = landValue;
        }
        return price;
    }

    /// <summary>
    /// Walks every cell of the rectangle from (y, x) to (w, v) inclusive, in either direction, and
    /// sums a cost into m_sqwCost. With s &gt;= -1, buyable cells count at full price, and for s
    /// &gt;= 0 they also become type s. With s &lt; -1, only type-0 cells count, at land value, and
    /// s = -3 turns them into type 1. In 3D the cells are flagged in m_sbaSelectRegion after it is
    /// cleared; in 2D they are outlined in 6710886.
    /// </summary>
    public void selectRegion(int y, int x, int w, int v, int s) {
        if (this.m_sba[6] == 1) {
            for (int k = 0; k < 57600; k++) {
                this.m_sbaSelectRegion[k] = 0;
            }
        }
        this.m_sqwCost = 0L;
        this.m_tug.setColor(6710886);
        int my = y;
        while (true) {
            int mx = x;
            while (true) {
                if (s >= -1) {
                    if (this.isBuyLand(my, mx) != 0) {
                        if (this.m_sba[6] == 1) {
                            this.m_sbaSelectRegion[my * 240 + mx] = 1;
                        }
                        else {
                            m_tug.m_g.drawRect(this.getSXfromMX(mx), this.getPYfromMY(my) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
                        }
                        this.m_sqwCost = this.m_sqwCost + this.getPrice(my, mx);
                        if (s >= 0) {
                            this.setMapTyp(my, mx, s);
                        }
                    }
                }
                else if (this.getMapTyp(my, mx) == 0) {
                    if (this.m_sba[6] == 1) {
                        this.m_sbaSelectRegion[my * 240 + mx] = 1;
                    }
                    else {
                        m_tug.m_g.drawRect(this.getSXfromMX(mx), this.getPYfromMY(my) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
                    }
                    this.m_sqwCost = this.m_sqwCost + this.getLandValue(my, mx);
                    if (s == -3) {
                        this.setMapTyp(my, mx, 1);
                    }
                }
                // Steps by the sign of the span, so the end column is reached exactly; a zero span
                // stops after the first cell.
                if (mx == v) {
                    break;
                }
                mx = mx + this.getSign(v - x);
            }
            if (my == w) {
                break;
            }
            my = my + this.getSign(w - y);
        }
    }

    /// <summary>
    /// Owned land, rail and station cells cannot be bought; every other type reports 1.
    /// </summary>
    public byte isBuyLand(int y, int x) {
        byte result;
        int typ = this.getMapTyp(y, x);
        if (typ == 0) {
            result = 0;
        }
        else if (typ == 4) {
            result = 0;
        }
        else if (typ == 8) {
            result = 0;
        }
        else {
            result = 1;
        }
        return result;
    }

    public byte isPlugin(int n) {
        return 1;
    }

    /// <summary>
    /// Renders the 3D view. It clears colour and depth (16640 is GL_COLOR_BUFFER_BIT |
    /// GL_DEPTH_BUFFER_BIT) and sets a parallel view sized by zoom and aspect. The camera looks at
    /// the 3D cursor point (the 1600-per-cell value divided by 25 gives rail units) from 1000 units
    /// back on both axes and 815 up. Only objects within viewMax / 64 cells of the cursor cell are
    /// drawn.
    /// </summary>
    public unsafe void putMap3D() {
        Graphics3D g3d = this.m_tug.m_g3;
        Module1.wglMakeCurrent(this.m_gl.m_hDC, Module1.g_hRC);
        Module1.glClear(16640u);
        Module1.glLoadIdentity();
        int viewH = this.m_swa[0] * 128;
        int viewW = this.m_swa[0] * 128;
        if (this.getWidth() < this.getHeight()) {
            viewH = viewH * this.getHeight() / this.getWidth();
        }
        else {
            viewW = viewW * this.getWidth() / this.getHeight();
        }
        g3d.setParallelView(viewW, viewH);
        Vector3D eye = new Vector3D(this.m_sdwa[13] / 25 - 1000, this.m_sdwa[12] / 25 - 1000, 815f);
        Vector3D target = new Vector3D(this.m_sdwa[13] / 25, this.m_sdwa[12] / 25, 0f);
        Vector3D up = new Vector3D(0f, 0f, 1f);
        this.m_trans.lookAt(eye, target, up);
        g3d.setTransform(this.m_trans);
        Light ambient = new Light();
        ambient.setMode(Light.AMBIENT);
        ambient.setColor(WHITE);
        ambient.setIntensity(4f);
        g3d.addLight(ambient, null);
        // fromNoon is the ms left until noon. daylight = 9 h - |fromNoon| is positive from 03:00
        // to 21:00, and the sun is added once it exceeds an hour. At noon the intensity is 0.82 -
        // 1/11, about 0.73, falling toward 0 at 04:00 and 20:00. The light's x part follows the
        // hours from noon.
        int fromNoon = (int)(this.m_la[0] % 86400000L);
        fromNoon = 43200000 - fromNoon;
        int daylight = 32400000 - this.abs(fromNoon);
        if (daylight > 3600000) {
            Light sun = new Light();
            sun.setMode(Light.DIRECTIONAL);
            sun.setColor(WHITE);
            sun.setIntensity((float)(0.8199999928474426 - 3.24e+07 / (float)daylight / 11d));
            sun.setVector(new Vector3D((float)(-(float)fromNoon / 1000d / 60d / 60d), 2f, -3f));
            g3d.addLight(sun, null);
        }
        g3d.renderObject3D(this.m_prSea, null);
        int viewMax;
        if (viewH > viewW) {
            viewMax = viewH;
        }
        else {
            viewMax = viewW;
        }
        int range = viewMax / 64;
        int minY = this.m_swa[1] - range;
        int minX = this.m_swa[2] - range;
        int maxY = this.m_swa[1] + range;
        int maxX = this.m_swa[2] + range;
        // Ground is 30 by 30 tiles of 8 cells each, and a tile is drawn when its span overlaps the
        // visible range; gy * 240 / 8 is gy * 30.
        for (int gy = 0; gy < 30; gy++) {
            for (int gx = 0; gx < 30; gx++) {
                if (gy * 8 + 7 < minY || gy * 8 > maxY || gx * 8 + 7 < minX || gx * 8 > maxX) {
                    continue;
                }
                int tile = gy * 240 / 8 + gx;
                g3d.renderObject3D(this.m_praGround[tile], null);
            }
        }
        for (int my = 0; my < 240; my++) {
            for (int mx = 0; mx < 240; mx++) {
                if (my < minY || my > maxY || mx < minX || mx > maxX) {
                    continue;
                }
                int typ = this.getMapTyp(my, mx);
                // Building models are indexed by type - 9 and placed at the cell centre.
                if (typ < 9 || typ > 32) {
                    continue;
                }
                Transform buildingTrans = new Transform();
                buildingTrans.translate(mx * 64 + 32, my * 64 + 32, 0f);
                g3d.renderObject3D(this.m_graBuilding[typ - 9], buildingTrans);
            }
        }
        for (int k = 0; k < StBuild.size(); k++) {
            if (StBuild.isValid(k) == 0) {
                continue;
            }
            if (StBuild.m_my[k] < minY || StBuild.m_my[k] > maxY || StBuild.m_mx[k] < minX || StBuild.m_mx[k] > maxX) {
                continue;
            }
            Transform platformTrans = new Transform();
            platformTrans.translate(StBuild.m_mx[k] * 64 + 32, StBuild.m_my[k] * 64 + 32, 0f);
            g3d.renderObject3D(this.m_prPlatform, platformTrans);
        }
        for (int t = 0; t < Train.size(); t++) {
            if (Train.isArrange(t) == 0) {
                continue;
            }
            if (Train.getMY(t, 0) < minY || Train.getMY(t, 0) > maxY || Train.getMX(t, 0) < minX || Train.getMX(t, 0) > maxX) {
                continue;
            }
            // Trains share one primitive, so each train is recoloured just before it is drawn.
            this.setPrimitiveTrainClr(Train.m_Clr[t]);
            Transform trainTrans = new Transform();
            trainTrans.translate(Train.getRCX(t), Train.getRCY(t), 0f);
            trainTrans.rotate(0f, 0f, 1f, TUJLib.getAngle360(Train.getVector(t)));
            g3d.renderObject3D(this.m_prTrain, trainTrans);
        }
        // Plan preview: m_iFT 0 draws the rail between putRail's stored endpoints by stretching
        // the 64-unit rail model; any other value draws the flagged region cells.
        if (this.m_iFY != -1) {
            if (this.m_iFT == 0) {
                int planFY = this.m_iPutRailFY;
                int planFX = this.m_iPutRailFX;
                int planTY = this.m_iPutRailTY;
                int planTX = this.m_iPutRailTX;
                Transform planTrans = new Transform();
                planTrans.translate((planFX + planTX) / 2, (planFY + planTY) / 2, 0f);
                planTrans.rotate(0f, 0f, 1f, TUJLib.getAngle(planFY, planFX, planTY, planTX));
                int planLength = TUJLib.getLength(planFY, planFX, planTY, planTX);
                planTrans.scale((float)((float)planLength / 64d), 1f, 1f);
                g3d.renderObject3D(this.m_prRail, planTrans);
            }
            else {
                for (int my = 0; my < 240; my++) {
                    if (my < minY) {
                        continue;
                    }
                    if (my > maxY) {
                        break;
                    }
                    for (int mx = 0; mx < 240; mx++) {
                        if (mx < minX) {
                            continue;
                        }
                        if (mx > maxX) {
                            break;
                        }
                        if (this.m_sbaSelectRegion[my * 240 + mx] == 0) {
                            continue;
                        }
                        Transform regionTrans = new Transform();
                        regionTrans.translate(this.getRXfromMX(mx), this.getRYfromMY(my), 0f);
                        g3d.renderObject3D(this.m_prSelectRegion, regionTrans);
                    }
                }
            }
        }
        for (int k = 0; k < Rail.size(); k++) {
            if (Rail.isValid(k) == 0) {
                continue;
            }
            int fy = Rail.m_iFY[k];
            int fx = Rail.m_iFX[k];
            int ty = Rail.m_iTY[k];
            int tx = Rail.m_iTX[k];
            Transform railTrans = new Transform();
            railTrans.translate((fx + tx) / 2, (fy + ty) / 2, 0f);
            railTrans.rotate(0f, 0f, 1f, TUJLib.getAngle(fy, fx, ty, tx));
            int railLength = TUJLib.getLength(fy, fx, ty, tx);
            railTrans.scale((float)((float)railLength / 64d), 1f, 1f);
            g3d.renderObject3D(this.m_prRail, railTrans);
        }
        // The direction arrow takes the cursor's place. With neither an arrow nor a train lock,
        // the pointer and the cell frame are drawn.
        if (this.m_iArrow != -1) {
            Transform arrowTrans = new Transform();
            arrowTrans.translate(this.getRXfromMX(this.m_swa[2]), this.getRYfromMY(this.m_swa[1]), 0f);
            arrowTrans.rotate(0f, 0f, 1f, this.m_iArrow * 360 / 16);
            g3d.renderObject3D(this.m_prArrow, arrowTrans);
        }
        else if (this.m_bTrainLock == 0) {
            this.set3dCursor();
            g3d.renderObject3D(this.m_prCursorP, null);
            g3d.renderObject3D(this.m_prCursorW, null);
        }
        g3d.flushBuffer();
        return;
    }

    /// <summary>
    /// Rewrites the cursor vertices in place. The pointer triangle has its tip on the ground at the
    /// 3D point and its top 120 units up. The 24 frame vertices form pairs that trace three nested
    /// squares, spanning -7..70, -4..67 and -1..64 around the cell corner (rx, ry).
    /// </summary>
    public void set3dCursor() {
        int[] vertex = this.m_prCursorP.getVertexArray();
        vertex[0] = this.m_sdwa[13] / 25;
        vertex[1] = this.m_sdwa[12] / 25;
        vertex[2] = 0;
        vertex[3] = this.m_sdwa[13] / 25 + 20;
        vertex[4] = this.m_sdwa[12] / 25 - 20;
        vertex[5] = 120;
        vertex[6] = this.m_sdwa[13] / 25 - 20;
        vertex[7] = this.m_sdwa[12] / 25 + 20;
        vertex[8] = 120;
        int ry = this.m_swa[1] * 64;
        int rx = this.m_swa[2] * 64;
        vertex = this.m_prCursorW.getVertexArray();
        vertex[0] = rx - 7;
        vertex[1] = ry - 7;
        vertex[2] = 1;
        vertex[3] = rx + 70;
        vertex[4] = ry - 7;
        vertex[5] = 1;
        vertex[6] = rx + 70;
        vertex[7] = ry - 7;
        vertex[8] = 1;
        vertex[9] = rx + 70;
        vertex[10] = ry + 70;
        vertex[11] = 1;
        vertex[12] = rx + 70;
        vertex[13] = ry + 70;
        vertex[14] = 1;
        vertex[15] = rx - 7;
        vertex[16] = ry + 70;
        vertex[17] = 1;
        vertex[18] = rx - 7;
        vertex[19] = ry + 70;
        vertex[20] = 1;
        vertex[21] = rx - 7;
        vertex[22] = ry - 7;
        vertex[23] = 1;
        vertex[24] = rx - 4;
        vertex[25] = ry - 4;
        vertex[26] = 1;
        vertex[27] = rx + 67;
        vertex[28] = ry - 4;
        vertex[29] = 1;
        vertex[30] = rx + 67;
        vertex[31] = ry - 4;
        vertex[32] = 1;
        vertex[33] = rx + 67;
        vertex[34] = ry + 67;
        vertex[35] = 1;
        vertex[36] = rx + 67;
        vertex[37] = ry + 67;
        vertex[38] = 1;
        vertex[39] = rx - 4;
        vertex[40] = ry + 67;
        vertex[41] = 1;
        vertex[42] = rx - 4;
        vertex[43] = ry + 67;
        vertex[44] = 1;
        vertex[45] = rx - 4;
        vertex[46] = ry - 4;
        vertex[47] = 1;
        vertex[48] = rx - 1;
        vertex[49] = ry - 1;
        vertex[50] = 1;
        vertex[51] = rx + 64;
        vertex[52] = ry - 1;
        vertex[53] = 1;
        vertex[54] = rx + 64;
        vertex[55] = ry - 1;
        vertex[56] = 1;
        vertex[57] = rx + 64;
        vertex[58] = ry + 64;
        vertex[59] = 1;
        vertex[60] = rx + 64;
        vertex[61] = ry + 64;
        vertex[62] = 1;
        vertex[63] = rx - 1;
        vertex[64] = ry + 64;
        vertex[65] = 1;
        vertex[66] = rx - 1;
        vertex[67] = ry + 64;
        vertex[68] = 1;
        vertex[69] = rx - 1;
        vertex[70] = ry - 1;
        vertex[71] = 1;
        return;
    }

    public unsafe void putMsg(sbyte* s, int t) {
        J_String text = new J_String(s);
        J_String copy = new J_String(text);
        this.putMsg(copy, t);
        return;
    }

    /// <summary>
    /// Shows s in the message window; m_iMsgWait = t keeps it up until a handler clears it.
    /// </summary>
    public void putMsg(J_String s, int t) {
        J_String text = new J_String(s);
        TUWnd.setString(this.m_iWndMsg, 0, text);
        this.m_iMsgWait = t;
        return;
    }

    /// <summary>
    /// Preview only: extendRail with s = 0 computes m_sqwCost and draws the route.
    /// </summary>
    public void putPlan() {
        this.extendRail(TUJLib.getAngle360(this.m_swa[3] - this.m_iFY, this.m_swa[4] - this.m_iFX), 0);
        return;
    }

    /// <summary>
    /// The 144 slots are drawn in two rows of 72, so a span from the first half into the second is
    /// split. For example, 70..75 becomes 70..71 and 72..75, and the second piece is drawn as 0..3
    /// on the second row.
    /// </summary>
    public void putDiaData_plan(int y, int x, int f, int t) {
        if (f < 72 && t >= 72) {
            this.putDiaData_plan_main(y, x, f, 71);
            this.putDiaData_plan_main(y, x, 72, t);
        }
        else {
            this.putDiaData_plan_main(y, x, f, t);
        }
        return;
    }

    /// <summary>
    /// Second-half slots shift left by 72 and down by 10 timetable rows. The bar is inset one pixel
    /// and is three rows high.
    /// </summary>
    public void putDiaData_plan_main(int y, int x, int f, int t) {
        if (f >= 72) {
            f = f - 72;
            t = t - 72;
            y = y + this.m_iDiaSizeY * 10;
        }
        this.m_tug.m_g.fillRect(x + f * this.m_iDiaSizeX + 1, y + 1, this.m_iDiaSizeX * (t - f + 1) - 2, this.m_iDiaSizeY * 3 - 2);
        return;
    }

    /// <summary>
    /// Grid for both halves: top and bottom lines four rows apart, a vertical line every 3 slots,
    /// and a doubled line every 12 slots.
    /// </summary>
    public void putDiaGraduation() {
        int left = TUWnd.m_iaX[this.m_iWndDiaM] + this.m_iDiaSizeX * 3;
        this.m_tug.setColor(WHITE);
        for (int half = 0; half < 2; half++) {
            int top = TUWnd.m_iaY[this.m_iWndDiaM] + this.getFontSize() + this.m_iDiaSizeY + this.m_iDiaSizeY * half * 10;
            for (int dy = 0; dy <= this.m_iDiaSizeY * 4; dy = dy + this.m_iDiaSizeY * 4) {
                m_tug.m_g.drawLine(left, top + dy, left + this.m_iDiaSizeX * 72, top + dy);
            }
            for (int dx = 0; dx <= this.m_iDiaSizeX * 72; dx = dx + this.m_iDiaSizeX * 3) {
                m_tug.m_g.drawLine(left + dx, top, left + dx, top + this.m_iDiaSizeY * 4);
                if (dx % (this.m_iDiaSizeX * 3 * 4) == 0) {
                    m_tug.m_g.drawLine(left + dx + 1, top, left + dx + 1, top + this.m_iDiaSizeY * 4);
                }
            }
        }
        return;
    }

    /// <summary>
    /// The timetable window uses the small font; the normal font is restored before the grid is
    /// drawn.
    /// </summary>
    public void putDiaMain() {
        this.m_tug.setFont(this.m_fontS);
        TUWnd2.put(this.m_iWndDiaM);
        this.m_tug.setFont(this.getDJFont());
        this.putDiaGraduation();
        return;
    }

    /// <summary>
    /// Each branch point keeps 18 bytes, one bit per 10-minute slot, which are expanded to 144
    /// entries before drawing.
    /// </summary>
    public void putPointDia() {
        this.putDiaMain();
        this.putDiaData(this.toASBFromABit(Bunki.m_sbaDia, this.searchPointIndexM() * 18, 18), 0);
        if (this.m_bPointCmd != 0) {
            TUWnd2.put(this.m_iWndPointCmd);
        }
        return;
    }

    /// <summary>
    /// Each form keeps 144 bytes in Form.m_DD, passed with the form's offset.
    /// </summary>
    public void putFormDia() {
        this.putDiaMain();
        this.putDiaData(Form.m_DD, this.searchFormIndex() * 144);
        this.putStationState(this.m_iWndStationNameS);
        if (this.m_bFormCmd != 0) {
            TUWnd2.put(this.m_iWndFormCmd);
            TUWnd2.put(this.m_iWndStationNameS);
            TUWnd2.put(this.m_iWndStationState);
        }
        return;
    }

    public void putStation() {
        this.putStationState(this.m_iWndStationName);
        TUWnd2.put(this.m_iWndStationName);
        TUWnd2.put(this.m_iWndStationState);
        TUWnd2.put(this.m_iWndStationCmd);
        return;
    }

    public byte isScreen(int y, int x) {
        byte result;
        if (y < 0) {
            result = 0;
        }
        else if (y >= this.getHeight()) {
            result = 0;
        }
        else if (x < 0) {
            result = 0;
        }
        else if (x >= this.getWidth()) {
            result = 0;
        }
        else {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// In 2D the rail is drawn at once. In 3D only the endpoints are recorded, for putMap3D to
    /// render.
    /// </summary>
    public void putRail(int fy, int fx, int ty, int tx, int c) {
        if (this.m_sba[6] == 0) {
            this.putRail2D(fy, fx, ty, tx, c);
        }
        else {
            this.m_bPutRail3D = 1;
            this.m_iPutRailFY = fy;
            this.m_iPutRailFX = fx;
            this.m_iPutRailTY = ty;
            this.m_iPutRailTX = tx;
        }
        return;
    }

    /// <summary>
    /// Draws a thick line in colour c and a thinner black line over it, giving an outlined rail. A
    /// 24 px block gives widths 8 and 4, and small blocks get at least 5 and 2.
    /// </summary>
    public void putRail2D(int fy, int fx, int ty, int tx, int c) {
        fy = this.getPYfromRY(fy);
        fx = this.getSXfromRX(fx);
        ty = this.getPYfromRY(ty);
        tx = this.getSXfromRX(tx);
        int width = this.m_iBlockSize / 3;
        this.m_tug.setColor(c);
        int inner, outer;
        if (5 > width) {
            outer = 5;
        }
        else {
            outer = width;
        }
        this.m_tug.drawLineD(fx, fy, tx, ty, outer);
        this.m_tug.setColor(0);
        if (2 > width / 2) {
            inner = 2;
        }
        else {
            inner = width / 2;
        }
        this.m_tug.drawLineD(fx, fy, tx, ty, inner);
        return;
    }

    public void putRail3D(int fy, int fx, int ty, int tx, int c) {
        return;
    }

    /// <summary>
    /// Centres the view on the locked train. Its rail position times 25 gives the 3D point, the 2D
    /// scroll takes the rail position directly, and the cell is the 3D point / 1600.
    /// </summary>
    public void setCursorTrain() {
        this.m_sdwa[12] = Train.getRCY(this.m_iTrainIdx) * 25;
        this.m_sdwa[13] = Train.getRCX(this.m_iTrainIdx) * 25;
        this.m_swa[5] = (short)Train.getRCY(this.m_iTrainIdx);
        this.m_swa[6] = (short)Train.getRCX(this.m_iTrainIdx);
        this.m_swa[1] = (short)(this.m_sdwa[12] / 1600);
        this.m_swa[2] = (short)(this.m_sdwa[13] / 1600);
        return;
    }

    /// <summary>
    /// Rebuilds the index layer from the loaded objects: building cells first, then station cells,
    /// then each rail cell gets what Form.searchIndex returns for it.
    /// </summary>
    public void setMapIdxAll() {
        for (int k = 0; k < Building.size(); k++) {
            if (Building.isValid(k) != 0) {
                this.setMapIdx(Building.m_my[k], Building.m_mx[k], k);
            }
        }
        for (int k = 0; k < StBuild.size(); k++) {
            if (StBuild.isValid(k) != 0) {
                this.setMapIdx(StBuild.m_my[k], StBuild.m_mx[k], k);
            }
        }
        for (int my = 0; my < 240; my++) {
            for (int mx = 0; mx < 240; mx++) {
                int typ = this.getMapTyp(my, mx);
                if (typ == 4) {
                    this.setMapIdx(my, mx, Form.searchIndex(my, mx));
                }
            }
        }
        return;
    }

    /// <summary>
    /// Reads bytes until a zero byte or 4096 bytes and returns how many came before the zero. A
    /// read failure ends the loop with the count so far.
    /// </summary>
    public int readDIS(DataInputStream dis, J_String s) {
        sbyte[] buffer = new sbyte[4096];
        int length = 0;
        try {
            for (; length < buffer.Length; length++) {
                buffer[length] = dis.readByte();
                if (buffer[length] == 0) {
                    break;
                }
            }
        }
        catch (Exception) {
        }
        return length;
    }

    /// <summary>
    /// Fills v in order. A read failure stops silently and leaves the remaining entries as they
    /// were.
    /// </summary>
    public void readDIS(DataInputStream dis, long[] v) {
        try {
            for (int k = 0; k < v.Length; k++) {
                v[k] = dis.readLong();
            }
        }
        catch (Exception) {
        }
        return;
    }

    public void readDIS(DataInputStream dis, int[] v) {
        try {
            for (int k = 0; k < v.Length; k++) {
                v[k] = dis.readInt();
            }
        }
        catch (Exception) {
        }
        return;
    }

    public void readDIS(DataInputStream dis, short[] v) {
        try {
            for (int k = 0; k < v.Length; k++) {
                v[k] = dis.readShort();
            }
        }
        catch (Exception) {
        }
        return;
    }

    public void readDIS(DataInputStream dis, sbyte[] v) {
        try {
            for (int k = 0; k < v.Length; k++) {
                v[k] = dis.readByte();
            }
        }
        catch (Exception) {
        }
        return;
    }

    /// <summary>
    /// Reads a length prefix in bytes, as writeDOSAry writes it, allocates a new array when the
    /// element count differs, and fills it. The caller must keep the returned array.
    /// </summary>
    public long[] readDISAry(DataInputStream dis, long[] v) {
        int size = dis.readInt();
        if (size / 8 != v.Length) {
            v = new long[(size / 8)];
        }
        this.readDIS(dis, v);
        return v;
    }

    public int[] readDISAry(DataInputStream dis, int[] v) {
        int size = dis.readInt();
        if (size / 4 != v.Length) {
            v = new int[size / 4];
        }
        this.readDIS(dis, v);
        return v;
    }

    public short[] readDISAry(DataInputStream dis, short[] v) {
        int size = dis.readInt();
        if (size / 2 != v.Length) {
            v = new short[size / 2];
        }
        this.readDIS(dis, v);
        return v;
    }

    public sbyte[] readDISAry(DataInputStream dis, sbyte[] v) {
        int size = dis.readInt();
        if (size != v.Length) {
            v = new sbyte[size];
        }
        this.readDIS(dis, v);
        return v;
    }

    /// <summary>
    /// Removes the branch points and rail at the cursor cell and passes Rail.remove's result to
    /// Train.setNonPlacement_Rail. The cell then returns to owned land for 100, and the game
    /// autosaves.
    /// </summary>
    public void removeRail() {
        Bunki.removeM(this.m_swa[1], this.m_swa[2]);
        Train.setNonPlacement_Rail(Rail.remove(this.m_swa[1], this.m_swa[2]));
        this.setMapTyp(this.m_swa[1], this.m_swa[2], 0);
        this.addFund(-100L);
        this.saveAuto();
        return;
    }

    /// <summary>
    /// The cell returns to plain rail (type 4, index -1) for 1000.
    /// </summary>
    public void removeForm() {
        Station.removeForm(this.m_swa[1], this.m_swa[2]);
        this.setMapTyp(this.m_swa[1], this.m_swa[2], 4, -1);
        this.addFund(-1000L);
        return;
    }

    /// <summary>
    /// The cell returns to owned land for 1000.
    /// </summary>
    public void removeStBuild() {
        Station.removeStBuild(this.m_swa[1], this.m_swa[2]);
        this.setMapTyp(this.m_swa[1], this.m_swa[2], 0);
        this.addFund(-1000L);
        return;
    }

    /// <summary>
    /// Hourly decay for each building cell. Intake drops by intake / 64 + 4, floored at 0. A
    /// positive outflow drops by outflow / 8 + 8, floored by addBuildingOut. When nt is 0, a
    /// building with no positive outflow may revert to type 1, with odds of -outflow in 30000.
    /// </summary>
    public void renewPassenger(int nt) {
        for (int my = 0; my < 240; my++) {
            for (int mx = 0; mx < 240; mx++) {
                int typ = this.getMapTyp(my, mx);
                int level = -1;
                if (typ >= 9 && typ <= 20) {
                    level = typ - 9;
                }
                if (typ >= 21 && typ <= 32) {
                    level = typ - 21;
                }
                if (level == -1) {
                    continue;
                }
                this.addBuildingIn(my, mx, -this.getBuildingIn(my, mx) / 64 - 4);
                if (this.getBuildingIn(my, mx) < 0) {
                    this.setBuildingIn(my, mx, 0);
                }
                if (this.getBuildingOut(my, mx) > 0) {
                    this.addBuildingOut(my, mx, -this.getBuildingOut(my, mx) / 8 - 8);
                }
                else if (nt == 0 && this.RND_get(30000) < -this.getBuildingOut(my, mx)) {
                    this.setMapTyp(my, mx, 1);
                }
            }
        }
        return;
    }

    /// <summary>
    /// Saves through saveGame(2, 0) when m_sba[5] enables it and the clock differs from m_lSaveDT.
    /// Returns 1 when it saved.
    /// </summary>
    public byte saveAuto() {
        byte result;
        if (this.m_sba[5] == 0) {
            result = 0;
        }
        else if (this.m_lSaveDT == this.m_la[0]) {
            result = 0;
        }
        else {
            this.saveGame(2, 0);
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Sends the request, reads up to 1024 bytes of the reply, and closes the stream and then the
    /// connection.
    /// </summary>
    public void saveGameNet_read_close(HttpConnection hc) {
        hc.connect();
        sbyte[] buffer = new sbyte[1024];
        InputStream input = hc.openInputStream();
        input.read(buffer);
        input.close();
        hc.close();
        return;
    }

    /// <summary>
    /// Reads one record in SPWrite's order: a zero-terminated name, then the typed arrays whose
    /// fields in mtp are non-null, each with its size prefix. Returns the name length plus its
    /// terminator plus mtp.size() + 4.
    /// </summary>
    public int SPRead(DataInputStream dis, MTP mtp) {
        J_String name = null;
        int count = this.readDIS(dis, name) + 1;
        if (mtp.sb != null) {
            mtp.sb = this.readDISAry(dis, mtp.sb);
        }
        if (mtp.sw != null) {
            mtp.sw = this.readDISAry(dis, mtp.sw);
        }
        if (mtp.sdw != null) {
            mtp.sdw = this.readDISAry(dis, mtp.sdw);
        }
        if (mtp.sqw != null) {
            mtp.sqw = this.readDISAry(dis, mtp.sqw);
        }
        int total = count + mtp.size() + 4;
        return total;
    }

    /// <summary>
    /// Writes the name with a zero terminator, then each non-null typed array with its byte-length
    /// prefix. SPRead expects the same order and the same non-null fields. A write failure is
    /// swallowed.
    /// </summary>
    public void SPWrite(DataOutputStream dos, MTP mtp) {
        try {
            this.writeDOS(dos, mtp.m_sName);
            if (mtp.sb != null) {
                this.writeDOSAry(dos, mtp.sb);
            }
            if (mtp.sw != null) {
                this.writeDOSAry(dos, mtp.sw);
            }
            if (mtp.sdw != null) {
                this.writeDOSAry(dos, mtp.sdw);
            }
            if (mtp.sqw != null) {
                this.writeDOSAry(dos, mtp.sqw);
            }
        }
        catch (Exception) {
        }
        return;
    }

    /// <summary>
    /// Installs loaded arrays into their owners by fixed position: slot k of mtpa feeds the same
    /// field every time, so the code that fills mtpa and this list must change together.
    /// </summary>
    public void setSaveAry(MTP[] mtpa) {
        this.m_sba = mtpa[0].sb;
        this.m_swa = mtpa[1].sw;
        this.m_sdwa = mtpa[2].sdw;
        this.m_la = mtpa[3].sqw;
        this.m_sbaMapTyp = mtpa[4].sb;
        this.m_sbaMapVal = mtpa[5].sb;
        Bunki.m_sbaDia = mtpa[6].sb;
        Bunki.m_y = mtpa[7].sw;
        Bunki.m_x = mtpa[8].sw;
        Bunki.m_my = mtpa[9].sw;
        Bunki.m_mx = mtpa[10].sw;
        this.RndMap = mtpa[11].sdw;
        Station.m_Y = mtpa[12].sw;
        Station.m_X = mtpa[13].sw;
        Station.m_PDH = mtpa[14].sdw;
        Station.m_PDO = mtpa[15].sdw;
        Station.m_PLM = mtpa[16].sdw;
        Station.m_PTM = mtpa[17].sdw;
        Station.m_aSS = mtpa[18].sb;
        Station.m_sName = mtpa[19].sb;
        Train.m_n = mtpa[20].sw;
        Train.m_aRN = mtpa[21].sw;
        Train.m_aRP = mtpa[22].sqw;
        Train.m_NF = mtpa[23].sw;
        Train.m_NP = mtpa[24].sqw;
        Train.m_aPaH = mtpa[25].sw;
        Train.m_aPaO = mtpa[26].sw;
        Train.m_SP = mtpa[27].sdw;
        Train.m_Typ = mtpa[28].sb;
        Train.m_Clr = mtpa[29].sdw;
        Train.m_IncomeD = mtpa[30].sqw;
        Train.m_IncomeM = mtpa[31].sqw;
        Train.m_IncomeY = mtpa[32].sqw;
        Train.m_aMY = mtpa[33].sdw;
        Train.m_aMX = mtpa[34].sdw;
        Train.m_aRY = mtpa[35].sdw;
        Train.m_aRX = mtpa[36].sdw;
        this.BuyTrainClr = mtpa[37].sdw;
        Rail.m_iFY = mtpa[38].sw;
        Rail.m_iFX = mtpa[39].sw;
        Rail.m_iTY = mtpa[40].sw;
        Rail.m_iTX = mtpa[41].sw;
        Form.m_st = mtpa[42].sw;
        Form.m_rail = mtpa[43].sw;
        Form.m_rp = mtpa[44].sqw;
        Form.m_DD = mtpa[45].sb;
        Form.m_my = mtpa[46].sw;
        Form.m_mx = mtpa[47].sw;
        StBuild.m_st = mtpa[48].sw;
        StBuild.m_my = mtpa[49].sw;
        StBuild.m_mx = mtpa[50].sw;
        Building.m_type = mtpa[51].sb;
        Building.m_my = mtpa[52].sw;
        Building.m_mx = mtpa[53].sw;
        Building.m_in = mtpa[54].sb;
        Building.m_out = mtpa[55].sb;
        return;
    }

    /// <summary>
    /// Boards passengers into the next free slot of train n at the station Train.searchStIndex
    /// gives. Capacity is (255 - getTakeP(n)) &lt;&lt; 4, counted in sixteenths of a passenger, for
    /// example 3,200 for getTakeP 55, and both kinds are stored &gt;&gt; 4 at the end. The search
    /// walks the same Manhattan rings as trainGetOff_main and tries each cell for both kinds.
    /// </summary>
    public void takeTrain(int n) {
        int slot = Train.searchTakeIndex(n);
        if (slot == -1) {
            return;
        }
        int capacity = 255 - Train.getTakeP(n) << 4;
        slot = slot + n * 16;
        int station = Train.searchStIndex(n);
        if (station == -1) {
            return;
        }
        int sy = Station.m_Y[station];
        int sx = Station.m_X[station];
        Station.m_aSS[slot] = (sbyte)station;
        int takenO = 0;
        int takenH = 0;
        for (int radius = 1; radius < 16; radius++) {
            for (int dy = -radius; dy <= radius; dy++) {
                int dx = this.abs(dy) - radius;
                int offer = this.takeTrain_main(sy + dy, sx + dx, radius, 0);
                // When a cell offers more than the room left, only the room is taken and the row
                // ends. Later rows then find no room, so the totals stay at capacity.
                int room = capacity - takenO - takenH;
                if (room < offer) {
                    takenH = takenH + room;
                    break;
                }
                takenH = takenH + offer;
                offer = this.takeTrain_main(sy + dy, sx + dx, radius, 1);
                room = capacity - takenO - takenH;
                if (room < offer) {
                    takenO = takenO + room;
                    break;
                }
                takenO = takenO + offer;
                if (dx == 0) {
                    continue;
                }
                offer = this.takeTrain_main(sy + dy, sx - dx, radius, 0);
                room = capacity - takenO - takenH;
                if (room < offer) {
                    takenH = takenH + room;
                    break;
                }
                takenH = takenH + offer;
                offer = this.takeTrain_main(sy + dy, sx - dx, radius, 1);
                room = capacity - takenO - takenH;
                if (room < offer) {
                    takenO = takenO + room;
                    break;
                }
                takenO = takenO + offer;
            }
        }
        Train.m_aPaH[slot] = (short)(takenH >> 4);
        Train.m_aPaO[slot] = (short)(takenO >> 4);
    }

    /// <summary>
    /// String bytes followed by a zero terminator, the form readDIS reads back.
    /// </summary>
    public void writeDOS(DataOutputStream dos, J_String s) {
        this.writeDOS(dos, s.getBytes());
        dos.writeByte(0);
        return;
    }

    public void writeDOS(DataOutputStream dos, long[] dt) {
        for (int k = 0; k < dt.Length; k++) {
            dos.writeLong(dt[k]);
        }
        return;
    }

    public void writeDOS(DataOutputStream dos, int[] dt) {
        for (int k = 0; k < dt.Length; k++) {
            dos.writeInt(dt[k]);
        }
        return;
    }

    public void writeDOS(DataOutputStream dos, short[] dt) {
        for (int k = 0; k < dt.Length; k++) {
            dos.writeShort(dt[k]);
        }
        return;
    }

    public void writeDOS(DataOutputStream dos, sbyte[] dt) {
        for (int k = 0; k < dt.Length; k++) {
            dos.writeByte(dt[k]);
        }
        return;
    }

    /// <summary>
    /// Writes the array's size in bytes (8 per long) before the values; this is the prefix
    /// readDISAry checks.
    /// </summary>
    public void writeDOSAry(DataOutputStream dos, long[] dt) {
        dos.writeInt(dt.Length * 8);
        this.writeDOS(dos, dt);
        return;
    }

    public void writeDOSAry(DataOutputStream dos, int[] dt) {
        dos.writeInt(dt.Length * 4);
        this.writeDOS(dos, dt);
        return;
    }

    public void writeDOSAry(DataOutputStream dos, short[] dt) {
        dos.writeInt(dt.Length * 2);
        this.writeDOS(dos, dt);
        return;
    }

    public void writeDOSAry(DataOutputStream dos, sbyte[] dt) {
        dos.writeInt(dt.Length);
        this.writeDOS(dos, dt);
        return;
    }

    public int searchPointIndexM() {
        int index = Bunki.searchIndexM(this.m_swa[1], this.m_swa[2]);
        return index;
    }

    public int searchPointIndexR(int[] yx) {
        int index = Bunki.searchIndex(this.getMYfromRY(yx[0]), this.getMXfromRX(yx[1]));
        return index;
    }

    public int searchFormIndex() {
        int index = Form.searchIndex(this.m_swa[1], this.m_swa[2]);
        return index;
    }

    public int searchStationIndex(int y, int x) {
        int index = Station.searchIndex(y, x);
        return index;
    }

    public int searchStationIndex() {
        int index = this.searchStationIndex(this.m_swa[1], this.m_swa[2]);
        return index;
    }

    public int searchStIndex() {
        int index = Station.searchStIndex(this.m_swa[1], this.m_swa[2]);
        return index;
    }

    /// <summary>
    /// Adds l to the fund in m_la[1] through setFund. Negative amounts add their magnitude to
    /// m_sdwa[6..8] and positive amounts add to m_sdwa[0..2], each cast to int.
    /// </summary>
    public void addFund(long l) {
        if (l < 0L) {
            this.m_sdwa[6] = (int)(this.m_sdwa[6] - l);
            this.m_sdwa[7] = (int)(this.m_sdwa[7] - l);
            this.m_sdwa[8] = (int)(this.m_sdwa[8] - l);
        }
        else {
            this.m_sdwa[0] = (int)(this.m_sdwa[0] + l);
            this.m_sdwa[1] = (int)(this.m_sdwa[1] + l);
            this.m_sdwa[2] = (int)(this.m_sdwa[2] + l);
        }
        this.setFund(this.m_la[1] + l);
        return;
    }

    public void setFund(long l) {
        this.m_la[1] = l;
        this.setFund();
        return;
    }

    /// <summary>
    /// Writes the type and the index together, ignores off-map cells, and updates the 3D cell. The
    /// three-argument form sets the index to 0.
    /// </summary>
    public void setMapTyp(int y, int x, int t, int p) {
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            return;
        }
        this.m_sbaMapTyp[y * 240 + x] = (sbyte)t;
        this.m_sdwaMapIdx[y * 240 + x] = p;
        this.setMapTyp3D(y, x);
        return;
    }

    public void setMapTyp(int y, int x, int t) {
        this.setMapTyp(y, x, t, 0);
        return;
    }

    /// <summary>
    /// The sum is stored as an sbyte, so it is truncated to 8 bits.
    /// </summary>
    public void addBuildingIn(int y, int x, int a) {
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            return;
        }
        Building.m_in[this.m_sdwaMapIdx[y * 240 + x]] = (sbyte)(Building.m_in[this.m_sdwaMapIdx[y * 240 + x]] + a);
        return;
    }

    /// <summary>
    /// Outflow is floored at 0 after the change.
    /// </summary>
    public void addBuildingOut(int y, int x, int p) {
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            return;
        }
        int index = this.m_sdwaMapIdx[y * 240 + x];
        Building.m_out[index] = (sbyte)(Building.m_out[index] + p);
        if (Building.m_out[index] < 0) {
            Building.m_out[index] = 0;
        }
        return;
    }

    public void setBuildingIn(int y, int x, int p) {
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            return;
        }
        Building.m_in[this.m_sdwaMapIdx[y * 240 + x]] = (sbyte)p;
        return;
    }

    public void setMapIdx(int y, int x, int p) {
        if (y < 0 || y >= 240 || x < 0 || x >= 240) {
            return;
        }
        this.m_sdwaMapIdx[y * 240 + x] = p;
        return;
    }

    public void addMapVal(int yx, int a) {
        this.setMapVal(yx, this.m_sbaMapVal[yx] + a);
        return;
    }

    /// <summary>
    /// For owned land, station and rail cells, m_la[3] follows the price change. The old price is
    /// read before the write; raising a value from 8 to 9 moves getLandValue from 128 to 139, so
    /// m_la[3] rises by 11.
    /// </summary>
    public void setMapVal(int yx, int p) {
        int my = yx / 240;
        int mx = yx % 240;
        int typ = this.getMapTyp(my, mx);
        if (typ == 0 || typ == 8 || typ == 4) {
            this.m_la[3] = this.m_la[3] - this.getLandValue(my, mx);
            this.m_la[3] = this.m_la[3] + this.getLandValue(p);
        }
        this.m_sbaMapVal[yx] = (sbyte)p;
        return;
    }

    /// <summary>
    /// Sets the colours of faces 0 to 4 of the shared train primitive to c.
    /// </summary>
    public void setPrimitiveTrainClr(int c) {
        int[] colors = this.m_prTrain.getColorArray();
        colors[4] = c;
        colors[3] = c;
        colors[2] = c;
        colors[1] = c;
        colors[0] = c;
        return;
    }

    /// <summary>
    /// Moves the rail cursor to the cursor cell's corner at cell * 64.
    /// </summary>
    public void setRYXfromAYX() {
        this.m_swa[3] = this.getRYfromMY(this.m_swa[1]);
        this.m_swa[4] = this.getRXfromMX(this.m_swa[2]);
        return;
    }

    /// <summary>
    /// Opens the yes/no window with item 0 selected and highlighted and the focus on the yes/no
    /// row.
    /// </summary>
    public void startWndYesNo() {
        this.m_bYesNo = 1;
        TUWnd2.m_ia2Pos[this.m_iWndYesNo] = 0;
        this.m_iYesNoY = 0;
        TUWnd.swapTextColor(this.m_iWndYesNo, 0);
        return;
    }

    /// <summary>
    /// Leaving 3D centres the 2D scroll on the cursor cell's corner.
    /// </summary>
    public void to2D() {
        if (this.m_sba[6] == 0) {
            return;
        }
        this.m_sba[6] = 0;
        this.m_swa[5] = (short)(this.m_swa[1] * 64);
        this.m_swa[6] = (short)(this.m_swa[2] * 64);
        return;
    }

    /// <summary>
    /// Places the 3D point at the cursor cell's centre: 1600 per cell plus 800.
    /// </summary>
    public void to3D() {
        this.m_sba[6] = 1;
        this.m_sdwa[12] = this.m_swa[1] * 1600 + 800;
        this.m_sdwa[13] = this.m_swa[2] * 1600 + 800;
        return;
    }

    public void change3D() {
        if (this.m_sba[6] == 0) {
            this.to3D();
        }
        else {
            this.to2D();
        }
        this.repaint();
        return;
    }

    /// <summary>
    /// Next direction after v, cycling through 0..7, whose bit is set in d. With d = 145 (bits 0, 4
    /// and 7) and v = 4 it returns 7, and from 7 it returns 0. d must have a bit set in 0..7, or
    /// the loop does not end.
    /// </summary>
    public int nextVector(int d, int v) {
        do {
            v++;
            if (v == 8) {
                v = 0;
            }
        } while ((1 << v & d) == 0);
        return v;
    }

    /// <summary>
    /// Mask for each key slot, filled by initKey.
    /// </summary>
    public static int[] m_iaKA = new int[19];

    /// <summary>
    /// Press phase of each key slot (0 up, 1 pressed, 2 held, 3 repeat), written by scanKey.
    /// </summary>
    public static sbyte[] m_sbaKey = new sbyte[19];

    /// <summary>
    /// Hold timer of each key slot in ms, running negative after release.
    /// </summary>
    public static short[] m_swaKey = new short[19];

    /// <summary>
    /// IME text stored by processIMEEvent.
    /// </summary>
    public static readonly J_String m_sIME = new J_String();
}
