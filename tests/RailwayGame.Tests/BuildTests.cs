using Xunit;

// 線路・駅・ホーム・土地。座標: 地図のセル (my, mx)、線路の点は 1 セル = 64 (横の線路は y = 64k + 32 を通る)
public class BuildTests : Fresh
{
    const int Y = 120 * 64 + 32, X = 120 * 64; // セル (120, 120) の左の辺の中点

    /// <summary>
    /// Counts only the pieces Rail.isValid reports, not every slot up to Rail.size(). The values
    /// are summed, so isValid must give 0 or 1.
    /// </summary>
    static int Valid()
    {
        int n = 0;
        for (int i = 0; i < Rail.size(); i++) {
            n += Rail.isValid(i);
        }
        return n;
    }

    [Fact]
    public void LayAStraightTrackABranchWithAPointAndRemoveAPiece()
    {
        MainCanvas c = Play.Bare();
        Play.Cmd(c, 0, 0); // Track > Lay track
        Assert.Equal(1, c.m_bCursorR);
        // The third argument moves the track cursor (m_swa[3], m_swa[4]). That cursor works in
        // track units of 64 per cell, not in cells.
        Play.MoveTo(c, Y, X, 3);
        Game.Press(c, 4); // the start
        Play.MoveTo(c, Y, X + 4 * 64, 3);
        Game.Press(c, 4); // the plan and its price
        Assert.Equal(1, c.m_bYesNo);
        // Fund plus assets is taken before Yes. Laid track adds nothing to assets, so the sum
        // falls by the whole price.
        long price = c.m_sqwCost, total = c.m_la[1] + c.m_la[3];
        Assert.Equal("Lay track for " + c.toMoney(price) + "?", Play.Text(c.m_iWndMsg, 0));
        Game.Press(c, 4); // Yes
        Assert.Equal(total - price, c.m_la[1] + c.m_la[3]);
        Assert.Equal("Fund " + c.toMoney(c.m_la[1]), Play.Text(c.m_iWndFund, 0));
        Assert.Equal(1, Valid());
        Assert.Equal(new[] { Y, X + 4 * 64 }, Rail.getEndYX(0));
        // The end X + 256 is the left edge of cell 124. Track therefore fills cells 120 to 123,
        // and the last of them has type 4 (track).
        Assert.Equal(4, c.getMapTyp(120, 123));

        Game.Press(c, 5); // drop the start; a branch from the middle
        Play.MoveTo(c, Y, X + 2 * 64, 3);
        Game.Press(c, 4);
        // From the point at X + 128 this rises 96 in 192. That is a 1:2 slope of about 27 degrees,
        // gentle enough for a branch.
        Play.MoveTo(c, Y + 96, X + 5 * 64, 3);
        Play.Keys(c, 4, 4);
        Assert.Equal(3, Valid()); // the track divided at the point, and the branch
        Assert.Equal(new[] { Y, X + 128 }, new int[] { Bunki.m_y[0], Bunki.m_x[0] });
        Assert.Equal(new[] { Y + 96, X + 5 * 64 }, Rail.getEndYX(2));

        Play.Keys(c, 5, 5); // back to the map
        Play.Cmd(c, 0, 1); // Track > Remove track
        Play.MoveTo(c, 120, 120);
        Game.Press(c, 4);
        Assert.Equal("Remove track for $100?", Play.Text(c.m_iWndMsg, 0));
        long fund = c.m_la[1];
        Game.Press(c, 4);
        Assert.Empty(Rail.searchMP(120, 120));
        Assert.NotEmpty(Rail.searchMP(120, 121));
        Assert.Equal(0, c.getMapTyp(120, 120));
        Assert.Equal(fund - 100, c.m_la[1]);
    }

    [Fact]
    public void BuildANamedStationAPlatformOnTheTrackAndRenameIt()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, Y, X, Y, X + 4 * 64);
        Play.Cmd(c, 1, 0); // Station > Build station
        Play.MoveTo(c, 121, 121);
        Game.Press(c, 4);
        long fund = c.m_la[1], total = c.m_la[1] + c.m_la[3];
        Assert.Equal("Build a station for $15,064?", Play.Text(c.m_iWndMsg, 0)); // building + land
        Game.Press(c, 4);
        Play.Type(c, "Alpha");
        int st = Station.searchStIndex(121, 121);
        Assert.Equal("Alpha", Station.getName(st).ToString());
        Assert.Equal(8, c.getMapTyp(121, 121));
        Assert.Equal(fund - 15064, c.m_la[1]);
        // Fund falls by 15,064 but fund plus assets falls only by 3,000, so 12,064 of the price is
        // kept as assets.
        Assert.Equal(total - 3000, c.m_la[1] + c.m_la[3]);

        Game.Press(c, 5);
        Play.MoveTo(c, 120, 121);
        Play.Cmd(c, 1, 1); // Station > Build platform, beside the building
        Game.Press(c, 4);
        Assert.Equal(0, MainCanvas.m_b2IME); // it joins Alpha: no name asked
        Assert.Equal(st, Form.searchStIndex(120, 121));
        Play.MoveTo(c, 122, 121); // bare land
        Game.Press(c, 4);
        Assert.Equal("No track here", Play.Text(c.m_iWndMsg, 0));
        // A refused platform leaves no entry in Form.
        Assert.Equal(-1, Form.searchIndex(122, 121));

        Game.Press(c, 5); // the station window, and rename
        Play.MoveTo(c, 121, 121);
        Game.Press(c, 4);
        Assert.Equal(1, c.m_bStation);
        c.paint(new Graphics());
        Assert.Equal("Alpha", Play.Text(c.m_iWndStationName, 0));
        Game.Press(c, 4);
        Play.Type(c, "Beta");
        Assert.Equal("Beta", Station.getName(st).ToString());
    }

    [Fact]
    public void RemovingTheTrackUnderALonePlatformRemovesItsStation()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, Y, X, Y, X + 4 * 64);
        Play.MoveTo(c, 120, 121);
        Play.Cmd(c, 1, 1); // Station > Build platform, away from any station
        Game.Press(c, 4);
        Play.Type(c, "Delta");
        Game.Press(c, 5);
        Play.MoveTo(c, 121, 121); // (select on a platform opens its timetable)
        Play.Cmd(c, 0, 1); // Track > Remove track on the platform, Yes: the platform goes with it
        Play.MoveTo(c, 120, 121);
        // Select the cell, answer Yes, then cancel back to the map.
        Play.Keys(c, 4, 4, 5);
        Assert.Equal(-1, Form.searchIndex(120, 121));
        Assert.Equal(-1, Station.searchStIndex(120, 121));

        Play.Cmd(c, 1, 0); // Station > Build station on the same cell
        // The new station can be named only because the old one, left with no platform, is gone.
        Play.Keys(c, 4, 4);
        Play.Type(c, "Eps");
        Assert.Equal("Eps", Station.getName(120, 121).ToString());
    }

    [Fact]
    public void EachRemovalAlongALineTakesOnlyItsOwnCell()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, Y, X, Y, X + 20 * 64); // cells 120..139
        // The cells are not in order, so later removals fall beside earlier gaps. Cells 134 and
        // 136, between those gaps, must stay.
        foreach (int mx in new[] { 133, 137, 135 }) {
            Play.MoveTo(c, 120, mx);
            Play.Cmd(c, 0, 1); // Track > Remove track, Yes
            Play.Keys(c, 4, 4, 5);
            Assert.Empty(Rail.searchMP(120, mx));
        }
        foreach (int mx in new[] { 132, 134, 136, 138, 139 }) {
            Assert.NotEmpty(Rail.searchMP(120, mx));
        }
    }

    [Fact]
    public void BuyAndSellARegionOfLand()
    {
        MainCanvas c = Play.Bare();
        Play.Cmd(c, 3, 0); // Land > Buy land
        Game.Press(c, 4); // one corner at (120, 120)
        // Rows 120 to 121 by columns 120 to 122 give 2 × 3 = 6 cells.
        Play.MoveTo(c, 121, 122);
        Game.Press(c, 4);
        Assert.Equal("Buy the land for $384?", Play.Text(c.m_iWndMsg, 0)); // 6 cells of value 64
        long fund = c.m_la[1], assets = c.m_la[3];
        Game.Press(c, 4);
        Assert.Equal(fund - 384, c.m_la[1]);
        Assert.Equal(assets + 384, c.m_la[3]);
        Assert.Equal(6, Play.Count(c, 0, 0));

        Game.Press(c, 5);
        Play.Cmd(c, 3, 1); // Land > Sell land, corners the other way round
        Game.Press(c, 4);
        Play.MoveTo(c, 120, 120);
        Game.Press(c, 4);
        Assert.Equal("Sell the land for $364?", Play.Text(c.m_iWndMsg, 0)); // 95 %
        // 95 % of 384 is 364.8, rounded down to $364.
        Game.Press(c, 4);
        Assert.Equal(fund - 384 + 364, c.m_la[1]);
        Assert.Equal(assets, c.m_la[3]);
        Assert.Equal(0, Play.Count(c, 0, 0));
        // Sold land turns to type 1, not back to the grass (2) it was before it was bought.
        Assert.Equal(1, c.getMapTyp(120, 120));
    }

    /// <summary>
    /// Plans without building anything. A cost of 0 means the plan was refused.
    /// </summary>
    static long Plan(MainCanvas c, int fy, int fx, int ty, int tx)
    {
        Play.Aim(c, fy, fx, ty, tx).putPlan();
        return c.m_sqwCost;
    }

    [Fact]
    public void ExtendRailRefusesSharpTurnsAndOverlapsAndStopsAtATrackEnd()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, Y, X, Y, X + 4 * 64); // east-west, through the cells' middles
        // 6400 is 100 × 64, a cell corner rather than a y = 64k + 32 line, so this track runs
        // corner to corner.
        Play.Lay(c, 6400, 6400, 6528, 6528); // a diagonal from a corner
        Assert.Equal(0, Plan(c, 6528, 6528, 6400, 6656)); // square off the diagonal's end
        Assert.True(Plan(c, 6528, 6528, 6656, 6656) > 0); // straight on
        Assert.Equal(0, Plan(c, Y, X + 128, Y, X + 256)); // inside the track along it
        Assert.True(Plan(c, Y, X + 128, Y + 96, X + 320) > 0); // inside it, off at 27 degrees: a branch
        Play.Lay(c, Y, X - 256, Y, X + 192); // from behind, aimed past its end: stops at the end
        // After Lay, m_iFY and m_iFX hold where laying ended.
        Assert.Equal(new[] { Y, X }, new[] { c.m_iFY, c.m_iFX });
        Play.Lay(c, Y + 640, X, Y + 608, X + 640); // aimed a little south of east: the nearest way is east
        Assert.Equal(new[] { Y + 640, X + 640 }, new[] { c.m_iFY, c.m_iFX });
        Play.Lay(c, 5120, 9600, 5760, 9504); // from a corner, a little west of north: it leans west
        Assert.True(c.m_iFX < 9600);
    }

    [Fact]
    public void ADirectionTheStartCannotTakeIsRefusedAndCostsNothing()
    {
        MainCanvas c = Play.Bare();
        Play.Cmd(c, 0, 0);
        Play.MoveTo(c, Y, X, 3);
        Game.Press(c, 4);
        Play.MoveTo(c, Y, X + 128, 3);
        Game.Press(c, 4);
        Game.Press(c, 4); // a track; laying goes on from its end
        long fund = c.m_la[1];
        Play.MoveTo(c, Y + 128, X + 128, 3); // due north from the middle of a side: not a way out
        Game.Press(c, 4);
        Game.Press(c, 4); // (a Yes, had it asked)
        Assert.Equal(fund, c.m_la[1]);
        Assert.Equal(1, Valid());
        Assert.Equal("Cannot lay track that way", Play.Text(c.m_iWndMsg, 0));
    }

    [Fact]
    public void BunkiIsSetOnlyOffATrackAtAGentleAngleWhereNoPointIs()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, Y, X, Y, X + 4 * 64);
        // d is the angle of a 1:2 slope. It matches the step from (Y, X + 128) to (Y + 32, X +
        // 192): 32 up for 64 across.
        int d = TUJLib.getAngle360(1, 2);
        Assert.Equal(1, Bunki.isSet(Y, X + 128, d, Y + 32, X + 192));
        Assert.Equal(0, Bunki.isSet(Y, X + 128, 0, Y, X + 192)); // along the track
        Assert.Equal(0, Bunki.isSet(Y, X + 128, 90, Y + 64, X + 128)); // square to it
        Assert.Equal(0, Bunki.isSet(Y + 64, X + 128, d, Y + 96, X + 192)); // no track
        c.addPoint(Y, X + 128, d, 1);
        Assert.Equal(0, Bunki.isSet(Y, X + 128, d, Y + 32, X + 192)); // a point is there already
    }

    [Fact]
    public void DivisionAndRemoveSplitTheTrackAndKeepThePlatformsOnTheirPieces()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, Y, X, Y, X + 4 * 64);
        // constructForm builds at the map cursor, set directly here to cell (120, 123).
        c.m_swa[1] = 120;
        c.m_swa[2] = 123;
        c.constructForm();
        long length = Rail.length_um(0), rp = Form.m_rp[0];
        Assert.Equal(-1, Rail.division(0, Y, X)); // at an end: nothing to divide
        int n = Rail.division(0, Y, X + 128);
        // Piece 0 keeps X to X + 128 (cells 120 and 121). The new piece n takes X + 128 to X + 256
        // (cells 122 and 123), and the platform goes with it.
        Assert.Equal(new[] { Y, X + 128 }, Rail.getEndYX(0));
        Assert.Equal(new[] { Y, X + 256 }, Rail.getEndYX(n));
        Assert.Equal(length, Rail.length_um(0) + Rail.length_um(n));
        Assert.Equal(n, Form.m_rail[0]);
        // m_rp is measured along the platform's track, so on moving to piece n it drops by piece
        // 0's length.
        Assert.Equal(rp - Rail.length_um(0), Form.m_rp[0]);

        Rail.remove(120, 121); // the piece in that cell goes, both sides stay
        Assert.Empty(Rail.searchMP(120, 121));
        Assert.NotEmpty(Rail.searchMP(120, 120));
        Assert.NotEmpty(Rail.searchMP(120, 122));
        // Piece 0, now only cell 120, and piece n.
        Assert.Equal(2, Valid());
    }

    static int St(int stBuild)
    {
        return StBuild.m_st[stBuild]; // (after addStBuild has grown the array)
    }

    [Fact]
    public void AStationBuiltBetweenTwoStationsMergesThem()
    {
        Play.Bare();
        Assert.Equal(0, St(Station.addStBuild(100, 100)));
        Assert.Equal(1, St(Station.addStBuild(100, 102)));
        Form.add(1, 0, 0, 99, 103); // a platform of station 1
        // The building touches stations 0 and 1. Station 1 joins station 0 along with its
        // buildings and platform, and m_Y[1] = -1 marks it gone.
        Assert.Equal(0, St(Station.addStBuild(100, 101)));
        Assert.Equal(0, Station.searchStIndex(100, 102));
        Assert.Equal(0, Form.searchStIndex(99, 103));
        Assert.Equal(-1, Station.m_Y[1]);

        Station.removeStBuild(100, 100); // station 0 stood there: it moves to another building
        Assert.Equal(new[] { 100, 102 }, new int[] { Station.m_Y[0], Station.m_X[0] });
    }

    [Fact]
    public void RemovalsWhereNothingStandsAndPlatformsOffASingleTrackChangeNothing()
    {
        MainCanvas c = Play.Bare();
        Play.Lay(c, Y, X, Y, X + 4 * 64);
        Play.Lay(c, Y, X + 128, Y + 96, X + 320); // a branch into (120, 122)
        Station.removeForm(100, 100); // no platform, no building, no track at (100, 100)
        Station.removeStBuild(100, 100);
        // The two-argument division takes track units. There is no track at (6400, 6400).
        Rail.division(100 * 64, 100 * 64);
        Assert.Equal(-1, Rail.addForm(100, 100)); // no track
        // Cell (120, 122) holds both the main track and the start of the branch.
        Assert.Equal(-1, Rail.addForm(120, 122)); // two tracks
        Assert.Equal(3, Valid());
        Assert.Equal(-1, Form.searchIndex(120, 122));
    }

    [Fact]
    public void SelectRegionPricesLandByWhatStandsOnIt()
    {
        MainCanvas c = Play.Bare();
        int[] types = { 2, 3, 12, 0, 4, 8 }; // grass, forest, house level 4 / own land, track, station
        for (int i = 0; i < 6; i++) {
            c.setMapTyp(100 + i / 3, 100 + i % 3, types[i]);
        }
        c.selectRegion(100, 100, 101, 102, -1);
        // Grass costs 64, forest 64 + 100, and the house 64 + 8 × 5 × 200 = 8,064. Own land, track
        // and station add nothing, giving 8,292 in all.
        Assert.Equal(64 + (64 + 100) + (64 + 8 * 5 * 200), c.m_sqwCost);
        c.selectRegion(101, 102, 100, 100, -1); // the corners either way round
        Assert.Equal(64 + (64 + 100) + (64 + 8 * 5 * 200), c.m_sqwCost);
        // Only the type-0 cell is priced, at 64.
        c.selectRegion(100, 100, 101, 102, -2); // to sell: only the company's own land
        Assert.Equal(64, c.m_sqwCost);
        // selectRegion only prices; no cell changes.
        for (int i = 0; i < 6; i++) {
            Assert.Equal(types[i], c.getMapTyp(100 + i / 3, 100 + i % 3));
        }
    }
}
