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
        c.m_iKeypadState = MainCanvas.m_iaKA[key];
        c.tick(16);
        c.m_iKeypadState = 0;
        c.tick(16);
    }
}
