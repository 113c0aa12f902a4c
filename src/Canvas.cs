// 画面 (DoJa の Canvas): 大きさ、キーの状態、再描画の依頼はウィンドウ (Main) が受け持つ
internal class Canvas
{
    public int m_iWidth, m_iHeight;
    public int m_iKeypadState;
    public int m_iKeypadDown;	// 前に読まれてから押されたキー: 次の getKeypadState() に一度は出る
    public int m_iKeypadLast;	// 前に読まれた状態
    public System.Action m_repaint;

    public int getWidth()
    {
        return m_iWidth;
    }

    public int getHeight()
    {
        return m_iHeight;
    }

    // キーが押された (ウィンドウから)。押し続けの繰り返しは数えない
    public void keyPressed(int bit)
    {
        // Only bits not already held count as a new press, so the window's auto-repeat while a key
        // is held does not set m_iKeypadDown again.
        m_iKeypadDown |= bit & ~m_iKeypadState;
        m_iKeypadState |= bit;
    }

    public int getKeypadState()
    {
        // 前の読みにも出ていたキーがまた押されたら、今回は離れたと見せ、次の読みで押されたと出す
        int again = m_iKeypadDown & m_iKeypadLast;
        // Example: key bit 1<<17 was shown by the last read, was released and is pressed again.
        // Then again = 1<<17, so this read hides the key and m_iKeypadDown keeps it. On the next
        // read again is 0 and the key shows, so the game sees a release and then a new press.
        m_iKeypadLast = (m_iKeypadState | m_iKeypadDown) & ~again;
        m_iKeypadDown = again;
        return m_iKeypadLast;
    }

    public void repaint()
    {
        if (m_repaint != null)
        {
            m_repaint();
        }
    }

    public virtual unsafe void processIMEEvent(sbyte* s)
    {
    }
}
