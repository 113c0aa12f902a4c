using Xunit;

public class TitleTests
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
}
