using Xunit;

// 線路・駅・ホーム・土地。座標: 地図のセル (my, mx)、線路の点は 1 セル = 64 (横の線路は y = 64k + 32 を通る)
public class BuildTests : Fresh
{
    const int Y = 120 * 64 + 32, X = 120 * 64;     // セル (120, 120) の左の辺の中点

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
        Play.Cmd(c, 0, 0);                          // Track > Lay track
        Assert.Equal(1, c.m_bCursorR);
        Play.MoveTo(c, Y, X, 3);
        Game.Press(c, 4);                           // the start
        Play.MoveTo(c, Y, X + 4 * 64, 3);
        Game.Press(c, 4);                           // the plan and its price
        Assert.Equal(1, c.m_bYesNo);
        long price = c.m_sqwCost, total = c.m_la[1] + c.m_la[3];
        Assert.Equal("Lay track for " + c.toMoney(price) + "?", Play.Text(c.m_iWndMsg, 0));
        Game.Press(c, 4);                           // Yes
        Assert.Equal(total - price, c.m_la[1] + c.m_la[3]);
        Assert.Equal("Fund " + c.toMoney(c.m_la[1]), Play.Text(c.m_iWndFund, 0));
        Assert.Equal(1, Valid());
        Assert.Equal(new[] { Y, X + 4 * 64 }, Rail.getEndYX(0));
        for (int mx = 120; mx < 124; mx++) {
            Assert.Equal(4, c.getMapTyp(120, mx));
        }

        Game.Press(c, 5);                           // drop the start; a branch from the middle
        Play.MoveTo(c, Y, X + 2 * 64, 3);
        Game.Press(c, 4);
        Play.MoveTo(c, Y + 96, X + 5 * 64, 3);
        Game.Press(c, 4);
        Game.Press(c, 4);
        Assert.Equal(3, Valid());                   // the track divided at the point, and the branch
        Assert.Equal(1, Bunki.isValid(0));
        Assert.Equal(Y, Bunki.m_y[0]);
        Assert.Equal(X + 2 * 64, Bunki.m_x[0]);
        Assert.Equal(new[] { Y + 96, X + 5 * 64 }, Rail.getEndYX(2));

        Game.Press(c, 5);
        Game.Press(c, 5);                           // back to the map
        Play.Cmd(c, 0, 1);                          // Track > Remove track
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
        Play.Cmd(c, 1, 0);                          // Station > Build station
        Play.MoveTo(c, 121, 121);
        Game.Press(c, 4);
        long fund = c.m_la[1], total = c.m_la[1] + c.m_la[3];
        Assert.Equal("Build a station for $15,064?", Play.Text(c.m_iWndMsg, 0));   // building + land
        Game.Press(c, 4);
        Play.Type(c, "Alpha");
        int st = Station.searchStIndex(121, 121);
        Assert.Equal("Alpha", Station.getName(st).ToString());
        Assert.Equal(8, c.getMapTyp(121, 121));
        Assert.Equal(fund - 15064, c.m_la[1]);
        Assert.Equal(total - 3000, c.m_la[1] + c.m_la[3]);

        Game.Press(c, 5);
        Play.MoveTo(c, 120, 121);
        Play.Cmd(c, 1, 1);                          // Station > Build platform, beside the building
        Game.Press(c, 4);
        Assert.Equal(0, MainCanvas.m_b2IME);        // it joins Alpha: no name asked
        Assert.Equal(st, Form.searchStIndex(120, 121));
        Play.MoveTo(c, 122, 121);                   // bare land
        Game.Press(c, 4);
        Assert.Equal("No track here", Play.Text(c.m_iWndMsg, 0));
        Assert.Equal(-1, Form.searchIndex(122, 121));

        Game.Press(c, 5);                           // the station window, and rename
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
    public void BuyAndSellARegionOfLand()
    {
        MainCanvas c = Play.Bare();
        Play.Cmd(c, 3, 0);                          // Land > Buy land
        Game.Press(c, 4);                           // one corner at (120, 120)
        Play.MoveTo(c, 121, 122);
        Game.Press(c, 4);
        Assert.Equal("Buy the land for $384?", Play.Text(c.m_iWndMsg, 0));      // 6 cells of value 64
        long fund = c.m_la[1], assets = c.m_la[3];
        Game.Press(c, 4);
        Assert.Equal(fund - 384, c.m_la[1]);
        Assert.Equal(assets + 384, c.m_la[3]);
        Assert.Equal(6, Play.Count(c, 0, 0));

        Game.Press(c, 5);
        Play.Cmd(c, 3, 1);                          // Land > Sell land, corners the other way round
        Game.Press(c, 4);
        Play.MoveTo(c, 120, 120);
        Game.Press(c, 4);
        Assert.Equal("Sell the land for $364?", Play.Text(c.m_iWndMsg, 0));     // 95 %
        Game.Press(c, 4);
        Assert.Equal(fund - 384 + 364, c.m_la[1]);
        Assert.Equal(assets, c.m_la[3]);
        Assert.Equal(0, Play.Count(c, 0, 0));
        Assert.Equal(1, c.getMapTyp(120, 120));
    }
}
