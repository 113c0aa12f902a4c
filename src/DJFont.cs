// フォント: 画面の短い辺 m_iScr に合わせた大きさ (3 = 中, 2 = 小, 1 = 極小)
internal unsafe class DJFont
{
    public static int m_iScr;
    public HFONT__* m_hf;
    public int m_iHeight;

    public static DJFont getFont(int n)
    {
        DJFont f = new DJFont();
        // Example: m_iScr 240 and n 3 give 240*6/120 = 12. n 0 gives 6, which is raised to 8.
        f.m_iHeight = m_iScr * (n + 3) / 120;
        if (f.m_iHeight < 8)
        {
            f.m_iHeight = 8;
        }
        // A negative height asks GDI to match the character height. The width is half of that
        // height.
        f.m_hf = Module1.CreateFontA(-f.m_iHeight, f.m_iHeight / 2, 0, 0, 400, 0, 0, 0, 0, 0, 0, 0, 49, null);
        return f;
    }

    public int getHeight()
    {
        return m_iHeight;
    }
}
