/*
 * Network tests against the in-memory RankingServer. Each instance finds a free loopback port,
 * starts the server there and points TUFile.m_sServer at it; Dispose stops it again. xUnit makes a
 * new instance for each test, so the server's IDs, ranking and saves start empty every time. LogIn
 * drives the title menus to send an ID and a password. The tests check login, ranking entry, the
 * net save, URL encoding, password masking and the refusals made when no one is logged in.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using StandInServer;
using Xunit;

// ネット: 各テストは代わりのサーバを空いているループバックのポートで起動し、ゲームをそこへ向ける
public class NetTests : IDisposable
{
    private readonly RankingServer m_srv = new RankingServer();

    public NetTests()
    {
        // Binding to port 0 lets the system choose a free port. The listener is stopped at once so
        // the server can bind that port.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        m_srv.Start(port);
        TUFile.m_sServer = "http://127.0.0.1:" + port + "/";
        DJFont.m_iScr = 0;                      // initFont は大きさが変わった時だけ新しい MainCanvas にフォントを作る
    }

    public void Dispose()
    {
        m_srv.Stop();
    }




    private static void LogIn(MainCanvas c, string id, string pass)
    {
        Play.Keys(c, 1, 4, 4);                       // タイトル > その他 > ログイン
        Assert.Equal(5, c.m_iState);
        Play.Keys(c, 0, 0, 4);                       // ID の行
        Play.Type(c, id);
        Play.Keys(c, 1, 4);                          // パスワードの行
        Play.Type(c, pass);
        Play.Keys(c, 1, 4);                          // Yes
    }

    [Fact]
    public void LoginEntryRankingAndNetSave()
    {
        MainCanvas c = Game.Start();
        // alice is unknown to the fresh server, so LOGIN registers her and answers OK.
        LogIn(c, "alice", "pw");
        Assert.Equal(7, c.m_iState);
        Assert.Equal(1, c.m_bLogin);

        // 終わりの直前から時計で終わらせる
        c.newGame();
        c.m_la[0] = MainCanvas.END_TIME - 1000;
        // The ranking is empty, so this entry is bound to take rank 1.
        c.m_la[1] = 20000000L;
        c.tick(16);
        Assert.Equal(12, c.m_iState);
        Play.Keys(c, 4);                             // Yes: エントリー
        Assert.Equal(13, c.m_iState);
        Play.Keys(c, 4);
        Play.Type(c, "Tester");
        Assert.Equal("Tester", Play.Text(c.m_iWndEntryMain, 2));
        Play.Keys(c, 1, 4);                          // 送信
        Assert.Equal(15, c.m_iState);
        Assert.Equal("Ranking - your entry is #1", Play.Text(c.m_iWndRankResultMain, 0));
        Assert.StartsWith("1. Tester", Play.Text(c.m_iWndRankResultMain, 1));
        Play.Keys(c, 4);
        Assert.Equal(2, c.m_iState);

        string path = MainCanvas.getSavePath(MainCanvas.NET_SAVE_SLOT);
        // The net save uses the real save slot on disk, so the old file is kept and put back
        // afterwards, or deleted if there was none.
        byte[] old = File.Exists(path) ? File.ReadAllBytes(path) : null;
        try {
            c.saveGame(MainCanvas.NET_SAVE_SLOT, 0);
            Play.Keys(c, 4);                         // その他 (ログイン中)
            Assert.Equal(7, c.m_iState);
            Play.Keys(c, 4);                         // ネットセーブ
            // The server keeps the Base64-decoded bytes, so equality with the file shows the save
            // survived the trip.
            Assert.Equal(File.ReadAllBytes(path), m_srv.GetSave("alice"));
            Assert.Equal("The autosave is saved on the server", Play.Text(c.m_iWndMsg, 0));
        }
        finally {
            if (old != null) {
                File.WriteAllBytes(path, old);
            }
            else {
                File.Delete(path);
            }
        }
    }

    [Fact]
    public void PostBodyIsUrlEncoded()
    {
        J_String a = null;
        TUFile.getPostHed(ref a, new J_String("a b&c"), new J_String("p=1"), new J_String("RAIL"), new J_String("ENTRY"), new J_String("Ann\n5"));
        // Space, '&', '=' and newline are escaped. The server splits the body on '&' before
        // unescaping, so the '&' inside an ID cannot split a field.
        Assert.Equal("ID=a%20b%26c&PASS=p%3D1&APL=RAIL&CMD=ENTRY&PRM=Ann%0A5", a.ToString());
    }

    [Fact]
    public void PasswordIsMasked()
    {
        MainCanvas c = Game.Start();
        c.setSByteA(c.LoginPass, 0, 15, new J_String("secret"));
        J_String a = null;
        c.toAsterString(ref a, c.LoginPass);
        Assert.Equal("******", a.ToString());
    }

    [Fact]
    public void NothingIsSentWithoutLogin()
    {
        MainCanvas c = Game.Start();
        // The game itself refuses an empty ID and never sends it.
        LogIn(c, "", "");                       // 空の ID は送らない
        Assert.Equal(5, c.m_iState);
        Assert.Equal("Enter an ID first", Play.Text(c.m_iWndMsg, 0));
        Play.Keys(c, 0, 0, 4);
        Play.Type(c, "bob");
        // Without a password the server answers NG, so m_bLogin stays 0.
        Play.Keys(c, 1, 1, 4);                       // パスワードなし: サーバが断る
        Assert.Equal(5, c.m_iState);
        Assert.Equal(0, c.m_bLogin);

        c.m_sNickName = new J_String("Nobody");
        c.m_la[1] = 20000000L;
        c.endGame();
        Play.Keys(c, 4, 1, 4);                       // エントリー > 送信
        Assert.Equal(13, c.m_iState);
        Assert.Equal("Log in first (Title > Other > Log in)", Play.Text(c.m_iWndEntryMain, 0));
        c.showRanking();
        Assert.Equal("", Play.Text(c.m_iWndRankResultMain, 1));

        c.setSByteA(c.LoginID, 0, 15, new J_String("bob"));
        c.saveGameNet();
        Assert.Equal("Log in first", Play.Text(c.m_iWndMsg, 0));
        // SAVE was never accepted for bob, so nothing is stored under that ID.
        Assert.Null(m_srv.GetSave("bob"));
    }
}
