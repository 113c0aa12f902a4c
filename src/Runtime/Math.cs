// The port's runtime stand-in for the DoJa/Java class Math (hides System.Math in the global namespace).
// Note: code in this program must write System.Math.X for anything not defined here.
internal class Math
{
    // 整数角度: 4096 で一周, 結果は [0, 4096)
    public static int atan2(int y, int x)
    {
        if (y == 0 && x == 0) {
            return 0;
        }
        double a = System.Math.Atan2(y, x) * 4096.0 / (2.0 * System.Math.PI);
        int n = (int)System.Math.Floor(a + 0.5);
        n = n % 4096;
        if (n < 0) {
            n += 4096;
        }
        return n;
    }

    // 整数の平方根 (切り捨て, 負なら 0)
    public static int sqrt(int n)
    {
        if (n <= 0) {
            return 0;
        }
        long r = (long)System.Math.Sqrt(n);
        while (r * r > n) {
            r--;
        }
        while ((r + 1) * (r + 1) <= n) {
            r++;
        }
        return (int)r;
    }

    public static float sqrt(float f)
    {
        return (float)System.Math.Sqrt(f);
    }

    // MainCanvas が System.Math.Sqrt のつもりで呼ぶ
    public static double Sqrt(double d)
    {
        return System.Math.Sqrt(d);
    }
}
