using Xunit;

// 列車: 東西の線路 (セル (100, 98..123))、ホーム A (100, 100) と B (100, 120)。A のまわりに家、B のまわりに会社
public class TrainTests : Fresh
{
    /// <summary>
    /// R = 6432, the middle of row 100.
    /// </summary>
    const int R = 100 * 64 + 32;

    static MainCanvas Line()
    {
        MainCanvas c = Play.Bare();
        // From 98 * 64 to 124 * 64 covers cells 98..123.
        Play.Lay(c, R, 98 * 64, R, 124 * 64);
        for (int i = 0; i < 2; i++) {
            c.m_swa[1] = 100;
            c.m_swa[2] = (short)(100 + 20 * i);
            c.constructForm();
            for (int dx = -1; dx <= 1; dx++) {
                c.constructBuilding(101, 100 + 20 * i + dx, i == 0 ? 9 + 6 : 21 + 6);
            }
        }
        return c;
    }

    // 列車 n の止まっているホームの駅 (走っていれば -1)
    static int StoppedAt(int n)
    {
        // A negative m_SP means the train is waiting at a platform.
        return Train.m_SP[n] < 0 ? Form.m_st[Train.m_NF[n]] : -1;
    }

    [Fact]
    public void BuyPlaceAndRunToAStationAndBackForFares()
    {
        MainCanvas c = Line();
        int a = Form.searchStIndex(100, 100), b = Form.searchStIndex(100, 120);
        Play.MoveTo(c, 101, 110);
        Play.Cmd(c, 2, 0); // Train > Train list
        Game.Press(c, 4); // "No.1 (buy)": the buy window
        Assert.Equal(1, c.m_bBuyTrain);
        Play.Keys(c, 0, 0, 3, 3); // up to the type row, type 3
        Play.Keys(c, 1, 3, 0); // down to the colour row, red, one step up
        long fund = c.m_la[1];
        Game.Press(c, 4);
        // The list's "type 3" is index 2.
        Assert.Equal(2, Train.m_Typ[0]);
        Assert.Equal(0x0100FF, Train.m_Clr[0]);
        Assert.Equal(fund - c.getCostTrain(2), c.m_la[1]);
        Assert.Equal("No.1 type 3 depot", Play.Text(c.m_iWndTrainList, 0));

        Game.Press(c, 4); // its commands: Place
        Play.Pick(c, c.m_iWndTrainCmd, 0);
        Play.MoveTo(c, 100, 110);
        Play.Keys(c, 4, 4); // the arrow (first east), placed
        Assert.Equal(1, Train.isArrange(0));

        // Bit 0x4000 of m_aRN holds the direction and the low 12 bits the rail index. A flipped
        // bit means the train has turned back.
        int dir = Train.m_aRN[0] & 0x4000, stops = 0;
        bool atB = false, back = false, atA = false;
        // At most 600 ticks of 100 ms, one minute of game time.
        for (int k = 0; k < 600 && !atA; k++) {
            c.tick(100);
            atB |= StoppedAt(0) == b;
            back |= atB && (Train.m_aRN[0] & 0x4000) != dir;
            atA |= back && StoppedAt(0) == a;
            stops += Train.m_SP[0] < 0 ? 1 : 0;
        }
        Assert.True(atA && stops > 0, "to B, turned at the end, back to A");
        Assert.True(c.m_sdwa[0] > 0, "fares of the day");
        Assert.True(c.m_sdwa[6] > c.getCostTrain(2), "running costs");

        Play.Keys(c, 16, 4); // '7': the train list; the train's state
        Play.Pick(c, c.m_iWndTrainCmd, 5);
        c.paint(new Graphics());
        // The state window shows the day income divided by 300000.
        Assert.Equal("Day " + c.toMoney(Train.m_IncomeD[0] / 300000L), Play.Text(c.m_iWndTrainStateB, 0));
    }

    [Fact]
    public void ATrainPassesAPlatformSetToPassAndTakesAPointSetToBranch()
    {
        MainCanvas c = Line();
        Play.Lay(c, R, 110 * 64, R + 128, 114 * 64); // a branch from (100, 110): a point
        c.m_swa[1] = 100;
        c.m_swa[2] = 108;
        c.constructForm();
        // Rounds the clock up to the next multiple of 600000 ms, e.g. 1,234,567 becomes 1,800,000,
        // so the slots set below hold for this whole run.
        c.m_la[0] = c.m_la[0] / 600000 * 600000 + 600000; // the start of a 10-minute slot
        Play.MoveTo(c, 100, 110); // the point's timetable: branch now
        Game.Press(c, 4);
        Assert.Equal(1, c.m_bPointDia);
        Play.Pick(c, c.m_iWndPointCmd, 1);
        Play.Pick(c, c.m_iWndPointCmd, 2);
        Play.MoveTo(c, 100, 108); // the platform's timetable: pass now
        Game.Press(c, 4);
        Assert.Equal(1, c.m_bFormDia);
        Play.Pick(c, c.m_iWndFormCmd, 1);
        Play.Pick(c, c.m_iWndFormCmd, 2);

        Assert.Equal(1, c.buyTrain());
        Train.setRail(0, 100, 105, 0, 2);
        // The low 12 bits of the rail end give the branch rail's index.
        int branch = Rail.searchRailEnd(R + 128, 114 * 64)[0] & 4095, stops = 0;
        // At most 20 ticks of 50 ms.
        for (int k = 0; k < 20 && (Train.m_aRN[0] & 4095) != branch; k++) {
            c.tick(50);
            stops += Train.m_SP[0] < 0 ? 1 : 0;
        }
        Assert.Equal(branch, Train.m_aRN[0] & 4095);
        // No stop at all shows the platform at (100, 108) was passed.
        Assert.Equal(0, stops);
    }

    [Fact]
    public void APointsTimetableOpensInACellWhereAnotherPointWasRemoved()
    {
        MainCanvas c = Line();
        Play.Lay(c, R, 110 * 64, R + 128, 114 * 64); // a point at the west edge of (100, 110), branching into it
        Play.Lay(c, R, 111 * 64, R - 128, 107 * 64); // and one at its east edge
        Play.MoveTo(c, 100, 109);
        Play.Cmd(c, 0, 1); // Track > Remove track west of it, Yes: the first point goes
        Play.Keys(c, 4, 4, 5);
        Play.MoveTo(c, 100, 110);
        Game.Press(c, 4);
        Assert.Equal(1, c.m_bPointDia);
        // The dialog must take the remaining point at the east edge, not the removed one.
        Assert.Equal(Bunki.searchIndex(R, 111 * 64), c.searchPointIndexM());
    }

    [Fact]
    public void APointSendsFacingTrainsByItsTimetableAndTrailingTrainsOnToTheTrunk()
    {
        MainCanvas c = Line();
        Play.Lay(c, R, 110 * 64, R + 128, 114 * 64); // trunk 0 (west), straight 1 (east), branch 2
        int t = Rail.searchIndexM(100, 105), s = Rail.searchIndexM(100, 115), b = Rail.searchRailEnd(R + 128, 114 * 64)[0] & 4095;
        // Adding 0x4000 to a rail index means eastbound.
        Assert.Equal(s | 0x4000, c.searchNextRail(t | 0x4000)); // eastbound on the trunk: straight
        Assert.Equal(t, c.searchNextRail(s)); // westbound from either side: the trunk
        Assert.Equal(t, c.searchNextRail(b));
        // 144 slots per point: 24 hours in 10-minute slots.
        c.setABit(Bunki.m_sbaDia, Bunki.searchIndex(R, 110 * 64) * 144 + c.getDiaTime(), 1);
        Assert.Equal(b | 0x4000, c.searchNextRail(t | 0x4000)); // branch now
        Assert.Equal(t, c.searchNextRail(s)); // still the trunk: no hairpin
        Assert.Equal(t, c.searchNextRail(b));
    }

    [Fact]
    public void AdvanceAndResearchNextCountStepToTheNextEvent()
    {
        MainCanvas c = Line();
        c.buyTrain();
        Train.setRail(0, 100, 110, 0, 2);
        // 800000 / 40 = 20000.
        Assert.Equal(800000 / 40, Train.researchNextCount(100000)); // from rest: until top speed
        long np = Train.m_NP[0], rp = Train.m_aRP[0];
        // 0 means no event. m_NP, the distance to the platform, and m_aRP both shrink by the step.
        Assert.Equal(0, Train.advance(0, 1000));
        Assert.Equal(np - 1000, Train.m_NP[0]);
        Assert.Equal(rp - 1000, Train.m_aRP[0]);
        // Advancing exactly m_NP returns 1 and leaves m_NP at 0.
        Assert.Equal(1, Train.advance(0, np)); // beyond the platform: it stops on it
        Assert.Equal(0, Train.m_NP[0]);
        Assert.Equal(rp - np, Train.m_aRP[0]);
        Train.m_SP[0] = -5000; // waiting there: until it leaves
        // The smaller of the wait and the limit: 5000 here, 3000 below.
        Assert.Equal(5000, Train.researchNextCount(100000));
        Assert.Equal(3000, Train.researchNextCount(3000));
    }

    [Fact]
    public void ATrainTurnsBackAtADeadEnd()
    {
        MainCanvas c = Line();
        c.buyTrain();
        Train.setRail(0, 100, 122, 0, 2);
        int dir = Train.m_aRN[0] & 0x4000;
        Assert.Equal(90000, c.advanceTrain(90000));
        Assert.Equal(1, Train.isArrange(0));
        Assert.NotEqual(dir, Train.m_aRN[0] & 0x4000);
        Assert.True(Train.m_SP[0] > 0);
        // After turning back it is still within cells 120..123.
        Assert.InRange(Train.getRCX(0), 120 * 64, 124 * 64);
    }

    [Fact]
    public void ATrainStopsAtAPlatformOnTheEndCellBeforeTurningBack()
    {
        MainCanvas c = Line();
        c.m_swa[1] = 100;
        c.m_swa[2] = 123; // the line's east end cell
        c.constructForm();
        int f = Form.searchIndex(100, 123);
        c.buyTrain();
        Train.setRail(0, 100, 121, 0, 2);
        int dir = Train.m_aRN[0] & 0x4000;
        bool stopped = false;
        for (int k = 0; k < 60 && (Train.m_aRN[0] & 0x4000) == dir; k++) {
            c.advanceTrain(5000);
            stopped |= Train.m_SP[0] < 0 && Train.m_NF[0] == f;
        }
        Assert.True(stopped, "stopped at the end platform");
        Assert.NotEqual(dir, Train.m_aRN[0] & 0x4000);
    }

    [Fact]
    public void TwoTrainsInOneCellStopTheClock()
    {
        MainCanvas c = Line();
        c.buyTrain();
        c.buyTrain();
        Train.setRail(0, 100, 110, 0, 2);
        Train.setRail(1, 100, 114, 0, -2);
        // A collision ends the frame early and pauses.
        Assert.True(c.nextFrame(600000) < 600000);
        Assert.Equal(1, c.m_sba[2]);
        Assert.NotEqual(-1, Train.checkCollision(0));
        Assert.Equal("Collision! The clock is stopped", Play.Text(c.m_iWndMsg, 0));
        // While stopped no time passes at all.
        Assert.Equal(0, c.nextFrame(60000));
    }

    [Fact]
    public void AStationAmidHomesBoardsWhatTheirOffersAddUpTo()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, R, 98 * 64, R, 104 * 64);
        c.m_swa[1] = 100;
        c.m_swa[2] = 100;
        c.constructForm();
        // The second value is each home's distance from the platform row: 1, 1 and 2.
        int[,] homes = { { 99, 1 }, { 101, 1 }, { 102, 2 } }; // (y, 100) and the ring, in takeTrain's order
        for (int i = 0; i < 3; i++) {
            c.constructBuilding(homes[i, 0], 100, 9);
        }
        c.buyTrain();
        Train.setRail(0, 100, 102, 0, -2);
        for (int k = 0; k < 60 && Train.m_SP[0] >= 0; k++) {
            c.advanceTrain(1000); // until it stops at the platform
        }
        // The random state and m_out are restored, since takeTrain consumes them. The per-home
        // calls then draw the same offers.
        int type = c.RND_type, count = c.RND_count;
        sbyte[] out0 = (sbyte[])Building.m_out.Clone();
        c.takeTrain(0);
        int aboard = Train.getTakeP(0);

        c.RND_type = type; // the same offers again, one home at a time
        c.RND_count = count;
        Building.m_out = out0;
        int offers = 0;
        for (int i = 0; i < 3; i++) {
            offers += c.takeTrain_main(homes[i, 0], 100, homes[i, 1], 0);
        }
        // The offers add up to 16 times the number aboard.
        Assert.Equal(offers >> 4, aboard);
        // 3 * 100 * 14 / 160 = 26 in integer arithmetic.
        Assert.True(aboard >= 3 * 100 * 14 / 160, "an empty home within 2 cells offers 100 * 14 / 160 people at least");
    }

    [Fact]
    public void BoardingIsBoundedByTheRoomAndAlightingByThoseAboard()
    {
        MainCanvas c = Line();
        int a = Form.searchStIndex(100, 100), b = Form.searchStIndex(100, 120);
        for (int dx = -3; dx <= 3; dx++) { // big houses and offices everywhere near both
            for (int y = 101; y <= 102; y++) {
                c.constructBuilding(y, 100 + dx, 20);
                c.constructBuilding(y, 120 + dx, 32);
            }
        }
        for (int k = 0; k < 3; k++) {
            c.buyTrain(); // more trains than stations: the third one carries the people
        }
        const int t = 2;
        Train.setRail(t, 100, 102, 0, -2); // it stops at A, waits and takes the people aboard
        for (int k = 0; k < 60 && Train.getTakeP(t) == 0; k++) {
            c.advanceTrain(5000);
        }
        // Boarding stops between 250 and 255 aboard, however many are offered.
        Assert.InRange(Train.getTakeP(t), 250, 255);
        c.takeTrain(t); // no room left
        Assert.InRange(Train.getTakeP(t), 250, 255);

        Train.setRail(t, 100, 100, 0, -2); // 200 from A get off at B, 20 cells away
        // m_aPaH and m_aSS hold 16 slots per train; this fills the train's first slot.
        Train.m_aPaH[t * 16] = 200;
        Station.m_aSS[t * 16] = (sbyte)a;
        long fund = c.m_la[1];
        c.trainGetOff(t, b);
        Assert.Equal(0, Train.getTakeP(t));
        // 20 cells * 200 people / 5 = 800.
        Assert.Equal(fund + 20 * 200 / 5, c.m_la[1]);
        Assert.Equal(200, Station.m_PTM[a]);
    }

    [Fact]
    public void BuyingATrainWithoutMoneyIsRefusedWithAMessage()
    {
        MainCanvas c = Line();
        c.setFund(1000L);
        // m_la[3] is zeroed as well, so the fund total cannot cover the price.
        c.m_la[3] = 0;
        Play.MoveTo(c, 101, 110);
        Play.Cmd(c, 2, 0);
        Play.Keys(c, 4, 4); // buy
        Assert.Equal("Cannot buy: not enough money or too many trains", Play.Text(c.m_iWndMsg, 0));
        Assert.Equal(0, Train.isValid(0));
        Assert.Equal(1000L, c.m_la[1]);
    }
}
