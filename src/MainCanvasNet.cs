/*
 * Talks to the game server and handles the end of a game: login, fetching or entering the ranking,
 * and uploading the autosave. Every request goes through post, which builds the body with
 * getPostHed and reads the reply with readNet. It then hands the response code and reply lines to
 * a callback such as loginDone, rankingDone or saveDone. Under Windows Forms the exchange runs on
 * a background thread and m_bSend stays 1 until the callback runs on the UI thread; otherwise the
 * callback runs before post returns. The callbacks change m_iState, which tick uses to pick the
 * screen handler, so states 6 and 14 just wait for a reply.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

// MainCanvas: ネット (ログイン、ランキング、ネットセーブ) とゲームの終わり
// サーバの答え: 1 行目が "OK", "OK 値" か "NG 理由"、ランキングは続く行に "名前\t資産" (資産の多い順)
internal partial class MainCanvas {
    // ネットセーブで送るスロット (自動セーブ)
    public const int NET_SAVE_SLOT = 2;

    // ログイン画面の Yes: ID が空なら送らない。状態 6 (接続中) で送り、答えでタイトルの「その他」へ
    public void login() {
        // With no ID typed, the Yes/No window is restarted and nothing is sent, so the screen
        // stays on login.
        if (this.strlen(this.LoginID) == 0) {
            this.putMsg("Enter an ID first");
            this.startWndYesNo();
            return;
        }
        // State 6 has no case in tick, so no handler runs and input is ignored until loginDone
        // replaces the state.
        this.m_iState = 6;
        this.putMsg(new J_String("Connecting..."), -1);
        this.repaint();
        this.post("LOGIN", null, this.loginDone);
    }

    public void loginDone(int code, string[] a) {
        // m_bLogin later decides whether runTitle opens menu 7 or menu 4, and whether saveGameNet
        // and sendEntry may send.
        this.m_bLogin = this.isOK(a) ? 1 : 0;
        if (this.m_bLogin != 0) {
            this.m_iState = 7;
            this.putMsg("Logged in as " + this.toString(this.LoginID));
        }
        else {
            // 断られたらログイン画面に戻す (状態 4 はメッセージを描かない)
            this.m_iState = 5;
            // The Yes/No window is restarted so the user can try again; a reply "NG bad id" shows
            // "bad id".
            this.startWndYesNo();
            this.putMsg(this.netError(code, a, "Login refused"));
        }
    }

    // タイトルのランキング: 答えを状態 15 で見せる
    public void showRanking() {
        // While a threaded request is pending nothing is sent, and the state stays on the menu
        // until rankingDone sets 15.
        if (this.m_bSend == 0) {
            this.post("RANKING", null, this.rankingDone);
        }
    }

    // ENTRY と RANKING の答え
    public void rankingDone(int code, string[] a) {
        // Only sendEntry sets state 14, so this branch recognises a refused ENTRY and returns to
        // the entry screen instead of showing a ranking.
        if (this.m_iState == 14 && !this.isOK(a)) {
            this.m_iState = 13;
            this.entryMsg(this.netError(code, a, "Entry refused"));
            return;
        }
        string head = "Ranking";
        if (!this.isOK(a)) {
            head = this.netError(code, a, "Ranking refused");
        }
        else if (a[0].Length > 3) {
            head = "Ranking - your entry is #" + a[0].Substring(3);
        }
        TUWnd.setString(this.m_iWndRankResultMain, 0, new J_String(head));
        for (int i = 1; i < 11; i++) {
            string s = "";
            string[] e = a != null && i < a.Length ? a[i].Split('\t') : new string[0];
            long l;
            if (this.isOK(a) && e.Length == 2 && long.TryParse(e[1], out l)) {
                s = i + ". " + e[0] + "  " + this.toMoney(l);
            }
            TUWnd.setString(this.m_iWndRankResultMain, i, new J_String(s));
        }
        this.m_iState = 15;
        this.repaint();
    }

    // ネットセーブ (ログイン中だけ): 自動セーブのスロットをそのまま Base64 で送る
    public void saveGameNet() {
        if (this.m_bLogin == 0) {
            this.putMsg("Log in first");
            return;
        }
        if (this.m_bSend != 0) {
            return;
        }
        // The autosave file is sent byte for byte as Base64; if it is missing, nothing is posted.
        string path = MainCanvas.getSavePath(NET_SAVE_SLOT);
        if (!File.Exists(path)) {
            this.putMsg("No autosave to send");
            return;
        }
        this.putMsg(new J_String("Sending the save..."), -1);
        this.repaint();
        this.post("SAVE", new J_String(Convert.ToBase64String(File.ReadAllBytes(path))), this.saveDone);
    }

    // 答えの本文は saveGameNet_read_close が読み捨てるので応答コードで見る
    public void saveDone(int code, string[] a) {
        // readNet returns null for SAVE, so only the code decides: 200 is success, and a negative
        // code is reported as unreachable. That includes the -1 that post gives when no server
        // address is configured. Any other code is reported as refused.
        if (code == 200) {
            this.putMsg("The autosave is saved on the server");
        }
        else {
            this.putMsg(code < 0 ? "Cannot reach the server" : "The server refused the save");
        }
    }

    // ゲームの終わり (状態 12): 最後の資産と、m_la[4] を超えたらエントリーの Yes/No
    public void endGame() {
        // The total is fund m_la[1] plus assets m_la[3], the same sum setFund shows.
        long total = this.m_la[1] + this.m_la[3];
        this.m_iState = 12;
        TUWnd.setString(this.m_iWndRank, 0, new J_String("The game is over"));
        TUWnd.setString(this.m_iWndRank, 1, new J_String("Final assets " + this.toMoney(total)));
        // Entry is offered only when the total is strictly above m_la[4]. With the 10,000,000 set
        // by newGame, 12,000,000 asks Yes/No, while exactly 10,000,000 shows the target.
        if (this.m_la[4] < total) {
            TUWnd.setString(this.m_iWndRank, 2, new J_String("Enter the ranking?"));
            this.startWndYesNo();
        }
        else {
            TUWnd.setString(this.m_iWndRank, 2, new J_String("To enter, beat " + this.toMoney(this.m_la[4])));
        }
        this.repaint();
    }

    public void runRank() {
        int r;
        // The same test as endGame tells whether the Yes/No window is open. Without that window,
        // key 4 or 5, a left click or a right click counts as 2.
        if (this.m_la[4] < this.m_la[1] + this.m_la[3]) {
            r = this.checkYesNoKey(0, 0);
        }
        else {
            r = MainCanvas.m_sbaKey[4] == 1 || MainCanvas.m_sbaKey[5] == 1 || this.isMouseClickL() != 0 || this.m_iMouseR == 1 ? 2 : 0;
        }
        // Yes opens the entry screen with the nickname kept from earlier; any other non-zero
        // result returns to the title.
        if (r == 1) {
            this.m_iState = 13;
            this.entryMsg("Enter the ranking");
            TUWnd.setString(this.m_iWndEntryMain, 2, this.m_sNickName);
        }
        else if (r != 0) {
            this.m_iState = 2;
        }
        if (r != 0) {
            this.repaint();
        }
    }

    // エントリー (状態 13): 名前の入力、送信 (ログイン中だけ)、取消
    public void runEntry() {
        // An input answer is handled first, trimmed and cut to 16 characters (20 typed keep the
        // first 16), and nothing else runs this frame.
        if (MainCanvas.m_b2IME == 3) {
            string s = this.takeIME().ToString().Trim();
            this.m_sNickName = new J_String(s.Length > 16 ? s.Substring(0, 16) : s);
            TUWnd.setString(this.m_iWndEntryMain, 2, this.m_sNickName);
            return;
        }
        // Rows give 1 Nickname, 2 Send, 3 Cancel; a negative result also returns to the title.
        int r = this.checkWndKey(this.m_iWndEntryCmd);
        if (r == 1) {
            this.askText(4);
        }
        else if (r == 2) {
            this.sendEntry();
        }
        else if (r == 3 || r < 0) {
            this.m_iState = 2;
        }
        if (r != 0) {
            this.repaint();
        }
    }

    public void sendEntry() {
        // Both checks keep state 13 and report on the entry screen.
        if (this.m_bLogin == 0) {
            this.entryMsg("Log in first (Title > Other > Log in)");
            return;
        }
        if (this.m_sNickName.length() == 0) {
            this.entryMsg("Enter a nickname first");
            return;
        }
        // State 14 makes rankingDone treat the reply as an ENTRY answer. The body is the nickname,
        // a newline and the total: nickname N with 12000000 sends the lines N and 12000000.
        this.m_iState = 14;
        TUWnd.setString(this.m_iWndRank, 2, new J_String("Sending the entry..."));
        this.repaint();
        this.post("ENTRY", new J_String(this.m_sNickName + "\n" + (this.m_la[1] + this.m_la[3])), this.rankingDone);
    }

    // 状態 13 はメッセージのウィンドウを描かないので EntryMain の 1 行目に出す
    public void entryMsg(string s) {
        TUWnd.setString(this.m_iWndEntryMain, 0, new J_String(s));
        this.putMsg(s);
    }

    // 状態 14 (エントリーの送信中) は待つだけ、15 (結果) はタイトルへ戻る
    public void runRankResult() {
        // checkWndKey is called only in state 15, so keys pressed while waiting in 14 reach no
        // command window.
        if (this.m_iState == 15 && this.checkWndKey(this.m_iWndRankResultCmd) != 0) {
            this.m_iState = 2;
            this.repaint();
        }
    }

    // CMD を getPostHed の本文で送り、done(応答コード, 答えの行) を呼ぶ。
    // 窓 (Windows Forms) の中では別スレッドで送って窓のスレッドで受ける (m_bSend: 送信中)。テストではその場で
    public unsafe void post(string cmd, J_String prm, Action<int, string[]> done) {
        // A missing address fails at once, with a reply line that netError turns into the config
        // message.
        J_String url = TUFile.getServerURL();
        if (url == null) {
            done(-1, new string[] { "NG No server address in the config" });
            return;
        }
        J_String body = null;
        // getPostHed takes zero-terminated byte pointers, so both strings go through toSZ and are
        // pinned by fixed only for the call; body is filled through ref.
        sbyte[] apl = MainCanvas.toSZ("RAIL");
        sbyte[] c = MainCanvas.toSZ(cmd);
        fixed (sbyte* pa = apl, pc = c) {
            this.getPostHed(ref body, pa, pc, prm);
        }
        HttpConnection hc = new HttpConnection(url, body.getBytes());
        bool save = cmd == "SAVE";
        SynchronizationContext ctx = SynchronizationContext.Current;
        // Without a Windows Forms context the exchange and the callback run on the caller's
        // thread, and m_bSend is never set.
        if (!(ctx is System.Windows.Forms.WindowsFormsSynchronizationContext)) {
            string[] a = this.readNet(hc, save);
            done(hc.m_iResponseCode, a);
            return;
        }
        this.m_bSend = 1;
        Thread t = new Thread(() => {
            string[] a = this.readNet(hc, save);
            // ctx.Post runs this on the UI thread; m_bSend is cleared before done so a callback
            // may start another request.
            ctx.Post(o => {
                this.m_bSend = 0;
                done(hc.m_iResponseCode, a);
                this.repaint();
            }, null);
        });
        t.IsBackground = true;
        t.Start();
    }

    public string[] readNet(HttpConnection hc, bool save) {
        if (save) {
            this.saveGameNet_read_close(hc);
            return null;
        }
        hc.connect();
        InputStream input = hc.openInputStream();
        MemoryStream ms = new MemoryStream();
        sbyte[] buf = new sbyte[1024];
        int n;
        // Reads 1024-byte chunks until read gives 0 or less; BlockCopy moves the sbyte bits
        // unchanged into a byte array.
        while ((n = input.read(buf)) > 0) {
            byte[] b = new byte[n];
            Buffer.BlockCopy(buf, 0, b, 0, n);
            ms.Write(b, 0, n);
        }
        input.close();
        hc.close();
        // CR is dropped and the text split on LF, so a reply ending in a line break yields a final
        // empty string, shown as a blank row.
        return Encoding.UTF8.GetString(ms.ToArray()).Replace("\r", "").Split('\n');
    }

    public bool isOK(string[] a) {
        // Only "OK" itself or "OK " plus a value passes; "OKAY" and null fail. Split always gives
        // at least one element, so a[0] exists.
        return a != null && (a[0] == "OK" || a[0].StartsWith("OK "));
    }

    // 失敗の文: 通信できない、サーバの理由 (NG の後)、無ければ what
    public string netError(int code, string[] a, string what) {
        // "NG reason" yields the reason; otherwise a negative code means no connection and any
        // other code falls back to what.
        if (a != null && a[0].StartsWith("NG ")) {
            return a[0].Substring(3);
        }
        return code < 0 ? "Cannot reach the server" : what;
    }

    // 0 で終わるバイト列 (getPostHed の sbyte*)
    public static sbyte[] toSZ(string s) {
        // The appended \0 becomes the terminating zero byte that getPostHed's sbyte* parameters
        // need.
        return new J_String(s + "\0").getBytes();
    }
}
