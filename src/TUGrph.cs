// 描画先 (2D の Graphics と 3D の Graphics3D) と色・フォント
internal class TUGrph
{
    public Graphics m_g;
    public Graphics3D m_g3;

    // ゲームの色は 0xRRGGBB、GDI の色は 0x00BBGGRR
    public void setColor(int c)
    {
        m_g.setColor(Graphics.getColorOfRGB(c >> 16 & 255, c >> 8 & 255, c & 255));
    }

    public void setFont(DJFont f)
    {
        m_g.setFont(f);
    }

    // 太さ d の線
    public void drawLineD(int x0, int y0, int x1, int y1, int d)
    {
        int[] p = TUJLib.getPolygon_LineD(y0, x0, y1, x1, d);
        if (p == null)
        {
            return;
        }
        int[] xs = { p[1], p[3], p[5], p[7] };
        int[] ys = { p[0], p[2], p[4], p[6] };
        m_g.fillPolygon(xs, ys, 4);
    }
}
