// 画面 (DoJa の Canvas): 大きさ、キーの状態、再描画の依頼はウィンドウ (Main) が受け持つ
internal class Canvas
{
    public int m_iWidth, m_iHeight;
    public int m_iKeypadState;
    public System.Action m_repaint;

    public int getWidth()
    {
        return m_iWidth;
    }

    public int getHeight()
    {
        return m_iHeight;
    }

    public int getKeypadState()
    {
        return m_iKeypadState;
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
