/*
 * Runs the game in one Windows Forms window. MainWnd sizes the MainCanvas and its Graphics to the
 * client area, gives the canvas a repaint callback and starts it. A timer then calls tick with the
 * elapsed milliseconds and resets its own interval from getRRate after each tick. Keys become DoJa
 * key bits in the Canvas key state, and mouse presses, moves and the wheel are written straight
 * into MainCanvas fields. When the game sets m_b2IME to 1, the next tick shows a text dialog and
 * hands the typed text back as a zero-terminated UTF-8 byte string.
 */
using System;
using System.Windows.Forms;

// 起動: Windows Forms のウィンドウに MainCanvas をのせ、描画・キー・マウス・タイマーを渡す
internal static class Program
{
    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.Run(new MainWnd());
    }
}

internal unsafe class MainWnd : System.Windows.Forms.Form
{
    public readonly MainCanvas m_canvas = new MainCanvas();
    public readonly Graphics m_g = new Graphics();
    public readonly Timer m_timer = new Timer();
    public uint m_dwLast;

    public MainWnd()
    {
        Text = "Railway Builder";
        ClientSize = new System.Drawing.Size(640, 480);
        KeyPreview = true;
        m_canvas.m_iWidth = ClientSize.Width;
        m_canvas.m_iHeight = ClientSize.Height;
        m_g._wm_size(ClientSize.Height, ClientSize.Width);
        m_canvas.m_gl = m_g;
        m_canvas.m_repaint = Invalidate;
        m_canvas.start();
        // Baseline for the first tick, so that it measures time from startup.
        m_dwLast = Module1.timeGetTime();
        m_timer.Interval = m_canvas.getRRate();
        m_timer.Tick += onTick;
        m_timer.Start();
    }

    // getRRate() ミリ秒ごとに一度
    public void onTick(object sender, EventArgs e)
    {
        uint now = Module1.timeGetTime();
        // The elapsed time is capped at 1000 ms, so a 3 s stall is passed as 1000. Unsigned
        // subtraction stays correct when timeGetTime wraps around.
        m_canvas.tick((int)System.Math.Min(now - m_dwLast, 1000u));
        m_dwLast = now;
        // The interval is read again after each tick, so a new rate from the game takes effect on
        // the next tick.
        m_timer.Interval = m_canvas.getRRate();
        if (MainCanvas.m_b2IME == 1)
        {
            // Set to 2 before the dialog opens. Timer ticks still arrive while ShowDialog runs its
            // modal loop, and this keeps those ticks from opening a second dialog.
            MainCanvas.m_b2IME = 2;
            string s = askText();
            // The trailing "\0" terminates the string for processIMEEvent, which gets only a
            // pointer. The array is pinned only for the duration of that call.
            byte[] b = System.Text.Encoding.UTF8.GetBytes(s + "\0");
            fixed (byte* p = b)
            {
                m_canvas.processIMEEvent((sbyte*)p);
            }
            // Time spent in the dialog is not passed to the next tick.
            m_dwLast = Module1.timeGetTime();
        }
    }

    // 文字入力のウィンドウ
    public string askText()
    {
        System.Windows.Forms.Form f = new System.Windows.Forms.Form();
        TextBox box = new TextBox();
        Button ok = new Button();
        f.Text = "Input";
        f.ClientSize = new System.Drawing.Size(300, 70);
        box.SetBounds(10, 10, 280, 24);
        box.UseSystemPasswordChar = m_canvas.m_iIME == 3;	// パスワードの行
        ok.SetBounds(210, 40, 80, 24);
        ok.Text = "OK";
        ok.DialogResult = DialogResult.OK;
        f.AcceptButton = ok;
        f.Controls.Add(box);
        f.Controls.Add(ok);
        f.StartPosition = FormStartPosition.CenterParent;
        // The text box's contents are returned whether the dialog closed through OK or was closed
        // some other way. Activate and Focus then give keyboard input back to the main window.
        f.ShowDialog(this);
        string s = box.Text;
        f.Dispose();
        Activate();
        Focus();
        return s;
    }

    /// <summary>
    /// Skipping the background erase keeps the window from being cleared before each paint.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // The game draws through a raw window DC rather than e.Graphics. The DC is released right
        // after paint, so it is valid only during that call.
        HDC__* hdc = Module1.GetDC(Handle);
        m_g.m_hDC = hdc;
        m_g.m_hDCO = hdc;
        m_canvas.paint(m_g);
        Module1.ReleaseDC(Handle, hdc);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // A minimized window reports a size of zero, and returning here keeps that zero size away
        // from the canvas and from _wm_size.
        if (ClientSize.Width == 0 || ClientSize.Height == 0)
        {
            return;
        }
        m_canvas.m_iWidth = ClientSize.Width;
        m_canvas.m_iHeight = ClientSize.Height;
        // _wm_size takes the height first.
        m_g._wm_size(ClientSize.Height, ClientSize.Width);
        m_canvas.resize();
        Invalidate();
    }

    // PC のキーを DoJa のキーの bit に
    public static int toKeyBit(Keys k)
    {
        // Example: D5 and NumPad5 both give 1<<5, and Enter and Space share 1<<20. Unmapped keys
        // give 0, which changes nothing in keyPressed or OnKeyUp.
        switch (k)
        {
            case Keys.Up: return 1 << 17;
            case Keys.Down: return 1 << 19;
            case Keys.Left: return 1 << 16;
            case Keys.Right: return 1 << 18;
            case Keys.Enter:
            case Keys.Space: return 1 << 20;
            case Keys.Escape:
            case Keys.Back:
            case Keys.F1: return 1 << 21;
            case Keys.F2: return 1 << 22;
            case Keys.Multiply:
            case Keys.M: return 1 << 10;
        }
        if (k >= Keys.D0 && k <= Keys.D9)
        {
            return 1 << (k - Keys.D0);
        }
        if (k >= Keys.NumPad0 && k <= Keys.NumPad9)
        {
            return 1 << (k - Keys.NumPad0);
        }
        return 0;
    }

    protected override bool IsInputKey(Keys keyData)
    {
        // Every key counts as an input key, so the arrow keys reach OnKeyDown instead of moving
        // focus.
        return true;
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        // Returning false means the form's dialog handling does not consume keys such as Enter or
        // Escape.
        return false;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        m_canvas.keyPressed(toKeyBit(e.KeyCode));
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        // Only the held state is cleared. A press already stored in m_iKeypadDown is still
        // reported once.
        m_canvas.m_iKeypadState &= ~toKeyBit(e.KeyCode);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            // m_iMouseL is 1 when pressed, 2 when dragged and -1 when released. The press point
            // and m_swa[5] and m_swa[6] are saved at press time.
            m_canvas.m_iMouseL = 1;
            m_canvas.m_iMouseLY = m_canvas.m_iMouseY = e.Y;
            m_canvas.m_iMouseLX = m_canvas.m_iMouseX = e.X;
            m_canvas.m_iMouseLRCY = m_canvas.m_swa[5];
            m_canvas.m_iMouseLRCX = m_canvas.m_swa[6];
        }
        else if (e.Button == MouseButtons.Right)
        {
            m_canvas.m_iMouseR = 1;
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        m_canvas.m_iMouseY = e.Y;
        m_canvas.m_iMouseX = e.X;
        m_canvas.m_bMouseMove = 1;
        // Any move away from the press point while the button is down turns the press into a drag.
        // After release (-1) a move leaves the value unchanged.
        if (m_canvas.m_iMouseL > 0 && (e.Y != m_canvas.m_iMouseLY || e.X != m_canvas.m_iMouseLX))
        {
            m_canvas.m_iMouseL = 2;
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            m_canvas.m_iMouseY = e.Y;
            m_canvas.m_iMouseX = e.X;
            m_canvas.m_iMouseL = -1;
        }
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        // Each notch is 120. Integer division makes a Delta of 240 add 2 and a Delta of 60 add 0.
        m_canvas.m_iMouseWheel += e.Delta / 120;
    }
}
