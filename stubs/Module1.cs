// Stands in for the Win32 GDI API (gdi32, user32, winmm) that the original C++/CLI port called through
// Module1: Win32 does not exist under Mono, so these functions draw for real over System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Text;
using GdiGraphics = System.Drawing.Graphics;
using GdiRectangle = System.Drawing.Rectangle;

internal struct HBRUSH__ { public int unused; }
internal struct POINT { public int x, y; }
internal struct RECT { public int left, top, right, bottom; }

internal static unsafe partial class Module1
{
    // What a handle stands for. "selected" counts the DCs an object is selected into: an object
    // deleted while selected is freed when the last DC lets it go.
    private class HandleObject { public long id; }
    private class GdiObject : HandleObject { public bool stock, deleted; public int selected; }
    private sealed class PenObject : GdiObject { public Color color; public int width; public bool none; }
    private sealed class BrushObject : GdiObject { public Color color; public bool none; }
    private sealed class FontObject : GdiObject { public Font font; }
    private sealed class BitmapObject : GdiObject { public Bitmap bitmap; }
    private sealed class DcObject : HandleObject
    {
        public GdiGraphics g;
        public BitmapObject bitmap; // selected bitmap of a memory DC; null for a window DC
        public BitmapObject defaultBitmap; // the 1x1 bitmap a memory DC starts with
        public PenObject pen;
        public BrushObject brush;
        public FontObject font;
        public Color textColor = Color.Black;
        public int bkMode = 2;
        public int x, y;
    }

    public const uint SRCCOPY = 0xCC0020;
    private static readonly object locker = new object();
    private static readonly Dictionary<long, object> handles = new Dictionary<long, object>();
    private static long nextId;
    private static readonly Dictionary<int, GdiObject> stock = CreateStock();
    private static StringFormat textFormat;

    private static Dictionary<int, GdiObject> CreateStock()
    {
        // Only these four stock indices exist here; GetStockObject gives null for any other,
        // unlike Win32, which offers more stock brushes, pens and fonts.
        var s = new Dictionary<int, GdiObject>();
        s[0] = new BrushObject { color = Color.White };
        s[5] = new BrushObject { none = true };
        s[7] = new PenObject { color = Color.Black, width = 1 };
        s[13] = new FontObject(); // its Font is made on first use (see FontOf)
        foreach (GdiObject o in s.Values) Add(o).stock = true;
        return s;
    }

    private static T Add<T>(T o) where T : HandleObject
    {
        o.id = ++nextId;
        handles[o.id] = o;
        return o;
    }

    private static void* Handle(HandleObject o) { return (void*)(IntPtr)o.id; }

    private static T Get<T>(void* h) where T : class
    {
        object o;
        return h != null && handles.TryGetValue((long)(IntPtr)h, out o) ? o as T : null;
    }

    private static Color ToColor(uint c)
    {
        return Color.FromArgb(255, (int)(c & 255), (int)((c >> 8) & 255), (int)((c >> 16) & 255));
    }

    private static uint ToColorRef(Color c) { return (uint)(c.R | c.G << 8 | c.B << 16); }

    private static Font FontOf(FontObject f)
    {
        if (f.font == null) f.font = new Font(FontFamily.GenericSansSerif, 16, GraphicsUnit.Pixel);
        return f.font;
    }

    private static GdiGraphics Setup(GdiGraphics g)
    {
        g.SmoothingMode = SmoothingMode.None;
        g.PixelOffsetMode = PixelOffsetMode.None;
        g.InterpolationMode = InterpolationMode.NearestNeighbor;
        g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
        return g;
    }

    private static Pen NewPen(PenObject p) { return new Pen(p.color, p.width); }

    private static void Fill(DcObject dc, Color color, int x, int y, int w, int h)
    {
        using (var brush = new SolidBrush(color)) dc.g.FillRectangle(brush, x, y, w, h);
    }

    private static void Select(GdiObject o) { if (o != null) o.selected++; }

    private static void Unselect(GdiObject o)
    {
        if (o == null) return;
        o.selected--;
        if (o.deleted && o.selected <= 0) Free(o);
    }

    private static void Free(GdiObject o)
    {
        var f = o as FontObject;
        if (f != null && f.font != null) f.font.Dispose();
        var b = o as BitmapObject;
        if (b != null) b.bitmap.Dispose();
    }

    private static HDC__* NewDc(GdiGraphics g, BitmapObject bitmap)
    {
        var dc = new DcObject { g = g, bitmap = bitmap, defaultBitmap = bitmap };
        dc.pen = (PenObject)stock[7];
        dc.brush = (BrushObject)stock[0];
        dc.font = (FontObject)stock[13];
        Select(dc.pen); Select(dc.brush); Select(dc.font); Select(dc.bitmap);
        return (HDC__*)Handle(Add(dc));
    }

    private static void FreeDc(DcObject dc)
    {
        handles.Remove(dc.id);
        dc.g.Dispose();
        Unselect(dc.pen); Unselect(dc.brush); Unselect(dc.font); Unselect(dc.bitmap);
        if (dc.defaultBitmap != null) {
            handles.Remove(dc.defaultBitmap.id);
            dc.defaultBitmap.deleted = true;
            if (dc.defaultBitmap.selected <= 0) Free(dc.defaultBitmap);
        }
    }

    private static Bitmap NewBitmap(int cx, int cy)
    {
        var bmp = new Bitmap(System.Math.Max(cx, 1), System.Math.Max(cy, 1), PixelFormat.Format32bppArgb);
        using (GdiGraphics g = GdiGraphics.FromImage(bmp)) g.Clear(Color.Black);
        return bmp;
    }

    // --- winmm / user32 ---

    public static uint timeGetTime() { return (uint)Environment.TickCount; }

    public static HDC__* GetDC(IntPtr hWnd)
    {
        // A handle that is not a Windows Forms control, a null one included, gives null here,
        // whereas Win32's GetDC of a null window returns the screen's DC.
        var control = System.Windows.Forms.Control.FromHandle(hWnd);
        if (control == null) return null;
        GdiGraphics g = Setup(control.CreateGraphics());
        lock (locker) return NewDc(g, null);
    }

    public static int ReleaseDC(IntPtr hWnd, HDC__* hdc) { return DeleteDC(hdc); }

    // --- gdi32: DCs and objects ---

    public static HDC__* CreateCompatibleDC(HDC__* hdc)
    {
        // The hdc argument is ignored, and the starting bitmap is 32-bit colour, where a Win32
        // memory DC starts with a 1x1 monochrome bitmap.
        lock (locker) {
            BitmapObject bitmap = Add(new BitmapObject { bitmap = NewBitmap(1, 1), stock = true });
            return NewDc(Setup(GdiGraphics.FromImage(bitmap.bitmap)), bitmap);
        }
    }

    public static int DeleteDC(HDC__* hdc)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            if (dc == null) return 0;
            FreeDc(dc);
            return 1;
        }
    }

    public static HBITMAP__* CreateCompatibleBitmap(HDC__* hdc, int cx, int cy)
    {
        // hdc is ignored: the bitmap is always 32-bit ARGB cleared to black, not made in the DC's
        // own format as in Win32.
        lock (locker) return (HBITMAP__*)Handle(Add(new BitmapObject { bitmap = NewBitmap(cx, cy) }));
    }

    public static HPEN__* CreatePen(int style, int width, uint color)
    {
        // Only one style value gives an invisible pen; every other style, dashed ones too, draws a
        // solid line here, unlike Win32.
        var pen = new PenObject { color = ToColor(color), width = System.Math.Max(width, 1), none = (style & 15) == 5 };
        lock (locker) return (HPEN__*)Handle(Add(pen));
    }

    public static HBRUSH__* CreateSolidBrush(uint color)
    {
        lock (locker) return (HBRUSH__*)Handle(Add(new BrushObject { color = ToColor(color) }));
    }

    public static HFONT__* CreateFontA(int cHeight, int cWidth, int cEscapement, int cOrientation, int cWeight,
        uint bItalic, uint bUnderline, uint bStrikeOut, uint iCharSet, uint iOutPrecision, uint iClipPrecision,
        uint iQuality, uint iPitchAndFamily, sbyte* pszFaceName)
    {
        // Only height, width, weight and the low bits of pitch-and-family count; italic,
        // underline, strikeout, escapement, character set and face name are ignored, unlike Win32.
        FontStyle style = cWeight >= 700 ? FontStyle.Bold : FontStyle.Regular;
        float size = cHeight == 0 ? 16 : System.Math.Abs(cHeight);
        FontFamily family = (iPitchAndFamily & 3) == 1 ? FontFamily.GenericMonospace : FontFamily.GenericSansSerif;
        Font font = new Font(family, size, style, GraphicsUnit.Pixel);
        if (cWidth > 0) {
            // Like Win32, a width asks for characters of that average width: scale the font to it.
            using (Bitmap b = new Bitmap(1, 1))
            using (GdiGraphics g = GdiGraphics.FromImage(b)) {
                float w = g.MeasureString("0123456789", font, PointF.Empty, StringFormat.GenericTypographic).Width / 10;
                if (w > cWidth) {
                    Font scaled = new Font(font.FontFamily, size * cWidth / w, style, GraphicsUnit.Pixel);
                    font.Dispose();
                    font = scaled;
                }
            }
        }
        lock (locker) return (HFONT__*)Handle(Add(new FontObject { font = font }));
    }

    public static void* GetStockObject(int i)
    {
        GdiObject o;
        return stock.TryGetValue(i, out o) ? Handle(o) : null;
    }

    public static void* SelectObject(HDC__* hdc, void* h)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            GdiObject o = Get<GdiObject>(h);
            if (dc == null || o == null) return null;
            GdiObject old;
            if (o is PenObject) {
                old = dc.pen;
                dc.pen = (PenObject)o;
            } else if (o is BrushObject) {
                old = dc.brush;
                dc.brush = (BrushObject)o;
            } else if (o is FontObject) {
                old = dc.font;
                dc.font = (FontObject)o;
            } else {
                // Like Win32: no bitmap into a window DC, and a bitmap goes into one DC at a time.
                if (dc.bitmap == null || (o.selected > 0 && o != dc.bitmap)) return null;
                old = dc.bitmap;
                if (o != old) {
                    dc.g.Dispose();
                    dc.bitmap = (BitmapObject)o;
                    dc.g = Setup(GdiGraphics.FromImage(dc.bitmap.bitmap));
                }
            }
            if (o != old) { Select(o); Unselect(old); }
            return Handle(old);
        }
    }

    public static int DeleteObject(void* h)
    {
        lock (locker) {
            GdiObject o = Get<GdiObject>(h);
            if (o == null) return 0;
            if (o.stock) return 1;
            handles.Remove(o.id);
            o.deleted = true;
            if (o.selected <= 0) Free(o);
            return 1;
        }
    }

    // --- gdi32: drawing ---

    public static int MoveToEx(HDC__* hdc, int x, int y, POINT* lppt)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            if (dc == null) return 0;
            // lppt is ignored: Win32 writes the previous position there when it is not null, and
            // this stub never does.
            dc.x = x;
            dc.y = y;
            return 1;
        }
    }

    public static int LineTo(HDC__* hdc, int x, int y)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            if (dc == null) return 0;
            int dx = x - dc.x, dy = y - dc.y, n = System.Math.Max(System.Math.Abs(dx), System.Math.Abs(dy));
            if (!dc.pen.none && n > 0) {
                // Like Win32 the end pixel is left out: GDI+ draws both ends, so a 1-pixel line
                // stops one step short of (x, y).
                int k = dc.pen.width == 1 ? n - 1 : n;
                int ex = dc.x + (int)System.Math.Round((double)dx * k / n, MidpointRounding.AwayFromZero);
                int ey = dc.y + (int)System.Math.Round((double)dy * k / n, MidpointRounding.AwayFromZero);
                if (k == 0) Fill(dc, dc.pen.color, ex, ey, 1, 1);
                else using (Pen pen = NewPen(dc.pen)) dc.g.DrawLine(pen, dc.x, dc.y, ex, ey);
            }
            dc.x = x;
            dc.y = y;
            return 1;
        }
    }

    public static int Rectangle(HDC__* hdc, int left, int top, int right, int bottom)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            if (dc == null) return 0;
            // Like Win32, the right and bottom edges are excluded, one pixel more with the null pen.
            int shrink = dc.pen.none ? 1 : 0;
            if (!dc.brush.none && right - left - shrink > 0 && bottom - top - shrink > 0) {
                Fill(dc, dc.brush.color, left, top, right - left - shrink, bottom - top - shrink);
            }
            if (!dc.pen.none && right > left && bottom > top) {
                using (Pen pen = NewPen(dc.pen)) dc.g.DrawRectangle(pen, left, top, right - left - 1, bottom - top - 1);
            }
            return 1;
        }
    }

    public static int FillRect(HDC__* hdc, RECT* lprc, HBRUSH__* hbr)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            BrushObject b = Get<BrushObject>(hbr);
            if (dc == null || b == null || lprc == null) return 0;
            if (!b.none && lprc->right > lprc->left && lprc->bottom > lprc->top) {
                Fill(dc, b.color, lprc->left, lprc->top, lprc->right - lprc->left, lprc->bottom - lprc->top);
            }
            return 1;
        }
    }

    public static int Polygon(HDC__* hdc, POINT* apt, int cpt)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            if (dc == null || apt == null || cpt < 2) return 0;
            var points = new Point[cpt];
            for (int i = 0; i < cpt; i++) points[i] = new Point(apt[i].x, apt[i].y);
            if (!dc.brush.none) {
                using (var brush = new SolidBrush(dc.brush.color)) dc.g.FillPolygon(brush, points);
            }
            if (!dc.pen.none) {
                using (Pen pen = NewPen(dc.pen)) dc.g.DrawPolygon(pen, points);
            }
            return 1;
        }
    }

    // --- gdi32: text ---

    public static uint SetTextColor(HDC__* hdc, uint color)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            if (dc == null) return 0xFFFFFFFF; // CLR_INVALID
            uint old = ToColorRef(dc.textColor);
            dc.textColor = ToColor(color);
            return old;
        }
    }

    public static int SetBkMode(HDC__* hdc, int mode)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            if (dc == null || (mode != 1 && mode != 2)) return 0;
            // The mode is only stored: TextOutA never paints a background, while Win32 in opaque
            // mode fills behind the text with the background colour.
            int old = dc.bkMode;
            dc.bkMode = mode;
            return old;
        }
    }

    public static int TextOutA(HDC__* hdc, int x, int y, sbyte* lpString, int c)
    {
        lock (locker) {
            DcObject dc = Get<DcObject>(hdc);
            if (dc == null || (lpString == null && c > 0)) return 0;
            if (c <= 0) return 1;
            // The bytes are read as UTF-8, where Win32's TextOutA uses the system ANSI code page.
            string s = Encoding.UTF8.GetString((byte*)lpString, c);
            Font font = FontOf(dc.font);
            if (textFormat == null) textFormat = StringFormat.GenericTypographic;
            using (var brush = new SolidBrush(dc.textColor)) dc.g.DrawString(s, font, brush, x, y, textFormat);
            return 1;
        }
    }

    public static int lstrlenA(sbyte* s)
    {
        if (s == null) return 0;
        int n = 0;
        while (s[n] != 0) n++;
        return n;
    }

    // --- gdi32: blitting ---

    public static int BitBlt(HDC__* hdc, int x, int y, int cx, int cy, HDC__* hdcSrc, int x1, int y1, uint rop)
    {
        lock (locker) {
            DcObject dst = Get<DcObject>(hdc);
            DcObject src = Get<DcObject>(hdcSrc);
            // Any raster operation but SRCCOPY fails here, though Win32 supports many others.
            if (dst == null || src == null || rop != SRCCOPY) return 0;
            // Win32 copies a window DC's pixels; this stub copies nothing and still reports
            // success.
            if (src.bitmap == null) return 1; // a window DC: GDI+ cannot read its pixels
            Bitmap image = src.bitmap.bitmap;
            // Clip the source rectangle to the bitmap.
            int l = System.Math.Max(x1, 0), t = System.Math.Max(y1, 0);
            int r = System.Math.Min(x1 + cx, image.Width), b = System.Math.Min(y1 + cy, image.Height);
            if (r <= l || b <= t) return 1;
            var srcRect = new GdiRectangle(l, t, r - l, b - t);
            var dstRect = new GdiRectangle(x + l - x1, y + t - y1, r - l, b - t);
            src.g.Flush();
            dst.g.CompositingMode = CompositingMode.SourceCopy;
            dst.g.PixelOffsetMode = PixelOffsetMode.Half;
            dst.g.DrawImage(image, dstRect, srcRect, GraphicsUnit.Pixel);
            dst.g.PixelOffsetMode = PixelOffsetMode.None;
            dst.g.CompositingMode = CompositingMode.SourceOver;
            return 1;
        }
    }
}
