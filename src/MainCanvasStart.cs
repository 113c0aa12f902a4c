/*
 * Starts the program, lays out every window and drives each frame. start prepares graphics and
 * creates all windows once, keeping their indices in fields that other methods pass to TUWnd. tick
 * reads keys and calls the handler for m_iState, but only when no text input is pending. It then
 * counts down the message timer and clears one-frame mouse input. newGame and continueGame both
 * begin with resetGame and end in startGame, which enters state 11. putDT and setFund refresh the
 * date, time and fund windows from m_la.
 */
using System;

// MainCanvas: 開始、ウィンドウの作成、毎フレームの処理 (キー・マウス・時計)、タイトルの画面、日付と資金のウィンドウ
internal partial class MainCanvas {
    // TUWnd2 の座標の bit 13: 値を文字の高さの 12 分の 1 の単位で読む
    public const int FONT_UNITS = 1 << 13;
    public const int WHITE = 16777215;
    public const long END_TIME = 165542400000L;
    // 実時間 1 ms をゲーム時間 360 ms として進める (1 秒で 6 分)
    public const int TIME_RATE = 360;
    public Graphics m_gl;
    /// <summary>
    /// Target of the pending text input: runLogin stores the answer in LoginID for 2 and in
    /// LoginPass otherwise; runEntry asks with 4.
    /// </summary>
    public int m_iIME;
    public int m_iIMEStation;
    public int m_iTrainSel;

    // 起動: キー、フォント、ウィンドウを用意してタイトル画面へ
    public void start() {
        // Graphics and the shared m_tug are set up and handed to TUW_Text and TUWnd before any
        // window is created.
        this.initKey();
        this.initFont();
        this.m_tug.m_g = new Graphics();
        this.m_tug.m_g3 = new Graphics3D();
        TUW_Text.m_tug = this.m_tug;
        TUWnd.m_tug = this.m_tug;
        this.m_sNickName = new J_String();
        this.createWindows();
        this.create3D();
        // resetGame copies m_sba[5] into each new m_sba, so the 1 set here carries over into later
        // games.
        this.resetGame();
        this.m_sba[5] = 1;
        this.m_iState = 2;
        this.resize();
    }

    // 画面の大きさが変わった・フォントが変わった
    public void resize() {
        // When initFont returns 0, nothing is laid out again or repainted.
        if (this.initFont() == 0) {
            return;
        }
        TUWnd2._wm_size(this.getHeight(), this.getWidth(), this.getFontSize());
        this.renewBlockSize(0);
        this.repaint();
    }

    public int addWnd(int y, int x, int h, int w, params string[] items) {
        int n = TUWnd2.add(y, x, h, w, 8240);
        TUWnd2.m_iaF[n] = WHITE;
        for (int i = 0; i < items.Length; i++) {
            this.addText(n, i * 14 + 6, 6, items[i]);
        }
        return n;
    }

    public void addText(int n, int y, int x, string s) {
        // Both coordinates carry FONT_UNITS, so text positions follow the font even where the
        // window position does not.
        TUWnd2.addText(n, y | FONT_UNITS, x | FONT_UNITS, WHITE, new J_String(s));
    }

    public int addMenu(int y, int x, int w, params string[] items) {
        // The height fits the rows, at 14 units each plus 8: 2 items give 36 | FONT_UNITS.
        int n = this.addWnd(y, x, (items.Length * 14 + 8) | FONT_UNITS, w, items);
        TUWnd2.startCmd(n);
        return n;
    }

    public void createWindows() {
        // Indices follow creation order, and each menu's row order sets the results the run
        // methods test: Start is 1 and Other is 2. Texts added to a window take the next row
        // indices used by TUWnd.setString.
        this.m_iWndBG = TUWnd2.add(0, 0, 480, 480, 1056800);
        this.m_iWndTitleBG = this.addWnd(60, 60, 36 | FONT_UNITS, 360, "Railway Builder", "Lay track, run trains, grow towns");
        this.m_iWndTitleMenu = this.addMenu(240, 160, 160, "Start", "Other");
        // Rows 1 to 3 are rewritten by setSlotDates, and runTitleHajime maps them to slots 0 to 2.
        this.m_iWndTitleHajime = this.addMenu(200, 60, 360, "New game", "Continue 1", "Continue 2", "Continue (auto)");
        this.m_iWndTitleSonotaA = this.addMenu(240, 120, 240, "Log in", "Ranking");
        this.m_iWndTitleSonotaB = this.addMenu(240, 120, 240, "Net save", "Ranking");
        // Rows 0 to 3 are labels; the empty rows 4 and 5 at x 60 sit beside ID and Password.
        this.m_iWndTitleLogin = this.addWnd(100, 40, 78 | FONT_UNITS, 400);
        this.addText(this.m_iWndTitleLogin, 20, 6, "ID");
        this.addText(this.m_iWndTitleLogin, 34, 6, "Password");
        this.addText(this.m_iWndTitleLogin, 6, 6, "Log in");
        this.addText(this.m_iWndTitleLogin, 62, 6, "Select a row to type");
        this.addText(this.m_iWndTitleLogin, 20, 60, "");
        this.addText(this.m_iWndTitleLogin, 34, 60, "");
        this.m_iWndDate = this.addWnd(0, 0, 18 | FONT_UNITS, 160, "");
        this.m_iWndTime = this.addWnd(0, 360, 18 | FONT_UNITS, 120, "");
        this.m_iWndFund = this.addWnd(0, 0, 80 | FONT_UNITS, 240);
        this.addText(this.m_iWndFund, 6, 6, "");
        this.addText(this.m_iWndFund, 32, 6, "");
        this.addText(this.m_iWndFund, 58, 6, "");
        this.m_iWndCmd = this.addMenu(30 | FONT_UNITS, 0, 150, "Track", "Station", "Train", "Land", "Functions");
        this.m_iWndCRail = this.addMenu(30 | FONT_UNITS, 150, 200, "Lay track", "Remove track");
        this.m_iWndCStation = this.addMenu(30 | FONT_UNITS, 150, 220, "Build station", "Build platform", "Remove station", "Remove platform");
        this.m_iWndCTrain = this.addMenu(30 | FONT_UNITS, 150, 200, "Train list");
        this.m_iWndCTochi = this.addMenu(30 | FONT_UNITS, 150, 200, "Buy land", "Sell land");
        this.m_iWndCFunc = this.addMenu(30 | FONT_UNITS, 150, 200, "Fund display", "Balance", "Refresh rate", "Font size", "2D/3D", "Autosave", "Save 1", "Save 2", "Pause", "Title");
        this.m_iWndCFCPut = this.addMenu(30 | FONT_UNITS, 280, 200, "Off", "Fund", "Fund, assets", "Fund, assets, total", "Total");
        this.m_iWndCFCBalance = this.addWnd(30 | FONT_UNITS, 200, 120 | FONT_UNITS, 280, "", "", "", "", "", "", "", "");
        this.m_iWndCFCRRate = this.addMenu(30 | FONT_UNITS, 280, 200, "16 ms", "20 ms", "40 ms", "50 ms", "100 ms", "200 ms", "1000 ms");
        this.m_iWndCFCFont = this.addMenu(30 | FONT_UNITS, 280, 200, "Medium", "Small", "Tiny");
        this.m_iWndMsg = this.addWnd(336, 10, 20 | FONT_UNITS, 460, "");
        this.m_iWndPointCmd = this.addMenu(290, 10, 180, "Straight", "Branch", "Close");
        this.m_iWndFormCmd = this.addMenu(290, 10, 180, "Stop", "Pass", "Close");
        this.m_iWndDiaM = this.addWnd(30 | FONT_UNITS, 0, 140, 480, "Timetable");
        this.m_iWndStationName = this.addWnd(290, 200, 18 | FONT_UNITS, 280, "");
        this.m_iWndStationNameS = this.addWnd(290, 200, 18 | FONT_UNITS, 280, "");
        this.m_iWndStationState = this.addWnd(330, 200, 62 | FONT_UNITS, 280, "", "", "", "");
        this.m_iWndStationCmd = this.addMenu(30 | FONT_UNITS, 0, 180, "Rename", "Close");
        this.m_iWndTrainList = this.addWnd(30 | FONT_UNITS, 0, 120 | FONT_UNITS, 330, "", "", "", "", "", "", "", "");
        this.m_iWndTrainCmd = this.addMenu(30 | FONT_UNITS, 330, 150, "Place", "Reverse", "Take off", "Sell", "Follow", "State", "Close");
        this.m_iWndTrainState = this.addWnd(30 | FONT_UNITS, 240, 48 | FONT_UNITS, 240, "", "", "");
        this.m_iWndTrainStateB = this.addWnd(80 | FONT_UNITS, 240, 48 | FONT_UNITS, 240, "", "", "");
        this.m_iWndBuyTrain = this.addWnd(120, 20, 48 | FONT_UNITS, 440, "", "", "");
        // endGame fills rows 0 to 2; sendEntry also writes row 2.
        this.m_iWndRank = this.addWnd(140, 40, 48 | FONT_UNITS, 400, "", "", "");
        // Row 0 takes entryMsg text and row 2 the nickname.
        this.m_iWndEntryMain = this.addWnd(0, 0, 480, 480, "Enter the ranking", "Nickname:", "");
        this.m_iWndEntryCmd = this.addMenu(260, 120, 240, "Nickname", "Send", "Cancel");
        // Eleven rows: a header at row 0 and ranking lines from rankingDone at rows 1 to 10.
        this.m_iWndRankResultMain = this.addWnd(0, 0, 480, 480, "", "", "", "", "", "", "", "", "", "", "");
        this.m_iWndRankResultCmd = this.addMenu(400, 120, 240, "Back to title");
        // Yes and No sit side by side on one row.
        this.m_iWndYesNo = TUWnd2.add(0, 170, 20 | FONT_UNITS, 140, 8240);
        TUWnd2.m_iaF[this.m_iWndYesNo] = WHITE;
        this.addText(this.m_iWndYesNo, 6, 8, "Yes");
        this.addText(this.m_iWndYesNo, 6, 40, "No");
    }

    // 新しいゲームの初期状態
    public void resetGame() {
        this.resizeModel();
        for (int k = 0; k < 28; k++) {
            // The 28 colours cycle by shifting 16711680 right by 0, 8 and 16 bits for k % 3 = 0, 1
            // and 2.
            this.BuyTrainClr[k] = 16711680 >> (k % 3 * 8);
        }
        // The new m_sba keeps entries 5, 12 and 13 from the old one and sets m_sba[4], the setFund
        // mode, to 1; all others start at 0.
        sbyte[] sba = new sbyte[14];
        sba[5] = this.m_sba[5];
        sba[12] = this.m_sba[12];
        sba[13] = this.m_sba[13];
        sba[4] = 1;
        this.m_sba = sba;
        this.m_swa = new short[7];
        this.m_sdwa = new int[15];
        // As used here, m_la[0] is the game time, m_la[1] and m_la[3] are the fund and assets
        // summed as the total, and m_la[4] is the ranking threshold.
        this.m_la = new long[5];
        this.m_iFY = -1;
        this.m_iArrow = -1;
        this.m_iTrainIdx = -1;
        this.m_iCmdNow = 0;
        this.closeAll();
    }

    // ウィンドウと操作をすべて閉じて地図の操作に戻る
    public void closeAll() {
        this.m_bCmd = this.m_bCRail = this.m_bCStation = this.m_bCTrain = this.m_bCTochi = this.m_bCFunc = 0;
        this.m_bCFCPut = this.m_bCFCBalance = this.m_bCFCRRate = this.m_bCFCFont = 0;
        this.m_bPointDia = this.m_bPointCmd = this.m_bFormDia = this.m_bFormCmd = this.m_bStation = 0;
        this.m_bTrainCmd = this.m_bYesNo = this.m_bBuyTrain = 0;
        // An open train list has row m_iTrainC highlighted, and swapping its colour back before
        // clearing the flag restores it.
        if (this.m_bTrain != 0) {
            TUWnd.swapTextColor(this.m_iWndTrainList, this.m_iTrainC);
            this.m_bTrain = 0;
        }
        this.m_bCursorM = 1;
        this.m_bCursorR = 0;
        this.m_iFY = -1;
        this.m_iArrow = -1;
        this.m_iCmdNow = 0;
    }

    public void newGame() {
        this.resetGame();
        // The seed is the low 20 bits of the tick count, so the map depends on when the game
        // starts.
        this.RND_type = Environment.TickCount & 1048575;
        this.createMap();
        this.setMapIdxAll();
        // The clock starts at 6 × 3,600,000 = 21,600,000 ms and the ranking threshold at
        // 10,000,000.
        this.m_la[0] = 6L * 3600000L;
        this.m_la[4] = 10000000L;
        this.m_lSaveDT = this.m_la[0];
        // Entries 1–2 get 120, entries 3–4 get 120 × 64 = 7680 and entries 5–6 get 7712. 120 is
        // half of the 240 cells per side, and 64 is the cell size in create3D.
        this.m_swa[1] = 120;
        this.m_swa[2] = 120;
        this.m_swa[3] = 120 * 64;
        this.m_swa[4] = 120 * 64;
        this.m_swa[5] = 120 * 64 + 32;
        this.m_swa[6] = 120 * 64 + 32;
        this.m_sdwa[14] = 0;
        // startGame calls setFund() while m_la[1] is still 0, and setFund(3000000L) follows it.
        this.startGame();
        this.setFund(3000000L);
    }

    // ゲーム画面 (状態 11) へ
    public void startGame() {
        this.m_iState = 11;
        // The hour, the day (hour / 24), the month and the year of the game time replace any
        // previous values from an earlier game.
        this.m_iBeforeHour = this.getHour();
        this.m_iBeforeDay = this.getHour() / 24;
        Calendar c = Calendar.getInstance();
        c.setTimeInMillis(this.m_la[0]);
        this.m_iBeforeMonth = c.@get(Calendar.MONTH);
        this.m_iBeforeYear = c.@get(Calendar.YEAR);
        this.resize();
        this.setFund();
        this.putDT();
        this.m_iMsgWait = 0;
        this.repaint();
    }

    // 毎フレームの処理: キーを調べ、今の画面の操作をし、時計を進める
    public void tick(int ms) {
        // scanKey runs first so every handler sees this frame's keys.
        this.scanKey(ms);
        // During text input (m_b2IME 1 or 2) no handler runs, and 3 means an answer waits for
        // takeIME. State 6 has no case and runRankResult ignores 14, so both wait for a network
        // callback.
        if (MainCanvas.m_b2IME == 0 || MainCanvas.m_b2IME == 3) {
            switch (this.m_iState) {
                case 2: this.runTitle(); break;
                case 3: this.runTitleHajime(); break;
                case 4: this.runTitleSonotaA(); break;
                case 5: this.runLogin(); break;
                case 7: this.runTitleSonotaB(); break;
                case 11: this.runGame(ms); break;
                case 12: this.runRank(); break;
                case 13: this.runEntry(); break;
                case 14:
                case 15: this.runRankResult(); break;
            }
        }
        if (this.m_iMsgWait > 0) {
            this.m_iMsgWait = this.m_iMsgWait - ms;
            if (this.m_iMsgWait <= 0) {
                this.m_iMsgWait = 0;
                this.repaint();
            }
        }
        // Mouse events last one frame: a left state of -1 returns to 0, and the click, right
        // button and wheel are cleared after the handlers ran.
        if (this.m_iMouseL == -1) {
            this.m_iMouseL = 0;
        }
        this.m_bMouseClick = 0;
        this.m_iMouseR = 0;
        this.m_iMouseWheel = 0;
    }

    public void putMsg(string s) {
        this.putMsg(new J_String(s), 3000);
        this.repaint();
    }

    /// <summary>
    /// m_b2IME 1 stops dispatch in tick until it becomes 3, and the current handler then calls
    /// takeIME.
    /// </summary>
    public void askText(int target) {
        this.m_iIME = target;
        MainCanvas.m_b2IME = 1;
    }

    // 文字入力の答えを受け取る (m_b2IME == 3)
    public J_String takeIME() {
        // Resetting to 0 lets tick dispatch again.
        MainCanvas.m_b2IME = 0;
        this.repaint();
        return new J_String(MainCanvas.m_sIME);
    }

    public void runTitle() {
        int r = this.checkWndKey(this.m_iWndTitleMenu);
        if (r == 1) {
            // Slot dates are read from disk each time this menu opens.
            this.setSlotDates();
            this.m_iState = 3;
        }
        else if (r == 2) {
            // After a login, Other opens menu 7 (Net save, Ranking); without one it opens menu 4
            // (Log in, Ranking).
            this.m_iState = this.m_bLogin != 0 ? 7 : 4;
        }
        if (r != 0) {
            this.repaint();
        }
    }

    public void runTitleHajime() {
        int r = this.checkWndKey(this.m_iWndTitleHajime);
        if (r == 1) {
            this.newGame();
        }
        else if (r > 1) {
            // Rows 2 to 4 are slots 0 to 2: Continue (auto) is r = 4 and slot 2, the autosave.
            if (this.continueGame(r - 2) == 0) {
                this.m_iState = 2;
                this.putMsg("No saved game in that slot");
            }
        }
        else if (r < 0) {
            this.m_iState = 2;
        }
        if (r != 0) {
            this.repaint();
        }
    }

    public void runTitleSonotaA() {
        int r = this.checkWndKey(this.m_iWndTitleSonotaA);
        if (r == 1) {
            this.m_iState = 5;
            this.startWndYesNo();
        }
        else if (r == 2) {
            // The state stays here until rankingDone moves it to 15.
            this.showRanking();
        }
        else if (r < 0) {
            this.m_iState = 2;
        }
        if (r != 0) {
            this.repaint();
        }
    }

    public void runTitleSonotaB() {
        int r = this.checkWndKey(this.m_iWndTitleSonotaB);
        if (r == 1) {
            this.saveGameNet();
        }
        else if (r == 2) {
            this.showRanking();
        }
        else if (r < 0) {
            this.m_iState = 2;
        }
        if (r != 0) {
            this.repaint();
        }
    }

    // ログイン画面: 行で決定すると文字入力、Yes で送信
    public void runLogin() {
        if (MainCanvas.m_b2IME == 3) {
            J_String s = this.takeIME();
            // The answer goes to LoginID for target 2 and to LoginPass otherwise, through
            // setSByteA with 0 and 15.
            this.setSByteA(this.m_iIME == 2 ? this.LoginID : this.LoginPass, 0, 15, s);
            return;
        }
        // Key 4 on a row above the Yes/No line asks for text instead, with target m_iYesNoY + 4,
        // so -2 gives 2, the ID.
        if (MainCanvas.m_sbaKey[4] == 1 && this.m_iYesNoY < 0) {
            this.askText(this.m_iYesNoY + 4);
            return;
        }
        // Yes sends the login; No or any other non-zero result returns to menu 4.
        int r = this.checkYesNoKey(this.m_iWndTitleLogin, 1);
        if (r == 1) {
            this.login();
        }
        else if (r != 0) {
            this.m_iState = 4;
        }
        if (r != 0) {
            this.repaint();
        }
    }

    // 星印で隠したパスワード
    public void toAsterString(ref J_String a, sbyte[] s) {
        // One * per byte counted by strlen: 5 bytes show *****.
        a = new J_String(new string('*', this.strlen(s)));
    }

    // 月日時の文字列 (欄の数は画面の幅による)
    public void createTimeString(ref J_String a, int y, int m) {
        // Month and day are padded to two digits: (5, 3) gives 5/03 and (5, 3, 7, 9) gives 5/03/07
        // 09h.
        a = new J_String(String.Format("{0}/{1:00}", y, m));
    }

    public void createTimeString(ref J_String a, int y, int m, int d) {
        a = new J_String(String.Format("{0}/{1:00}/{2:00}", y, m, d));
    }

    public void createTimeString(ref J_String a, int y, int m, int d, int h) {
        a = new J_String(String.Format("{0}/{1:00}/{2:00} {3:00}h", y, m, d, h));
    }

    // 日付と時刻のウィンドウ
    public void putDT() {
        Calendar c = Calendar.getInstance();
        c.setTimeInMillis(this.m_la[0]);
        J_String s = null;
        // The date window uses the year/month/day form, and the time goes to its own window as
        // two-digit hours and minutes.
        this.createTimeString(ref s, c.@get(Calendar.YEAR), c.@get(Calendar.MONTH), c.@get(Calendar.DAY_OF_MONTH));
        TUWnd.setString(this.m_iWndDate, 0, s);
        TUWnd.setString(this.m_iWndTime, 0, new J_String(String.Format("{0:00}:{1:00}", c.@get(Calendar.HOUR_OF_DAY), c.@get(Calendar.MINUTE))));
    }

    public J_String toMoney(long l) {
        // Digits are grouped with the current culture's separator: 3000000 gives $3,000,000 and
        // -1500 gives $-1,500.
        return new J_String(String.Format("${0:#,0}", l));
    }

    // 資金のウィンドウ: 行は m_sba[4] (1-3 行、4 は合計のみ)
    public void setFund() {
        // Mode 4 writes only row 0 and leaves rows 1 and 2 as they were; any other mode rewrites
        // all three.
        if (this.m_sba[4] == 4) {
            TUWnd.setString(this.m_iWndFund, 0, new J_String("Total " + this.toMoney(this.m_la[1] + this.m_la[3])));
            return;
        }
        TUWnd.setString(this.m_iWndFund, 0, new J_String("Fund " + this.toMoney(this.m_la[1])));
        TUWnd.setString(this.m_iWndFund, 1, new J_String("Assets " + this.toMoney(this.m_la[3])));
        TUWnd.setString(this.m_iWndFund, 2, new J_String("Total " + this.toMoney(this.m_la[1] + this.m_la[3])));
    }
}
