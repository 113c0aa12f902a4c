/*
 * Runs the game screen each frame: runGame advances the clock, closes the books, ends the game at
 * END_TIME, then passes input to exactly one active mode. Modes are checked in a fixed priority:
 * yes/no question, point timetable, platform timetable, station window, train command, train list,
 * command menus, train direction, track cursor, cell cursor. Menu choices set m_iCmdNow; a click
 * on the map checks the target and, for most commands, calls ask, and answerYesNo carries the
 * command out when Yes is chosen. m_iFY/m_iFX hold the start of a track plan or land region
 * between clicks, and m_sqwCost holds the price of the current selection.
 */
using System;

// MainCanvas: ゲーム画面 (状態 11) の操作
internal partial class MainCanvas {
    // m_iCmdNow: 地図のカーソルで選ぶ命令
    public const int CMD_RAIL = 1, CMD_RAIL_REMOVE = 2, CMD_STBUILD = 3, CMD_FORM = 4, CMD_STBUILD_REMOVE = 5;
    public const int CMD_FORM_REMOVE = 6, CMD_TOCHI_BUY = 7, CMD_TOCHI_SELL = 8, CMD_TRAIN_PLACE = 9, CMD_TRAIN_SELL = 10;

    public void runGame(int ms) {
        // When m_b2IME is 3, the text from takeIME is applied as the name of station
        // m_iIMEStation.
        if (MainCanvas.m_b2IME == 3) {
            this.setStationName(this.m_iIMEStation, this.takeIME());
        }
        // The game clock advances by ms scaled by TIME_RATE; the books are updated and the screen
        // repainted only when nextFrame reports a change.
        if (this.nextFrame(ms * TIME_RATE) != 0) {
            this.renewBooks();
            this.repaint();
        }
        // m_la[0] is the game time in milliseconds (renewBooks feeds it to the calendar); reaching
        // END_TIME ends the game before any input is read.
        if (this.m_la[0] >= END_TIME) {
            this.endGame();
            return;
        }
        // While a train is followed with the lock and is still on track, the cursor is moved to it
        // each frame.
        if (this.m_bTrainLock != 0 && Train.isArrange(this.m_iTrainIdx) != 0) {
            this.setCursorTrain();
        }
        // The map cursor is active only when no command window, train list or question is open.
        this.m_bCursorMap = this.m_bCmd == 0 && this.m_bTrain == 0 && this.m_bYesNo == 0 ? 1 : 0;
        if (this.m_bYesNo != 0) {
            // A train purchase question reads its answer from the buy window; other questions use
            // the plain yes/no check.
            int r = this.m_bBuyTrain != 0 ? this.checkYesNoKey(this.m_iWndBuyTrain, 1) : this.checkYesNoKey(0, 0);
            if (r != 0) {
                this.answerYesNo(r);
            }
        }
        else if (this.m_bPointDia != 0) {
            this.runDia(this.m_iWndPointCmd);
        }
        else if (this.m_bFormDia != 0) {
            this.runDia(this.m_iWndFormCmd);
        }
        else if (this.m_bStation != 0) {
            int r = this.checkWndKey(this.m_iWndStationCmd);
            // Choice 1 asks for a new station name; any nonzero result, including cancel, closes
            // the window.
            if (r == 1) {
                this.m_iIMEStation = this.searchStIndex();
                this.askText(1);
            }
            if (r != 0) {
                this.m_bStation = 0;
                this.repaint();
            }
        }
        else if (this.m_bTrainCmd != 0) {
            this.runTrainCmd();
        }
        else if (this.m_bTrain != 0) {
            this.runTrainList();
        }
        else if (this.m_bCmd != 0) {
            this.runCmd();
        }
        else if (this.m_iArrow != -1) {
            int r = this.checkArrowKey();
            // Confirming is refused with a message if no track runs in the chosen direction from
            // the cell; the arrow stays open so another direction can be tried.
            if (r == 1 && Rail.searchArrowM(this.m_swa[1], this.m_swa[2], this.getVY(this.m_iArrow), this.getVX(this.m_iArrow)) == -1) {
                this.putMsg("Cannot place the train that way");
            }
            else if (r == 1) {
                Train.setRail(this.m_iTrainSel, this.m_swa[1], this.m_swa[2], this.getVY(this.m_iArrow), this.getVX(this.m_iArrow));
                this.closeAll();
                this.putMsg("Train placed");
            }
            else if (r == -1) {
                // Cancel drops only the direction choice and leaves the placement command active.
                this.m_iArrow = -1;
                this.repaint();
            }
        }
        else if (this.m_bCursorR != 0) {
            this.runCursorR(ms);
        }
        else {
            this.runCursorM(ms);
        }
    }

    // 地図のセルを選ぶ: 命令がなければ、分岐・ホーム・駅舎の窓かコマンドのウィンドウを開く
    public void runCursorM(int ms) {
        // 0 means nothing was chosen, -1 is cancel, and any other value is a selection.
        int r = this.checkCursorKeyM(ms);
        if (r == 0) {
            // While a start cell is held, repainting lets the selected region follow the moving
            // cursor.
            if (this.m_iFY != -1) {
                this.repaint();
            }
            return;
        }
        int my = this.m_swa[1];
        int mx = this.m_swa[2];
        if (r == -1) {
            // Cancel backs out one level: first the held start cell, then the current command, and
            // if there is neither it releases the followed train.
            if (this.m_iFY != -1) {
                this.m_iFY = -1;
            }
            else if (this.m_iCmdNow != 0) {
                this.closeAll();
            }
            else {
                this.m_iTrainIdx = -1;
                this.m_bTrainLock = 0;
            }
            this.repaint();
            return;
        }
        this.m_bMouseClick = 1;
        switch (this.m_iCmdNow) {
            // With no command, a click opens the timetable of a point or platform under the
            // cursor, the station window on a station building (type 8), or otherwise the main
            // command window.
            case 0:
                if (Bunki.isValid(this.searchPointIndexM()) != 0) {
                    this.m_bPointDia = this.m_bPointCmd = 1;
                    this.openDia();
                }
                else if (this.searchFormIndex() != -1) {
                    this.m_bFormDia = this.m_bFormCmd = 1;
                    this.openDia();
                }
                else if (this.getMapTyp(my, mx) == 8) {
                    this.m_bStation = 1;
                }
                else {
                    this.m_bCmd = 1;
                }
                break;
            case CMD_RAIL_REMOVE:
                if (Rail.searchMP(my, mx).Length == 0) {
                    this.putMsg("No track here");
                }
                else {
                    this.ask("Remove track for " + this.toMoney(100L) + "?");
                }
                break;
            case CMD_STBUILD: {
                int t = this.getMapTyp(my, mx);
                // Stations can go only on types 0 to 3; the price is 15000 plus the land value,
                // except on type 0 (own land), where it is 15000 alone.
                if (t < 0 || t > 3) {
                    this.putMsg("Cannot build a station here");
                }
                else {
                    this.ask("Build a station for " + this.toMoney(15000L + (t != 0 ? this.getLandValue(my, mx) : 0)) + "?");
                }
                break;
            }
            case CMD_FORM: {
                // searchIndexM returns -1 for no track and values below -1 for cells the code
                // reports as points or crossings.
                int n = Rail.searchIndexM(my, mx);
                if (n == -1) {
                    this.putMsg("No track here");
                }
                else if (n < -1) {
                    this.putMsg("Not on points or crossings");
                }
                else if (this.searchFormIndex() != -1) {
                    this.putMsg("There is a platform already");
                }
                else if (this.constructForm() == -1) {
                    this.putMsg("Cannot build a platform here");
                }
                else {
                    this.askNewStationName(Form.searchStIndex(my, mx));
                }
                break;
            }
            case CMD_STBUILD_REMOVE:
                if (this.getMapTyp(my, mx) != 8) {
                    this.putMsg("No station here");
                }
                else {
                    this.ask("Remove the station for " + this.toMoney(1000L) + "?");
                }
                break;
            case CMD_FORM_REMOVE:
                if (this.searchFormIndex() == -1) {
                    this.putMsg("No platform here");
                }
                else {
                    this.ask("Remove the platform for " + this.toMoney(1000L) + "?");
                }
                break;
            case CMD_TOCHI_BUY:
            case CMD_TOCHI_SELL:
                // The first click holds the start cell with m_iFT = 1 so that putCursorM draws the
                // region; the second click prices the region from the start to this cell.
                if (this.m_iFY == -1) {
                    this.m_iFY = my;
                    this.m_iFX = mx;
                    this.m_iFT = 1;
                }
                else {
                    this.selectRegion(this.m_iFY, this.m_iFX, my, mx, this.m_iCmdNow == CMD_TOCHI_BUY ? -1 : -2);
                    if (this.m_sqwCost == 0L) {
                        this.putMsg("Nothing to " + (this.m_iCmdNow == CMD_TOCHI_BUY ? "buy" : "sell") + " there");
                    }
                    else if (this.m_iCmdNow == CMD_TOCHI_BUY) {
                        this.ask("Buy the land for " + this.toMoney(this.m_sqwCost) + "?");
                    }
                    else {
                        // Selling returns 95% of the region's price, e.g. 2000 becomes 1900.
                        this.ask("Sell the land for " + this.toMoney(this.m_sqwCost * 95L / 100L) + "?");
                    }
                }
                break;
            case CMD_TRAIN_PLACE: {
                int[] angles = Rail.getAllAngle16(my, mx);
                if (angles.Length == 0) {
                    this.putMsg("No track here");
                }
                else {
                    // The first direction the track allows becomes the initial arrow; runGame's
                    // arrow branch then handles the choice.
                    this.m_iArrow = angles[0];
                    this.putMsg("Choose the direction");
                }
                break;
            }
        }
        this.repaint();
    }

    // 線路を敷く: 始点を決め、計画の値段を見て Yes で建設
    public void runCursorR(int ms) {
        int r = this.checkCursorKeyR(ms);
        if (r == 0) {
            return;
        }
        if (r == -1) {
            if (this.m_iFY != -1) {
                this.m_iFY = -1;
            }
            else {
                this.closeAll();
            }
        }
        else if (this.m_iFY == -1) {
            // The first selection holds the start track point; m_iFT = 0 keeps putCursorM from
            // drawing a land region.
            this.m_iFY = this.m_swa[3];
            this.m_iFX = this.m_swa[4];
            this.m_iFT = 0;
        }
        else {
            this.putPlan();
            // putPlan prices the plan from the start to the cursor; a cost of zero means the track
            // cannot be laid.
            if (this.m_sqwCost == 0L) {
                this.putMsg("Cannot lay track that way");
            }
            else {
                // The track cursor is switched off while the question is open; answerYesNo
                // switches it back on for CMD_RAIL whichever answer is given.
                this.m_bCursorR = 0;
                this.ask("Lay track for " + this.toMoney(this.m_sqwCost) + "?");
            }
        }
        this.repaint();
    }

    public void ask(string s) {
        // The question goes out with -1 as putMsg's second argument, then the yes/no window opens;
        // runGame routes input to it until it is answered.
        this.putMsg(new J_String(s), -1);
        this.startWndYesNo();
    }

    // Yes/No の答え (1 = Yes)
    public void answerYesNo(int r) {
        // m_iMsgWait is cleared so putCost can write to the message window again.
        this.m_iMsgWait = 0;
        // A train purchase is answered first and does not depend on m_iCmdNow.
        if (this.m_bBuyTrain != 0) {
            this.m_bBuyTrain = 0;
            if (r == 1) {
                this.putMsg(this.buyTrain() != 0 ? "Train bought" : "Cannot buy: not enough money or too many trains");
                this.putTrainList();
            }
            this.repaint();
            return;
        }
        if (r == 1) {
            switch (this.m_iCmdNow) {
                case CMD_RAIL:
                    this.constructRail();
                    break;
                case CMD_RAIL_REMOVE:
                    this.removeRail();
                    break;
                case CMD_STBUILD: {
                    // A new station building returns its index, or -1 on failure; its station is
                    // asked for a name only if it is unnamed.
                    int n = this.constructStation();
                    if (n != -1) {
                        this.askNewStationName(StBuild.m_st[n]);
                    }
                    break;
                }
                case CMD_STBUILD_REMOVE:
                    this.removeStBuild();
                    break;
                case CMD_FORM_REMOVE:
                    this.removeForm();
                    break;
                case CMD_TOCHI_BUY:
                    this.buyTochi();
                    break;
                case CMD_TOCHI_SELL:
                    this.sellTochi();
                    break;
                case CMD_TRAIN_SELL:
                    this.sellTrain(this.m_iTrainSel);
                    this.putTrainList();
                    this.m_bTrainCmd = 0;
                    break;
            }
        }
        // Selling a train is one-shot, so the command is cleared on Yes or No; track laying
        // returns to the track cursor; land commands drop the held start cell.
        if (this.m_iCmdNow == CMD_TRAIN_SELL) {
            this.m_iCmdNow = 0;
        }
        if (this.m_iCmdNow == CMD_RAIL) {
            this.m_bCursorR = 1;
        }
        if (this.m_iCmdNow == CMD_TOCHI_BUY || this.m_iCmdNow == CMD_TOCHI_SELL) {
            this.m_iFY = -1;
        }
        this.repaint();
    }

    // 新しい駅 (名前が空) なら名前を聞く
    public void askNewStationName(int st) {
        // Only an empty name triggers text input; renaming an existing station goes through choice
        // 1 of the station window.
        if (st >= 0 && Station.getName(st).getBytes().Length == 0) {
            this.m_iIMEStation = st;
            this.askText(1);
        }
    }

    public void setStationName(int st, J_String s) {
        if (st < 0) {
            return;
        }
        // An empty entry falls back to a 1-based default, e.g. station index 4 is named Station 5.
        if (s.getBytes().Length == 0) {
            s = new J_String("Station " + (st + 1));
        }
        Station.setName(st, s);
    }

    // コマンドのウィンドウと、その下のウィンドウ
    public void runCmd() {
        int r;
        // Open sub-windows are checked before their parent menus, so only the innermost window
        // takes keys this frame.
        if (this.m_bCFCPut != 0) {
            r = this.checkWndKey(this.m_iWndCFCPut);
            if (r > 0) {
                // Choice r is stored 0-based, e.g. r = 2 stores 1 in m_sba[4]; any nonzero result,
                // including cancel, closes the sub-window.
                this.m_sba[4] = (sbyte)(r - 1);
                this.setFund();
            }
            if (r != 0) {
                this.m_bCFCPut = 0;
            }
        }
        else if (this.m_bCFCRRate != 0) {
            r = this.checkWndKey(this.m_iWndCFCRRate);
            if (r > 0) {
                this.m_sba[12] = (sbyte)(r - 1);
            }
            if (r != 0) {
                this.m_bCFCRRate = 0;
            }
        }
        else if (this.m_bCFCFont != 0) {
            r = this.checkWndKey(this.m_iWndCFCFont);
            if (r > 0) {
                this.m_sba[13] = (sbyte)(r - 1);
                this.resize();
            }
            if (r != 0) {
                this.m_bCFCFont = 0;
            }
        }
        else if (this.m_bCFCBalance != 0) {
            // The balance window has no choices; key 4 or 5, a left click or a right mouse press
            // closes it.
            r = MainCanvas.m_sbaKey[4] == 1 || MainCanvas.m_sbaKey[5] == 1 || this.isMouseClickL() != 0 || this.m_iMouseR == 1 ? 1 : 0;
            if (r != 0) {
                this.m_bCFCBalance = 0;
            }
        }
        else if (this.m_bCRail != 0) {
            r = this.checkWndKey(this.m_iWndCRail);
            // Laying track swaps the map cursor for the track cursor and starts it at the point
            // matching the current cell.
            if (r == 1) {
                this.closeAll();
                this.m_iCmdNow = CMD_RAIL;
                this.m_bCursorM = 0;
                this.m_bCursorR = 1;
                this.setRYXfromAYX();
            }
            else if (r == 2) {
                this.startCursorM(CMD_RAIL_REMOVE);
            }
            else if (r < 0) {
                this.m_bCRail = 0;
            }
        }
        else if (this.m_bCStation != 0) {
            r = this.checkWndKey(this.m_iWndCStation);
            if (r > 0) {
                // Choices 1 to 4 map to build station, build platform, remove station and remove
                // platform, in that order.
                this.startCursorM(new int[] { CMD_STBUILD, CMD_FORM, CMD_STBUILD_REMOVE, CMD_FORM_REMOVE }[r - 1]);
            }
            else if (r < 0) {
                this.m_bCStation = 0;
            }
        }
        else if (this.m_bCTochi != 0) {
            r = this.checkWndKey(this.m_iWndCTochi);
            if (r > 0) {
                this.startCursorM(r == 1 ? CMD_TOCHI_BUY : CMD_TOCHI_SELL);
            }
            else if (r < 0) {
                this.m_bCTochi = 0;
            }
        }
        else if (this.m_bCTrain != 0) {
            r = this.checkWndKey(this.m_iWndCTrain);
            if (r == 1) {
                this.closeAll();
                this.openTrainList();
            }
            else if (r < 0) {
                this.m_bCTrain = 0;
            }
        }
        else if (this.m_bCFunc != 0) {
            r = this.checkWndKey(this.m_iWndCFunc);
            this.runFunction(r);
        }
        else {
            r = this.checkWndKey(this.m_iWndCmd);
            // Main menu choices: 1 track, 2 station, 3 trains, 4 land, 5 functions; cancel closes
            // the menu.
            if (r == 1) {
                this.m_bCRail = 1;
            }
            else if (r == 2) {
                this.m_bCStation = 1;
            }
            else if (r == 3) {
                this.m_bCTrain = 1;
            }
            else if (r == 4) {
                this.m_bCTochi = 1;
            }
            else if (r == 5) {
                this.m_bCFunc = 1;
            }
            else if (r < 0) {
                this.m_bCmd = 0;
            }
        }
        // The screen is repainted only when a key decided something.
        if (r != 0) {
            this.repaint();
        }
    }

    public void startCursorM(int cmd) {
        this.closeAll();
        this.m_iCmdNow = cmd;
        this.putMsg("Choose a cell (select), cancel to stop");
    }

    // 機能のウィンドウ
    public void runFunction(int r) {
        switch (r) {
            // Options 1, 3 and 4 open sub-windows that runCmd handles; option 2 fills the balance
            // lines before opening its window.
            case 1: this.m_bCFCPut = 1; break;
            case 2: this.putBalance(); this.m_bCFCBalance = 1; break;
            case 3: this.m_bCFCRRate = 1; break;
            case 4: this.m_bCFCFont = 1; break;
            case 5: this.closeAll(); this.change3D(); break;
            case 6:
                // m_sba[5] toggles between 0 and 1.
                this.m_sba[5] = (sbyte)(1 - this.m_sba[5]);
                this.putMsg(this.m_sba[5] != 0 ? "Autosave on" : "Autosave off");
                break;
            case 7:
            case 8:
                // Options 7 and 8 save to slot 0 or 1, shown to the player as slots 1 and 2.
                this.saveGame(r - 7, 0);
                this.putMsg("Saved in slot " + (r - 6));
                break;
            case 9:
                this.togglePause();
                break;
            case 10:
                this.closeAll();
                // Leaves the game screen by setting state 2.
                this.m_iState = 2;
                this.resize();
                break;
            default:
                if (r < 0) {
                    this.m_bCFunc = 0;
                }
                break;
        }
    }

    // 収支のウィンドウ: 日・月・年の収入と支出、資産
    public void putBalance() {
        string[] name = { "Day", "Month", "Year" };
        for (int i = 0; i < 3; i++) {
            TUWnd.setString(this.m_iWndCFCBalance, i * 2, new J_String(name[i] + " income " + this.toMoney(this.m_sdwa[i])));
            TUWnd.setString(this.m_iWndCFCBalance, i * 2 + 1, new J_String(name[i] + " spending " + this.toMoney(this.m_sdwa[i + 6])));
        }
        TUWnd.setString(this.m_iWndCFCBalance, 6, new J_String("Assets " + this.toMoney(this.m_la[3])));
        TUWnd.setString(this.m_iWndCFCBalance, 7, new J_String("Fund " + this.toMoney(this.m_la[1])));
    }

    // ダイヤ (分岐・ホーム) の窓
    public void openDia() {
        this.renewDiaPos();
        this.m_iDiaPS = 1;
        this.m_iDiaPF = -1;
        this.putDiaLabel();
    }

    public void runDia(int iWnd) {
        int r = this.checkDiaKey(iWnd);
        // Each point or platform owns 144 consecutive slots, one per ten minutes; e.g. point 3 at
        // slot 10 uses entry 442. For points r - 1 is written as the bit, while platforms store 2
        // for r = 1 and 0 for r = 2.
        if (r == 1 || r == 2) {
            if (this.m_bPointDia != 0) {
                this.setABit(Bunki.m_sbaDia, this.searchPointIndexM() * 144 + this.m_iDiaPos, r - 1);
            }
            else {
                Form.m_DD[this.searchFormIndex() * 144 + this.m_iDiaPos] = (sbyte)(r == 1 ? 2 : 0);
            }
        }
        else if (r != 0) {
            // Any other nonzero result clears both the timetable flags and their command window
            // flags.
            this.m_bPointDia = this.m_bPointCmd = this.m_bFormDia = this.m_bFormCmd = 0;
        }
        else {
            // With no decision the label is refreshed, since the slot position may have moved.
            this.putDiaLabel();
        }
        this.repaint();
    }

    // 列車の一覧 (番号 m_iTrainS + m_iTrainC)
    public void openTrainList() {
        this.m_bTrain = 1;
        this.putTrainList();
        // Highlights the cursor row m_iTrainC.
        TUWnd.swapTextColor(this.m_iWndTrainList, this.m_iTrainC);
        this.repaint();
    }

    public void runTrainList() {
        int r = this.checkTrainListKey();
        if (r == 1) {
            // The chosen number is the scroll offset plus the cursor row; an unbought number goes
            // to the purchase question, which answerYesNo handles through m_bBuyTrain.
            int no = this.m_iTrainS + this.m_iTrainC;
            if (Train.isNonPurchaseFromNo(no) != 0) {
                this.m_bBuyTrain = 1;
                this.startWndYesNo();
            }
            else {
                this.m_iTrainSel = Train.toIndex(no);
                this.m_bTrainCmd = 1;
            }
        }
        else if (r == -1) {
            this.closeAll();
        }
        if (r != 0) {
            this.repaint();
        }
    }

    public void runTrainCmd() {
        int r = this.checkWndKey(this.m_iWndTrainCmd);
        int n = this.m_iTrainSel;
        switch (r) {
            case 1:
                this.closeAll();
                // m_iTrainSel is written again after closeAll so the placement uses the train
                // chosen here.
                this.m_iTrainSel = n;
                this.m_iCmdNow = CMD_TRAIN_PLACE;
                this.putMsg("Choose a track cell");
                break;
            case 2:
                if (Train.isArrange(n) != 0) {
                    Train.reverse(n);
                }
                break;
            case 3:
                Train.setNonPlacement(n);
                this.putTrainList();
                break;
            case 4:
                this.m_iCmdNow = CMD_TRAIN_SELL;
                // The sale price is 70% of the type's cost with integer division, e.g. 10000 gives
                // 7000; the sale itself happens in answerYesNo.
                this.ask("Sell the train for " + this.toMoney(this.getCostTrain(Train.m_Typ[n]) * 7 / 10) + "?");
                break;
            case 5:
            case 6:
                this.closeAll();
                this.m_iTrainIdx = n;
                // Choice 5 follows the train with the lock; choice 6 only selects it.
                this.m_bTrainLock = r == 5 ? 1 : 0;
                break;
        }
        if (r != 0) {
            // The command window stays open for reverse, depot and sell (2 to 4) and closes for
            // the rest; a confirmed sale closes it in answerYesNo.
            this.m_bTrainCmd = r >= 2 && r <= 4 ? 1 : 0;
            this.repaint();
        }
    }

    // 地図の表示の切り替えなどの近道のキー: * で 2D/3D、1 で拡大、3 で縮小、5 で一時停止、7 で列車の一覧、ホイールで拡大縮小
    public void checkFunctionKey() {
        if (MainCanvas.m_sbaKey[6] == 1) {
            this.change3D();
        }
        // m_swa[0] is the zoom step and is kept within 1 to 7.
        if ((MainCanvas.m_sbaKey[10] == 1 || this.m_iMouseWheel > 0) && this.m_swa[0] > 1) {
            this.renewBlockSize(-1);
            this.repaint();
        }
        if ((MainCanvas.m_sbaKey[12] == 1 || this.m_iMouseWheel < 0) && this.m_swa[0] < 7) {
            this.renewBlockSize(1);
            this.repaint();
        }
        if (MainCanvas.m_sbaKey[14] == 1) {
            this.togglePause();
        }
        if (MainCanvas.m_sbaKey[16] == 1 && this.m_iCmdNow == 0) {
            this.openTrainList();
        }
    }

    // 一時停止 (m_sba[2] > 0 で時計が止まる)
    public void togglePause() {
        // m_sba[2] is toggled between 0 and 1.
        this.m_sba[2] = (sbyte)(this.m_sba[2] > 0 ? 0 : 1);
        this.putMsg(this.m_sba[2] > 0 ? "Paused" : "Running");
    }

    // 日・月・年が変わったら帳簿を締める
    public void renewBooks() {
        // m_la[2] accumulates cost; each whole 300000 charges 1 to the fund and the remainder is
        // kept, e.g. 750000 charges 2 and leaves 150000.
        if (this.m_la[2] >= 300000L) {
            long cost = this.m_la[2] / 300000L;
            this.m_la[2] = this.m_la[2] - cost * 300000L;
            this.addFund(-cost);
        }
        Calendar c = Calendar.getInstance();
        c.setTimeInMillis(this.m_la[0]);
        // Day changes come from the game hour, while month and year changes come from the calendar
        // set to m_la[0].
        int day = this.getHour() / 24;
        if (day != this.m_iBeforeDay) {
            this.m_iBeforeDay = day;
            this.m_sdwa[0] = this.m_sdwa[6] = 0;
            Array.Clear(Train.m_IncomeD, 0, Train.m_IncomeD.Length);
        }
        if (c.@get(Calendar.MONTH) != this.m_iBeforeMonth) {
            this.m_iBeforeMonth = c.@get(Calendar.MONTH);
            this.m_sdwa[1] = this.m_sdwa[7] = 0;
            Array.Clear(Train.m_IncomeM, 0, Train.m_IncomeM.Length);
            for (int s = 0; s < Station.size(); s++) {
                // This month's passenger count becomes last month's, and the count restarts at 0.
                Station.m_PLM[s] = Station.m_PTM[s];
                Station.m_PTM[s] = 0;
            }
        }
        if (c.@get(Calendar.YEAR) != this.m_iBeforeYear) {
            this.m_iBeforeYear = c.@get(Calendar.YEAR);
            this.m_sdwa[2] = this.m_sdwa[8] = 0;
            Array.Clear(Train.m_IncomeY, 0, Train.m_IncomeY.Length);
        }
    }
}
