// The port's runtime stand-in for the DoJa class FastMath (angles in degrees).
internal class FastMath
{
    private const double DEG = System.Math.PI / 180.0;

    // deg: 度
    public static float sin(double deg)
    {
        return (float)System.Math.Sin(deg * DEG);
    }

    public static float cos(double deg)
    {
        return (float)System.Math.Cos(deg * DEG);
    }

    // 結果は度 (0..180)
    public static float acos(double x)
    {
        if (x > 1.0) {
            x = 1.0;
        }
        if (x < -1.0) {
            x = -1.0;
        }
        return (float)(System.Math.Acos(x) / DEG);
    }

    public static float sqrt(float f)
    {
        return (float)System.Math.Sqrt(f);
    }
}
