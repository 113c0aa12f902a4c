/*
 * Scaffolding for the game tests. Game.Start builds a 480x480 MainCanvas and starts it, and
 * Game.Press turns a key number into one pressed frame and one released frame. Fresh resets the
 * static font size and text-input flag before each test. Play builds on Press to start a new game,
 * flatten the map, walk menus and cursors, type text into the input prompt and read window text.
 * Every helper drives the same canvas through tick, so the calls run in the order a player's keys
 * would.
 */
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// テストの足場: 480x480 の MainCanvas を起動し、キーを押してフレームを進める
internal static class Game
{
    public static MainCanvas Start()
    {
        DJFont.m_iScr = 0;
        MainCanvas c = new MainCanvas();
        c.m_iWidth = 480;
        c.m_iHeight = 480;
        c.start();
        return c;
    }

    // key: initKey の番号 (0 上 1 下 2 左 3 右 4 決定 5 取消 6 * 7 soft1 8 soft2 9.. 0-9)
    public static void Press(MainCanvas c, int key)
    {
        // The key is held for one 16 ms frame and released for the next, so each call is a whole
        // press that costs 32 ms of play time.
        c.m_iKeypadState = MainCanvas.m_iaKA[key];
        c.tick(16);
        c.m_iKeypadState = 0;
        c.tick(16);
    }
}

// 各テストの前に: 静的な状態 (フォントの画面の大きさ、文字入力) を戻す
public abstract class Fresh
{
    protected Fresh()
    {
        DJFont.m_iScr = 0;
        MainCanvas.m_b2IME = 0;
    }
}

// 遊ぶ人の操作の足場: 新しいゲーム、草地だけの地図、メニュー、カーソル、文字入力、ウィンドウの文字
internal static class Play
{
    public static MainCanvas NewGame()
    {
        MainCanvas c = Game.Start();
        Keys(c, 4, 4); // Start > New game
        return c;
    }

    // 決まった形の世界を作るための、草地 (2) だけで建物のない地図
    public static MainCanvas Bare()
    {
        MainCanvas c = NewGame();
        // This overwrites all 57600 cells (the 240 x 240 map) with grass of value 0. It then
        // empties the building list, so no building is left pointing at a cell that was cleared.
        for (int i = 0; i < 57600; i++) {
            c.m_sbaMapTyp[i] = 2;
            c.m_sbaMapVal[i] = 0;
        }
        Building.resize(0);
        return c;
    }

    public static void Keys(MainCanvas c, params int[] keys)
    {
        foreach (int k in keys) {
            Game.Press(c, k);
        }
    }

    // 開いているメニュー w の行 row へ下キーで動かして決定
    public static void Pick(MainCanvas c, int w, int row)
    {
        // The 20-press cap keeps a row that is never reached from hanging the test. The confirm
        // key is pressed either way.
        for (int k = 0; k < 20 && TUWnd2.m_ia2Pos[w] != row; k++) {
            Game.Press(c, 1);
        }
        Game.Press(c, 4);
    }

    // 地図で決定してコマンドのウィンドウを開き、group (0 Track 1 Station 2 Train 3 Land 4 Functions) の item を選ぶ
    public static void Cmd(MainCanvas c, int group, int item)
    {
        Game.Press(c, 4);
        Pick(c, c.m_iWndCmd, group);
        int[] sub = { c.m_iWndCRail, c.m_iWndCStation, c.m_iWndCTrain, c.m_iWndCTochi, c.m_iWndCFunc };
        Pick(c, sub[group], item);
    }

    // 地図のカーソル (i = 1) か線路のカーソル (i = 3) をキーで (y, x) へ
    public static void MoveTo(MainCanvas c, int y, int x, int i = 1)
    {
        // Up (key 0) raises the coordinate. y is reached first, then x, with at most 300 presses
        // each.
        for (int k = 0; k < 300 && c.m_swa[i] != y; k++) {
            Game.Press(c, c.m_swa[i] < y ? 0 : 1);
        }
        for (int k = 0; k < 300 && c.m_swa[i + 1] != x; k++) {
            Game.Press(c, c.m_swa[i + 1] < x ? 3 : 2);
        }
    }

    // 線路の始点 f と線路のカーソル t (計画は putPlan、建設は constructRail)
    public static MainCanvas Aim(MainCanvas c, int fy, int fx, int ty, int tx)
    {
        c.m_iFY = fy;
        c.m_iFX = fx;
        c.m_swa[3] = (short)ty;
        c.m_swa[4] = (short)tx;
        return c;
    }

    public static void Lay(MainCanvas c, int fy, int fx, int ty, int tx)
    {
        Aim(c, fy, fx, ty, tx).constructRail();
    }

    // 窓口 (Main) と同じく、文字入力の答えを processIMEEvent に渡して一コマ進める
    public static unsafe void Type(MainCanvas c, string s)
    {
        // This only works while the game waits for text (m_b2IME == 1). Setting it to 2 and
        // passing nul-terminated UTF-8 bytes stands in for the input answer; the tick lets the
        // game take it.
        Assert.Equal(1, MainCanvas.m_b2IME);
        MainCanvas.m_b2IME = 2;
        byte[] b = Encoding.UTF8.GetBytes(s + "\0");
        fixed (byte* p = b) {
            c.processIMEEvent((sbyte*)p);
        }
        c.tick(16);
    }

    public static string Text(int w, int i)
    {
        return TUW_Text.m_saS[TUWnd.getText(w, i)].ToString();
    }

    public static int Count(MainCanvas c, int from, int to)
    {
        int n = 0;
        // Counts cells whose type lies in from..to, both ends included.
        foreach (sbyte t in c.m_sbaMapTyp) {
            if (t >= from && t <= to) {
                n++;
            }
        }
        return n;
    }
}
