/*
 * Tests the title screen's states (2 title, 3 after pressing 4 on it, 4 after choosing the other
 * row) and the menu windows' cursor: keys tapped between ticks, a mouse hover and click,
 * wrap-around of cmdUp and cmdDown, and where cmdSet accepts a mouse point. RowPoint finds a point
 * inside a row's text, and Lit finds the single highlighted row from its background colour.
 */
using Xunit;

public class TitleTests : Fresh
{
    [Fact]
    public void SelectStartOpensTheStartMenu()
    {
        MainCanvas c = Game.Start();
        Assert.Equal(2, c.m_iState);
        Game.Press(c, 4);
        Assert.Equal(3, c.m_iState);
        Game.Press(c, 5);
        Assert.Equal(2, c.m_iState);
    }

    [Fact]
    public void KeysPressedAndReleasedBetweenTicksOfOneSecondEachActOnce()
    {
        MainCanvas c = Game.Start();
        System.Action<int> tap = key => { // down and up as the window takes them, then a 1000 ms tick
            c.keyPressed(MainCanvas.m_iaKA[key]);
            c.m_iKeypadState &= ~MainCanvas.m_iaKA[key];
            c.tick(1000);
        };
        tap(4);
        Assert.Equal(3, c.m_iState);
        tap(1);
        tap(1); // pressed again right after the tick that saw the first
        // The two extra ticks must not move the cursor again, because each tap has already been
        // released.
        c.tick(1000);
        c.tick(1000);
        // The cursor starts on row 0, so two taps of key 1 move it one row each, to row 2.
        Assert.Equal(2, TUWnd2.m_ia2Pos[c.m_iWndTitleHajime]);
    }

    [Fact]
    public void OtherOpensItsMenuByKeysAndStartByAMouseClick()
    {
        MainCanvas c = Game.Start();
        Game.Press(c, 1);
        Game.Press(c, 4);
        Assert.Equal(4, c.m_iState);
        Game.Press(c, 5);
        Assert.Equal(2, c.m_iState);

        int[] p = RowPoint(c.m_iWndTitleMenu, 0); // point at "Start" and click it
        c.m_iMouseY = c.m_iMouseLY = p[0];
        c.m_iMouseX = c.m_iMouseLX = p[1];
        c.m_bMouseMove = 1;
        // The tick reads these mouse fields as a move onto the row plus a click, which opens the
        // start menu just as pressing 4 does.
        c.m_iMouseL = -1;
        c.tick(16);
        Assert.Equal(3, c.m_iState);
    }

    // 行 i の文字の中の一点 (画面の y, x)
    static int[] RowPoint(int w, int i)
    {
        int t = TUWnd.getText(w, i);
        // The window's position plus the text's offset gives the text's top-left corner on screen,
        // and the + 1 puts the point one pixel inside it.
        return new[] { TUWnd.m_iaY[w] + TUW_Text.m_iaY[t] + 1, TUWnd.m_iaX[w] + TUW_Text.m_iaX[t] + 1 };
    }

    // 強調表示されている行 (前景色と背景色が入れ替わって背景色を持つ行)
    static int Lit(int w)
    {
        int lit = -1;
        for (int i = 0; i < TUWnd.getTextCount(w); i++) {
            if (TUW_Text.m_iaBC[TUWnd.getText(w, i)] != -1) {
                // A second lit row fails the test here, so Lit returns the only lit row or -1.
                Assert.Equal(-1, lit);
                lit = i;
            }
        }
        return lit;
    }

    [Fact]
    public void CmdDownAndUpWrapAroundAtBothEnds()
    {
        MainCanvas c = Game.Start();
        int w = c.m_iWndTitleHajime; // four rows, the first lit: its colours swapped
        int t = TUWnd.getText(w, 0);
        // The lit row has its colours swapped: foreground -1, background white.
        Assert.Equal(new[] { -1, MainCanvas.WHITE }, new[] { TUW_Text.m_iaFC[t], TUW_Text.m_iaBC[t] });
        Assert.Equal(0, Lit(w));
        // Moving up from row 0 wraps to row 3, and row 0 gets back its normal colours.
        TUWnd2.cmdUp(w);
        Assert.Equal(new[] { MainCanvas.WHITE, -1 }, new[] { TUW_Text.m_iaFC[t], TUW_Text.m_iaBC[t] });
        Assert.Equal(3, TUWnd2.m_ia2Pos[w]);
        Assert.Equal(3, Lit(w));
        // Moving down from row 3 wraps to row 0.
        TUWnd2.cmdDown(w);
        Assert.Equal(0, TUWnd2.m_ia2Pos[w]);
        Assert.Equal(0, Lit(w));
        TUWnd2.cmdDown(w);
        Assert.Equal(1, Lit(w));
    }

    [Fact]
    public void CmdSetSelectsTheRowUnderTheMouseOnly()
    {
        MainCanvas c = Game.Start();
        int w = c.m_iWndTitleHajime;
        int[] p = RowPoint(w, 2);
        // cmdSet returns 1 only when the point falls on a row and that row was not selected
        // already.
        Assert.Equal(1, TUWnd2.cmdSet(w, p[0], p[1]));
        Assert.Equal(2, TUWnd2.m_ia2Pos[w]);
        Assert.Equal(2, Lit(w));
        Assert.Equal(0, TUWnd2.cmdSet(w, p[0], p[1])); // already selected
        Assert.Equal(0, TUWnd2.cmdSet(w, TUWnd.m_iaY[w] + 1, p[1])); // in the window, above the rows
        Assert.Equal(0, TUWnd2.cmdSet(w, TUWnd.m_iaY[w] - 1, p[1])); // outside the window
        // At x equal to the window's left edge plus m_iaV the point no longer counts as inside the
        // window.
        Assert.Equal(0, TUWnd2.cmdSet(w, p[0], TUWnd.m_iaX[w] + TUWnd.m_iaV[w]));
        Assert.Equal(2, TUWnd2.m_ia2Pos[w]);
        Assert.Equal(2, Lit(w));
    }
}
