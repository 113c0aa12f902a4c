/*
 * Draws the flat map view and fills the text lines of the game's windows from the Rail, Form,
 * Bunki, Train and Station tables. putMap paints the visible cells by map type, then draws track,
 * platforms, points and trains on top, or hands off to putMap3D when m_sba[6] is 1. The two cursor
 * methods draw the cell or track-point cursor and, while a start point is held in m_iFY, redraw
 * the selected region or track plan and its cost from m_sqwCost. The remaining methods turn train,
 * station, purchase and timetable values into strings for TUWnd windows, and putDiaData draws a
 * timetable as filled runs of ten-minute slots.
 */
using System;

// MainCanvas: 地図・カーソル・各ウィンドウの中身の描画
internal partial class MainCanvas {
    // 地図の種類ごとの色 (0 自社の土地 1 空き地 2 草地 3 森 4 線路 5-7 道路 8 駅舎)
    public static readonly int[] m_iaMapClr = { 13156432, 11575424, 6332480, 2121760, 9474160, 8421504, 8421504, 8421504, 12599360 };

    /// <summary>
    /// Below 0 a fixed colour; 0 to 8 from m_iaMapClr; 9 to 20 a ramp with t' = t - 9 giving R
    /// 255-8t', G 200-12t', B 120-8t' (t = 9 gives 255,200,120 and t = 20 gives 167,68,32); from 21
    /// a second ramp with t' = t - 21 (t = 21 gives 160,180,255). Results are packed 0xRRGGBB.
    /// </summary>
    public int getMapClr(int t) {
        if (t < 0) {
            return 2113696;
        }
        if (t < 9) {
            return m_iaMapClr[t];
        }
        if (t < 21) {
            t = t - 9;
            return (255 - t * 8) << 16 | (200 - t * 12) << 8 | (120 - t * 8);
        }
        t = t - 21;
        return (160 - t * 8) << 16 | (180 - t * 8) << 8 | (255 - t * 10);
    }

    public void putMap(Graphics g) {
        if (this.m_sba[6] == 1) {
            this.m_tug.setColor(0);
            g.fillRect(0, 0, this.getWidth(), this.getHeight());
            this.putMap3D();
            return;
        }
        int blk = this.m_iBlockSize;
        // One extra row and column beyond each screen edge are included so partly visible cells at
        // the borders are still painted.
        int my0 = this.getMYfromSY(0) - 1;
        int my1 = this.getMYfromSY(this.getHeight()) + 1;
        int mx0 = this.getMXfromSX(0) - 1;
        int mx1 = this.getMXfromSX(this.getWidth()) + 1;
        for (int my = my0; my <= my1; my++) {
            // getPYfromMY gives the bottom pixel row of a cell, so the block is drawn from blk - 1
            // rows above that row down to it.
            int py = this.getPYfromMY(my) - blk + 1;
            for (int mx = mx0; mx <= mx1; mx++) {
                this.m_tug.setColor(this.getMapClr(this.getMapTyp(my, mx)));
                g.fillRect(this.getSXfromMX(mx), py, blk, blk);
            }
        }
        // Layers are drawn in the order cells, track, platforms, points, trains, so later ones sit
        // on top; invalid entries in each table are skipped.
        for (int k = 0; k < Rail.size(); k++) {
            if (Rail.isValid(k) != 0) {
                this.putRail2D(Rail.m_iFY[k], Rail.m_iFX[k], Rail.m_iTY[k], Rail.m_iTX[k], 12632256);
            }
        }
        this.m_tug.setColor(WHITE);
        for (int k = 0; k < Form.size(); k++) {
            if (Form.isValid(k) != 0) {
                // Platform outlines are inset one pixel into their cell; drawRect with blk - 3
                // covers blk - 2 pixels.
                g.drawRect(this.getSXfromMX(Form.m_mx[k]) + 1, this.getPYfromMY(Form.m_my[k]) - blk + 2, blk - 3, blk - 3);
            }
        }
        for (int k = 0; k < Bunki.size(); k++) {
            if (Bunki.isValid(k) != 0) {
                // Points are squares of side 2d+1 centred on their track point; e.g. blk 12 gives
                // d 3 and a 7-pixel square.
                int d = blk / 6 + 1;
                g.fillRect(this.getSXfromRX(Bunki.m_x[k]) - d, this.getPYfromRY(Bunki.m_y[k]) - d, d * 2 + 1, d * 2 + 1);
            }
        }
        for (int t = 0; t < Train.size(); t++) {
            if (Train.isArrange(t) == 0) {
                continue;
            }
            // A placed train has its two end points at entries t*2 and t*2+1 of m_aRX/m_aRY and is
            // drawn as a thick line between them.
            int t2 = t * 2;
            this.m_tug.setColor(Train.m_Clr[t]);
            this.m_tug.drawLineD(this.getSXfromRX(Train.m_aRX[t2]), this.getPYfromRY(Train.m_aRY[t2]), this.getSXfromRX(Train.m_aRX[t2 + 1]), this.getPYfromRY(Train.m_aRY[t2 + 1]), blk / 2 + 3);
        }
    }

    // 地図のセルのカーソル (土地の選択中は範囲と値段も)
    public void putCursorM(Graphics g) {
        // m_iFT is nonzero only for the land commands, so only they redraw the region from the
        // held start cell to the cursor; -1 selects for buying, -2 for selling.
        if (this.m_iFY != -1 && this.m_iFT != 0) {
            this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[1], this.m_swa[2], this.m_iCmdNow == CMD_TOCHI_BUY ? -1 : -2);
            this.putCost();
        }
        // In 3D view or while following a train, no cell cursor is drawn.
        if (this.m_sba[6] == 1 || this.m_bTrainLock != 0) {
            return;
        }
        int blk = this.m_iBlockSize;
        int x = this.getSXfromMX_AX();
        int y = this.getPYfromMY_AY() - blk;
        this.m_tug.setColor(16711680);
        // Two nested outlines, the second one pixel larger on every side, give a two-pixel frame.
        g.drawRect(x, y, blk, blk);
        g.drawRect(x - 1, y - 1, blk + 2, blk + 2);
    }

    // 計画・範囲の値段をメッセージのウィンドウに
    public void putCost() {
        // Only written while m_iMsgWait is 0; answerYesNo resets it to 0 once a question is
        // answered.
        if (this.m_iMsgWait == 0) {
            TUWnd.setString(this.m_iWndMsg, 0, this.toMoney(this.m_sqwCost));
            TUWnd2.put(this.m_iWndMsg);
        }
    }

    // 線路の点のカーソル (始点が決まっていれば計画も)
    public void putCursorR(Graphics g) {
        if (this.m_iFY != -1) {
            this.putPlan();
            this.putCost();
        }
        if (this.m_sba[6] == 1) {
            return;
        }
        // The cursor is a square of side 2d around the track point at m_swa[3], m_swa[4], with a
        // cross through it; d grows with the block size.
        int d = this.m_iBlockSize / 4 + 2;
        int x = this.getSXfromRX(this.m_swa[4]);
        int y = this.getPYfromRY(this.m_swa[3]);
        this.m_tug.setColor(16711680);
        g.drawRect(x - d, y - d, d * 2, d * 2);
        g.drawLine(x - d, y, x + d, y);
        g.drawLine(x, y - d, x, y + d);
    }

    public J_String getTrainName(int n) {
        // Numbers shown to the player are 1-based.
        return new J_String("No." + (Train.m_n[n] + 1) + " type " + (Train.m_Typ[n] + 1));
    }

    // 列車の一覧: 表示している番号の行
    public void putTrainList() {
        for (int i = 0; i < TUWnd.getTextCount(this.m_iWndTrainList); i++) {
            // Rows start at the scroll offset m_iTrainS; each displayed number is converted to a
            // table index before lookup.
            int no = this.m_iTrainS + i;
            int n = Train.toIndex(no);
            string s;
            if (Train.isNonPurchase(n) != 0) {
                s = "No." + (no + 1) + " (buy)";
            }
            else {
                s = this.getTrainName(n) + (Train.isNonPlacement(n) != 0 ? " depot" : " on track");
            }
            TUWnd.setString(this.m_iWndTrainList, i, new J_String(s));
        }
    }

    // 列車の状態: 種類、速さ、乗客、日・月・年の収入
    public void putTrainState() {
        int n = this.m_iTrainIdx;
        // If the selected train is no longer valid, the selection and follow lock are cleared and
        // the window text is left unchanged.
        if (Train.isValid(n) == 0) {
            this.m_iTrainIdx = -1;
            this.m_bTrainLock = 0;
            return;
        }
        TUWnd.setString(this.m_iWndTrainState, 0, this.getTrainName(n));
        // m_SP is shown divided by 2000 and clamped to 0 when not positive; income uses the same
        // 300000 divisor that renewBooks applies to costs.
        TUWnd.setString(this.m_iWndTrainState, 1, new J_String("Speed " + (Train.m_SP[n] > 0 ? Train.m_SP[n] / 2000 : 0) + " / " + Train.getMaxSP_km(n) + " km/h"));
        TUWnd.setString(this.m_iWndTrainState, 2, new J_String("Passengers " + Train.getTakeP(n)));
        TUWnd.setString(this.m_iWndTrainStateB, 0, new J_String("Day " + this.toMoney(Train.m_IncomeD[n] / 300000L)));
        TUWnd.setString(this.m_iWndTrainStateB, 1, new J_String("Month " + this.toMoney(Train.m_IncomeM[n] / 300000L)));
        TUWnd.setString(this.m_iWndTrainStateB, 2, new J_String("Year " + this.toMoney(Train.m_IncomeY[n] / 300000L)));
    }

    // 購入のウィンドウ: 種類・値段・最高速度と色 (R/G/B)
    public void putBuyTrain() {
        int t = this.m_iBuyTrain;
        int c = this.BuyTrainClr[t];
        // The listed top speed is (t + 8) * 50, e.g. type index 0 shows 400 km/h; m_iBuyTrainClr
        // must be 0 to 3, and 0 shows no channel marker.
        TUWnd.setString(this.m_iWndBuyTrain, 0, new J_String("< Type " + (t + 1) + " > " + this.toMoney(this.getCostTrain(t)) + " " + (t + 8) * 50 + " km/h"));
        string[] rgb = { "", "[R]", "[G]", "[B]" };
        TUWnd.setString(this.m_iWndBuyTrain, 1, new J_String("Colour " + rgb[this.m_iBuyTrainClr] + " R" + this.getClrR(c) + " G" + this.getClrG(c) + " B" + this.getClrB(c)));
        TUWnd.setString(this.m_iWndBuyTrain, 2, new J_String("Up/down: row, left/right: change"));
    }

    // 駅のウィンドウ: 名前と乗客
    public void putStationState(int iWnd) {
        int st = this.searchStIndex();
        if (st < 0 || st >= Station.size()) {
            return;
        }
        TUWnd.setString(iWnd, 0, Station.getName(st));
        TUWnd.setString(this.m_iWndStationState, 0, new J_String("Waiting (homes) " + Station.m_PDH[st]));
        TUWnd.setString(this.m_iWndStationState, 1, new J_String("Waiting (offices) " + Station.m_PDO[st]));
        TUWnd.setString(this.m_iWndStationState, 2, new J_String("This month " + Station.m_PTM[st]));
        TUWnd.setString(this.m_iWndStationState, 3, new J_String("Last month " + Station.m_PLM[st]));
    }

    // ダイヤの見出し: 今の区画の時刻と設定
    public void putDiaLabel() {
        int p = this.m_iDiaPos;
        string v;
        if (this.m_bPointDia != 0) {
            v = Bunki.isStraight(this.searchPointIndexM(), p) != 0 ? "straight" : "branch";
        }
        else {
            v = Form.getDD(this.searchFormIndex(), p) != 0 ? "stop" : "pass";
        }
        // p is a ten-minute slot from 0 to 143: the hour is p / 6 and the tens of minutes p % 6,
        // so p = 75 shows 12:30.
        TUWnd.setString(this.m_iWndDiaM, 0, new J_String(String.Format("Timetable {0:00}:{1}0 {2}", p / 6, p % 6, v)));
    }

    // ダイヤ: 144 区画 (10 分ごと) の値を、0 以外の続く区画ごとに塗る。今の区画に印
    public void putDiaData(sbyte[] a, int off) {
        int y = TUWnd.m_iaY[this.m_iWndDiaM] + this.getFontSize() + this.m_iDiaSizeY;
        int x = TUWnd.m_iaX[this.m_iWndDiaM] + this.m_iDiaSizeX * 3;
        this.m_tug.setColor(16776960);
        int f = -1;
        // The loop runs one past the last slot and treats slot 144 as off, so a run that reaches
        // slot 143 is still closed and drawn.
        for (int i = 0; i <= 144; i++) {
            byte on = (byte)(i < 144 && a[off + i] != 0 ? 1 : 0);
            if (on != 0 && f == -1) {
                f = i;
            }
            if (on == 0 && f != -1) {
                this.putDiaData_plan(y, x, f, i - 1);
                f = -1;
            }
        }
        this.m_tug.setColor(16711680);
        int p = this.m_iDiaPos;
        // Slots 0 to 71 are on the first row and 72 to 143 on a second row ten slot-heights lower;
        // e.g. p = 80 marks column 8 of the second row.
        int py = y + (p >= 72 ? this.m_iDiaSizeY * 10 : 0);
        this.m_tug.m_g.drawRect(x + p % 72 * this.m_iDiaSizeX, py - 1, this.m_iDiaSizeX, this.m_iDiaSizeY * 4 + 1);
    }
}
