// Graphics3D: 光源とプリミティブの描画 (GL の呼び出し)
internal partial class Graphics3D
{
    public unsafe void addLight(Light light, Transform transform)
    {
        float* v = stackalloc float[4];
        if (light.m_iMode == Light.AMBIENT)
        {
            m_bLightAMBIENT = 1;
            m_fLightAMBIENT = light.m_fIntensity;
            // Ambient intensity is scaled by 1/4096 into a grey level, e.g. intensity 2048 gives
            // 0.5 for red, green and blue; alpha stays 1.
            v[0] = v[1] = v[2] = m_fLightAMBIENT / 4096;
            v[3] = 1;
            Module1.glLightfv(16385, 4608, v);
        }
        else
        {
            m_bLightDIRECTIONAL = 1;
            m_fLightDIRECTIONAL = light.m_fIntensity;
            m_vLightDIRECTIONAL.op_Assign(light.m_v);
            // Unlike the ambient case, the directional intensity is passed on unscaled.
            v[0] = v[1] = v[2] = m_fLightDIRECTIONAL;
            v[3] = 1;
            Module1.glLightfv(16384, 4609, v);
            // The stored vector is negated and written with w = 0, which OpenGL treats as a
            // direction toward the light rather than a position, so the light travels along m_v.
            v[0] = -m_vLightDIRECTIONAL.m_x;
            v[1] = -m_vLightDIRECTIONAL.m_y;
            v[2] = -m_vLightDIRECTIONAL.m_z;
            v[3] = 0;
            Module1.glLightfv(16384, 4611, v);
        }
    }

    public void renderObject3D_Primitive(Primitive p, Transform transform)
    {
        // n is the vertex count per primitive and mode the glBegin mode: 4 vertices unless the
        // type is lines (2) or triangles (3).
        int n = 4;
        uint mode = 7;
        if (p.getPrimitiveType() == Primitive.PRIMITIVE_LINES)
        {
            n = 2;
            mode = 1;
        }
        else if (p.getPrimitiveType() == Primitive.PRIMITIVE_TRIANGLES)
        {
            n = 3;
            mode = 4;
        }
        // The transform sits inside a push/pop pair so it affects only this primitive; because
        // translate, rotate and scale are issued in that order, vertices are scaled first.
        Module1.glPushMatrix();
        if (transform != null)
        {
            Module1.glTranslatef(transform.m_fTranslateX, transform.m_fTranslateY, transform.m_fTranslateZ);
            Module1.glRotatef(transform.m_fRotateA, transform.m_fRotateX, transform.m_fRotateY, transform.m_fRotateZ);
            Module1.glScalef(transform.m_fScaleX, transform.m_fScaleY, transform.m_fScaleZ);
        }
        int[] vertex = p.getVertexArray();
        int[] color = p.getColorArray();
        int[] normal = p.getNormalArray();
        Module1.glBegin(mode);
        // Each primitive i has one packed colour, an optional normal at offset i*3, and n vertices
        // at (i*n+k)*3; e.g. triangle 2, vertex 1 reads from offset 21.
        for (int i = 0; i < p.size(); i++)
        {
            // Colour is packed 0xRRGGBB and the byte casts keep the low eight bits, so 0x123456
            // gives 0x12, 0x34, 0x56.
            Module1.glColor3ub((byte)(color[i] >> 16), (byte)(color[i] >> 8), (byte)color[i]);
            if (normal != null)
            {
                m_glNormal3iv(normal, i * 3);
            }
            for (int k = 0; k < n; k++)
            {
                m_glVertex3iv(vertex, (i * n + k) * 3);
            }
        }
        Module1.glEnd();
        Module1.glPopMatrix();
    }
}
