// Graphics: 塗りつぶしと枠
internal partial class Graphics
{
    public unsafe void fillRect(int x, int y, int w, int h)
    {
        RECT r;
        r.left = x;
        r.top = y;
        r.right = x + w;
        r.bottom = y + h;
        // A brush is created for each call in the current colour and deleted after FillRect, which
        // covers w by h pixels because GDI excludes the right and bottom edges.
        HBRUSH__* brush = Module1.CreateSolidBrush((uint)m_iColor);
        Module1.FillRect(m_hDC, &r, brush);
        Module1.DeleteObject(brush);
    }

    public unsafe void drawRect(int x, int y, int w, int h)
    {
        HPEN__* pen = Module1.CreatePen(0, 1, (uint)m_iColor);
        void* tp = Module1.SelectObject(m_hDC, pen);
        void* tb = Module1.SelectObject(m_hDC, Module1.GetStockObject(5));
        // GDI's Rectangle excludes the right and bottom coordinates, so the +1 makes the outline
        // span x through x+w and y through y+h inclusive.
        Module1.Rectangle(m_hDC, x, y, x + w + 1, y + h + 1);
        // The previous brush and pen are selected back before the pen is deleted, so the DC is not
        // left holding a deleted object.
        Module1.SelectObject(m_hDC, tb);
        Module1.SelectObject(m_hDC, tp);
        Module1.DeleteObject(pen);
    }

    public unsafe void fillPolygon(int[] xs, int[] ys, int n)
    {
        // xs and ys must each hold at least n entries; the points are copied into a stack buffer
        // for Polygon.
        POINT* pts = stackalloc POINT[n];
        for (int i = 0; i < n; i++)
        {
            pts[i].x = xs[i];
            pts[i].y = ys[i];
        }
        // Pen and brush share the current colour so the outline matches the fill.
        HPEN__* pen = Module1.CreatePen(0, 1, (uint)m_iColor);
        HBRUSH__* brush = Module1.CreateSolidBrush((uint)m_iColor);
        void* tp = Module1.SelectObject(m_hDC, pen);
        void* tb = Module1.SelectObject(m_hDC, brush);
        Module1.Polygon(m_hDC, pts, n);
        Module1.SelectObject(m_hDC, tb);
        Module1.SelectObject(m_hDC, tp);
        Module1.DeleteObject(brush);
        Module1.DeleteObject(pen);
    }
}
