// A plain stand-in for OpenGL, GLU and WGL (opengl32/glu32) of the original port: no renderer is
// rebuilt here; the calls are accepted so that the game's 3D code runs, and nothing is drawn.
internal struct HGLRC__ { public int unused; }

internal static unsafe partial class Module1
{
    // The GL rendering context global of the original.
    public static HGLRC__* g_hRC;

    // How many vertices glVertex3i was given (lets tests see that the 3D code ran).
    public static int m_iVertexCount;

    public static void glEnable(uint cap) { }
    public static void glCullFace(uint mode) { }
    public static void glClearColor(float r, float g, float b, float a) { }
    public static void glClearDepth(double d) { }
    public static void glClear(uint mask) { }
    public static void glMatrixMode(uint mode) { }
    public static void glLoadIdentity() { }
    public static void glOrtho(double l, double r, double b, double t, double n, double f) { }
    public static void glPushMatrix() { }
    public static void glPopMatrix() { }
    public static void glTranslatef(float x, float y, float z) { }
    public static void glRotatef(float a, float x, float y, float z) { }
    public static void glScalef(float x, float y, float z) { }
    public static void glBegin(uint mode) { }
    public static void glEnd() { }
    public static void glColor3ub(byte r, byte g, byte b) { }
    public static void glNormal3f(float x, float y, float z) { }

    public static void glVertex3i(int x, int y, int z)
    {
        m_iVertexCount++;
    }

    public static void glLightfv(uint light, uint pname, float* v) { }

    public static void gluLookAt(double ex, double ey, double ez, double cx, double cy, double cz,
        double ux, double uy, double uz) { }

    public static int wglMakeCurrent(HDC__* hdc, HGLRC__* hglrc)
    {
        return 1;
    }
}
