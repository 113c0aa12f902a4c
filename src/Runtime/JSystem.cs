// The port's runtime stand-in for the DoJa/Java class java.lang.System (arraycopy only).
internal class JSystem
{
    // java.lang.System.arraycopy と同じ (重なっていても正しくコピーする)
    public static void arraycopy(System.Array src, int srcPos, System.Array dst, int dstPos, int length)
    {
        System.Array.Copy(src, srcPos, dst, dstPos, length);
    }
}
