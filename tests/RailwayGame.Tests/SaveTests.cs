/*
 * Tests saving and continuing through the menus, the record format that saves are built from, the
 * autosave rule, the function menu's settings and drawing of nested 3D groups. Each test builds
 * its own canvas with the Play and Game helpers. Train, Rail, Station and Module1 are read through
 * their class names, so the tests take values before an action and compare them after it.
 */
using System.IO;
using Xunit;

public class SaveTests : Fresh
{
    /// <summary>
    /// Pixel coordinates at 64 per cell: Y = 7712 is the middle of row 120 and X = 7680 is the west
    /// edge of column 120, so track from X to X + 4 * 64 spans columns 120 to 123.
    /// </summary>
    const int Y = 120 * 64 + 32, X = 120 * 64;

    [Fact]
    public void SaveThenContinueFromTheTitleOfANewRunRestoresTheGame()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, Y, X, Y, X + 4 * 64);
        // The platform goes at cell (120, 121), which is where the station name is looked up after
        // loading.
        c.m_swa[1] = 120;
        c.m_swa[2] = 121;
        c.constructForm();
        Station.setName(0, new J_String("Alpha"));
        c.buyTrain();
        Train.setRail(0, 120, 122, 0, 2);
        c.tick(1000);
        // The slot 1 file is deleted first so that the title's Continue 1 line can only come from
        // the save made below.
        File.Delete(MainCanvas.getSavePath(1));
        Play.MoveTo(c, 110, 110);
        Game.Press(c, 14); // pause, so that the saved game is the one seen here
        // These values are taken after the pause so that no tick moves them before the save.
        long time = c.m_la[0], fund = c.m_la[1], rp = Train.m_aRP[0], sp = Train.m_SP[0];
        Play.Cmd(c, 4, 6); // Functions > Save 1
        Assert.Equal("Saved in slot 1", Play.Text(c.m_iWndMsg, 0));
        Play.Pick(c, c.m_iWndCFunc, 9); // Title
        Assert.Equal(2, c.m_iState);

        DJFont.m_iScr = 0; // quit, start again
        MainCanvas d = Game.Start();
        // The restarted game starts with no track, so the track, map cell, name and train checked
        // below can only come from the loaded file.
        Assert.Equal(0, Rail.size());
        Game.Press(d, 4);
        Assert.Equal("Continue 1 1970/01/01 06h", Play.Text(d.m_iWndTitleHajime, 1));
        Assert.Equal("Continue 2 --", Play.Text(d.m_iWndTitleHajime, 2));
        Play.Pick(d, d.m_iWndTitleHajime, 2); // an empty slot
        Assert.Equal(2, d.m_iState);
        Assert.Equal("No saved game in that slot", Play.Text(d.m_iWndMsg, 0));
        Game.Press(d, 4);
        Play.Pick(d, d.m_iWndTitleHajime, 1);
        // Continuing from a filled slot leaves the title's state 2, unlike the empty slot above.
        Assert.Equal(11, d.m_iState);
        Assert.Equal(time, d.m_la[0]);
        Assert.Equal(fund, d.m_la[1]);
        Assert.Equal(new[] { Y, X + 4 * 64 }, Rail.getEndYX(0));
        Assert.Equal(4, d.getMapTyp(120, 123));
        Assert.Equal("Alpha", Station.getName(Form.searchStIndex(120, 121)).ToString());
        Assert.Equal(new[] { rp, sp }, new[] { Train.m_aRP[0], Train.m_SP[0] });
        Game.Press(d, 14); // and it runs on
        // Up to ten 100 ms ticks are allowed, because the train's position may not change on the
        // first one.
        for (int k = 0; k < 10 && Train.m_aRP[0] == rp; k++) {
            d.tick(100);
        }
        Assert.NotEqual(rp, Train.m_aRP[0]);
    }

    [Fact]
    public void EachFunctionChangesWhatItSays()
    {
        MainCanvas c = Play.Bare();
        c.m_gl = new Graphics();
        Play.Cmd(c, 4, 0); // Fund display: the total only
        Play.Pick(c, c.m_iWndCFCPut, 4);
        // Row 4 of the fund display choices is stored as 4 in m_sba[4].
        Assert.Equal(4, c.m_sba[4]);
        Assert.Equal("Total " + c.toMoney(c.m_la[1] + c.m_la[3]), Play.Text(c.m_iWndFund, 0));
        c.addFund(-1234L);
        Play.Pick(c, c.m_iWndCFunc, 1); // Balance
        Assert.Equal("Day spending $1,234", Play.Text(c.m_iWndCFCBalance, 1));
        Game.Press(c, 4);
        Assert.Equal(0, c.m_bCFCBalance);
        Play.Pick(c, c.m_iWndCFunc, 2); // Refresh rate: 100 ms
        Play.Pick(c, c.m_iWndCFCRRate, 4);
        Assert.Equal(100, c.getRRate());
        Play.Pick(c, c.m_iWndCFunc, 3); // Font: tiny, and the windows laid out for it
        Play.Pick(c, c.m_iWndCFCFont, 2);
        // 480 * 4 / 120 = 16.
        Assert.Equal(480 * 4 / 120, c.getFontSize());
        Assert.Equal(c.getFontSize(), TUW_Text2.m_iFont);
        // At font size 16 the command window's top is 30 * 16 / 12 = 40.
        Assert.Equal(30 * 16 / 12, TUWnd.m_iaY[c.m_iWndCmd]);
        Play.Pick(c, c.m_iWndCFunc, 5); // Autosave off
        Assert.Equal(0, c.m_sba[5]);
        Play.Pick(c, c.m_iWndCFunc, 8); // Pause
        Assert.Equal(1, c.m_sba[2]);
        Play.Pick(c, c.m_iWndCFunc, 4); // 3D: the map is drawn in 3D
        Assert.Equal(1, c.m_sba[6]);
        int n = Module1.m_iVertexCount;
        c.paint(new Graphics());
        Assert.True(Module1.m_iVertexCount > n);
        Play.Cmd(c, 4, 4); // and back
        Assert.Equal(0, c.m_sba[6]);
    }

    [Fact]
    public void SPWriteAndSPReadRoundTripEveryRecordTypeInOrder()
    {
        MainCanvas c = Game.Start();
        MTP[] w = {
            new MTP(new J_String("RAIL"), new sbyte[] { -1, 2 }),
            new MTP(new J_String(""), new short[] { -300, 300, 0 }),
            new MTP(new J_String("x"), new int[] { int.MinValue, 7 }),
            new MTP(new J_String("long"), new long[] { 1L << 40 })
        };
        MemoryStream ms = new MemoryStream();
        DataOutputStream dos = new DataOutputStream(ms);
        foreach (MTP m in w) {
            c.SPWrite(dos, m);
        }
        // Each reader holds an empty array of the same element type as the record written at that
        // place, and the readers are used in the order the records were written.
        MTP[] r = { new MTP(null, new sbyte[0]), new MTP(null, new short[0]), new MTP(null, new int[0]), new MTP(null, new long[0]) };
        DataInputStream dis = new DataInputStream(new MemoryStream(ms.ToArray()));
        int bytes = 0;
        foreach (MTP m in r) {
            // SPRead returns the bytes it consumed, so the sum must equal the whole stream's
            // length.
            bytes += c.SPRead(dis, m);
        }
        Assert.Equal(ms.ToArray().Length, bytes); // name, 0, byte count, data
        Assert.Equal(w[0].sb, r[0].sb);
        Assert.Equal(w[1].sw, r[1].sw);
        Assert.Equal(w[2].sdw, r[2].sdw);
        Assert.Equal(w[3].sqw, r[3].sqw);
    }

    [Fact]
    public void AutosaveOnlyWhenTheClockHasMovedSinceTheLastSave()
    {
        MainCanvas c = Play.NewGame();
        string path = MainCanvas.getSavePath(2);
        File.Delete(path);
        // With the last save time equal to the clock, saveAuto returns 0 and writes nothing.
        c.m_lSaveDT = c.m_la[0];
        Assert.Equal(0, c.saveAuto());
        Assert.False(File.Exists(path));
        // Advancing a frame moves the clock past the last save time, so the next saveAuto writes
        // slot 2 and returns 1.
        c.nextFrame(60000);
        Assert.Equal(1, c.saveAuto());
        Assert.True(File.Exists(path));
        Assert.Equal(c.m_la[0], c.m_lSaveDT);
        Assert.Equal(0, c.saveAuto());
        c.nextFrame(60000);
        // With the clock moved again, turning autosave off is what makes saveAuto return 0.
        c.m_sba[5] = 0; // autosave off
        Assert.Equal(0, c.saveAuto());
    }

    [Fact]
    public void RenderObject3DDrawsEveryPrimitiveInAGroupAndItsSubgroups()
    {
        MainCanvas c = Game.Start();
        Group g = new Group();
        g.addElement(c.m_graBuilding[0]); // a box: five quads
        g.addElement(c.m_prArrow); // a triangle
        Group top = new Group();
        top.addElement(g);
        top.addElement(c.m_prSea); // a quad
        int n = Module1.m_iVertexCount;
        c.m_tug.m_g3.renderObject3D(top, c.m_trans);
        // 5 quads * 4 + 3 + 4 = 27 vertices: the group inside top is drawn as well as top's own
        // quad.
        Assert.Equal(n + 5 * 4 + 3 + 4, Module1.m_iVertexCount);
    }
}
