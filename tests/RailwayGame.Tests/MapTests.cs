using System.Text;
using Xunit;

public class MapTests : Fresh
{
    [Fact]
    public void NewGameFromTheTitleShowsAMapWithTownsDateAndFund()
    {
        MainCanvas c = Play.NewGame();
        Assert.Equal(11, c.m_iState);
        Assert.True(Play.Count(c, 3, 3) > 0 && Play.Count(c, 9, 32) > 0); // forest, houses and offices
        Assert.Equal(3000000L, c.m_la[1]);
        Assert.Equal("Fund $3,000,000", Play.Text(c.m_iWndFund, 0));
        Assert.Equal("1970/01/01", Play.Text(c.m_iWndDate, 0));
        Assert.Equal("06:00", Play.Text(c.m_iWndTime, 0));
    }

    [Fact]
    public void TheClockRunsWithTheTicksStopsWhilePausedAndEndsTheGame()
    {
        MainCanvas c = Play.NewGame();
        long t = c.m_la[0];
        c.tick(10000); // 10 s of play = 1 hour of game
        // Going from 06:00 to 07:00 in 10 s means 10,000 × TIME_RATE = 3,600,000 game ms, so
        // TIME_RATE is 360.
        Assert.Equal(t + 10000L * MainCanvas.TIME_RATE, c.m_la[0]);
        Assert.Equal("07:00", Play.Text(c.m_iWndTime, 0));
        // nextFrame returns the game time it advanced: a full day here, and 0 while paused.
        Assert.Equal(24 * 3600000, c.nextFrame(24 * 3600000));
        Assert.Equal("1970/01/02", Play.Text(c.m_iWndDate, 0));

        // Key 14 is the digit '5', since keys from 9 up are 0 to 9.
        Game.Press(c, 14); // '5' pauses
        t = c.m_la[0];
        c.tick(10000);
        Assert.Equal(0, c.nextFrame(60000));
        Assert.Equal(t, c.m_la[0]);
        Game.Press(c, 14); // and runs again
        Assert.True(c.m_la[0] > t);

        c.m_la[0] = MainCanvas.END_TIME - 1000; // the end: the clock stops there, ranking screen
        // One 16 ms frame is 16 × 360 = 5,760 game ms, more than the 1,000 left. The clock is
        // clamped at END_TIME, not beyond.
        c.tick(16);
        Assert.Equal(12, c.m_iState);
        Assert.Equal(MainCanvas.END_TIME, c.m_la[0]);
    }

    [Fact]
    public void TheMapCursorStaysOnTheMap()
    {
        MainCanvas c = Play.NewGame();
        c.m_swa[1] = c.m_swa[2] = 239;
        // Up raises y, so up and right at 239 would leave the map.
        Play.Keys(c, 0, 3);
        Assert.Equal(new short[] { 239, 239 }, new[] { c.m_swa[1], c.m_swa[2] });
        c.m_swa[1] = c.m_swa[2] = 0;
        Play.Keys(c, 1, 2);
        Assert.Equal(new short[] { 0, 0 }, new[] { c.m_swa[1], c.m_swa[2] });

        // the mouse over the sea beyond the corner of the map (scrolled to the corner)
        c.m_swa[5] = c.m_swa[6] = 0;
        c.m_iMouseY = 470;
        c.m_iMouseX = 10;
        c.m_bMouseMove = 1;
        c.tick(16);
        Assert.InRange(c.m_swa[1], 0, 239);
        Assert.InRange(c.m_swa[2], 0, 239);
    }

    [Fact]
    public void ZoomKeepsTheBlockSizeWithinItsLimits()
    {
        MainCanvas c = Play.NewGame();
        Assert.Equal(7, c.m_swa[0]); // a new game starts zoomed out
        // 480 × 8 / 7 / 20 = 27 pixels, with integer division.
        Assert.Equal(480 * 8 / 7 / 20, c.m_iBlockSize);
        // Key 12 is '3' and key 10 is '1'.
        Game.Press(c, 12); // '3' zooms out: not beyond 7
        Assert.Equal(7, c.m_swa[0]);
        for (int k = 0; k < 8; k++) {
            Game.Press(c, 10); // '1' zooms in: down to 1
        }
        Assert.Equal(1, c.m_swa[0]);
        // At zoom 1 this is 480 × 8 / 20 = 192.
        Assert.Equal(480 * 8 / 20, c.m_iBlockSize);
        Assert.Equal(0, c.renewBlockSize(0)); // unchanged
        Assert.Equal(1, c.renewBlockSize(-1)); // below 1 it turns round to 7
        Assert.Equal(7, c.m_swa[0]);

        c.m_iHeight = c.m_iWidth = 30; // a tiny window: never below 2 pixels
        c.resize();
        // 30 × 8 / 7 / 20 gives 1, so it is raised to 2.
        Assert.Equal(2, c.m_iBlockSize);
    }

    [Fact]
    public void CreateMapMakesForestHomesAndOffices()
    {
        MainCanvas c = Game.Start();
        // A fixed seed keeps the counts below repeatable.
        c.RND_type = 4321;
        c.createMap();
        int forest = Play.Count(c, 3, 3), homes = Play.Count(c, 9, 20), offices = Play.Count(c, 21, 32);
        Assert.True(forest >= 1901, "forest " + forest); // 2 seeds, 500 grown, 400 scattered, 1000 spread
        Assert.InRange(homes, 128, 131); // in fours around town centres
        Assert.Equal(homes, Play.Count(c, 9, 10)); // level 1-2
        Assert.Equal(48, offices);
        Assert.Equal(48, Play.Count(c, 21, 22));
        // Every cell ends as grass, forest, home or office: 240 × 240 = 57,600.
        Assert.Equal(57600, Play.Count(c, 2, 3) + homes + offices);
        Assert.Equal(homes + offices, Building.size());
        for (int i = 0; i < Building.size(); i++) {
            Assert.Equal(Building.m_type[i], c.getMapTyp(Building.m_my[i], Building.m_mx[i]));
            Assert.Equal(i, c.getMapIdx(Building.m_my[i], Building.m_mx[i]));
        }
    }
}
