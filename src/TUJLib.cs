/*
 * Supplies integer helpers for growing and merging arrays, 2D geometry in (y, x) order, angle
 * buckets and raw byte access, plus thin wrappers over GDI and OpenGL drawing. The geometry
 * routines build on one another: two points become a line triple {a, b, c} with a * y + b * x + c
 * = 0, two triples meet in a homogeneous point {w, y * w, x * w}, and the segment and point tests
 * divide that out and check it against circles or boxes. Graphics keeps its drawing target in
 * m_hDC and can redirect it to a lazily made memory bitmap between lock and unlock. Primitive and
 * Group form a tree that Graphics3D walks by m_iType, while Transform and Light mostly hold values
 * set through their setters.
 */
using System;
using System.Linq;

internal class TUJLib
{
    public static int abs(int n)
    {
        int abs_result;
        if (n > 0) {
            abs_result = n;
        } else {
            abs_result = -n;
        }
        return abs_result ;
    }

    // 可変長配列
    public static int[] arrayadd(int[] a, int v)
    {
        int n;
        int[] b = null;
        
        // Always returns a new array one longer than a (length 1 when a is null), so a itself is
        // left unchanged; e.g. {4, 5} with v = 6 gives {4, 5, 6}. Each call copies every existing
        // element.
        n = 1;
        if (a != null) {
            n += a.Length;
        }
        b = arrayresize(a, n);
        b[n - 1] = v;
        return b;
    }
    /// <summary>
    /// Concatenates a then b into a new array, but when either side is null the other array is
    /// returned as is, not copied, so the caller may end up sharing it; both null gives null.
    /// getCrossOfRect collects its three-long intersection triples through this.
    /// </summary>
    public static long[] arrayadd(long[] a, long[] b)
    {
        long[] arrayadd_result;
        long[] c = null;
        if (a == null) {
            arrayadd_result = b;
        } else if (b == null) {
            arrayadd_result = a;
        } else {
            c = arrayresize(a, a.Length + b.Length);
            JSystem.arraycopy(b, 0, c, a.Length, b.Length);
            arrayadd_result = c;
        }
        return arrayadd_result ;
    }
    /// <summary>
    /// Same rule as the long overload: a null side returns the other array itself, otherwise a new
    /// array holds a's elements followed by b's.
    /// </summary>
    public static int[] arrayadd(int[] a, int[] b)
    {
        int[] arrayadd_result;
        int[] result = null;
        if (a == null) {
            arrayadd_result = b;
        } else if (b == null) {
            arrayadd_result = a;
        } else {
            result = arrayresize(a, a.Length + b.Length);
            JSystem.arraycopy(b, 0, result, a.Length, b.Length);
            arrayadd_result = result;
        }
        return arrayadd_result ;
    }
    /// <summary>
    /// Makes a new array of the given length filled with v, then copies the first min(length,
    /// src.Length) elements of src over its start, so it both shrinks and grows; e.g. src {1, 2,
    /// 3}, length 5, v 9 gives {1, 2, 3, 9, 9}, and length 2 gives {1, 2}. A null src yields an
    /// array holding only v.
    /// </summary>
    public static int[] arrayresize(int[] src, int length, int v)
    {
        int i;
        int[] result = null;

        result = new int[length];
        i = 0;
        while (i < length) {
            result[i] = v;
            i++;
        }
        int copyN;
        if (src != null) {
            // Clamping copyN keeps the copy inside whichever of the two arrays is shorter.
            if (length < src.Length) {
                copyN = length;
            } else {
                copyN = src.Length;
            }
            JSystem.arraycopy(src, 0, result, 0, copyN);
        }
        return result;
    }
    /// <summary>
    /// Pads with 0; composeArray and eraseRepeat use it to trim their oversized work arrays to the
    /// filled count.
    /// </summary>
    public static int[] arrayresize(int[] src, int length)
    {
        return arrayresize(src, length, 0);
    }
    /// <summary>
    /// Same fill-then-copy scheme as the int version; arrayadd(long[], long[]) grows through it.
    /// </summary>
    public static long[] arrayresize(long[] src, int length, long v)
    {
        int i;
        long[] result = null;
        result = new long[length];
        i = 0;
        while (i < length) {
            result[i] = v;
            i++;
        }
        int copyN;
        if (src != null) {
            if (length < src.Length) {
                copyN = length;
            } else {
                copyN = src.Length;
            }
            JSystem.arraycopy(src, 0, result, 0, copyN);
        }
        return result;
    }
    public static long[] arrayresize(long[] src,int length)
    {
        return arrayresize(src, length, 0L);
    }
    /// <summary>
    /// Behaves exactly like arrayresize(int[], int, int).
    /// </summary>
    public static int[] resizeArray(int[] src, int length, int v)
    {
        int i;
        int[] result = null;
        
        result = new int[length];
        i = 0;
        while (i < length) {
            result[i] = v;
            i++;
        }
        int copyN;
        if (src != null) {
            if (length < src.Length) {
                copyN = length;
            } else {
                copyN = src.Length;
            }
            JSystem.arraycopy(src, 0, result, 0, copyN);
        }
        return result;
    }
    public static int[] resizeArray(int[] src, int length)
    {
        return resizeArray(src, length, 0);
    }
    /// <summary>
    /// The fill value is cast to short for each slot, so a v outside the short range is stored as
    /// its low 16 bits.
    /// </summary>
    public static short[] arrayresize(short[] src, int length, int v)
    {
        int i;
        short[] result = null;

        result = new short[length];
        i = 0;
        while (i < length) {
            result[i] = (short)v;
            i++;
        }
        int copyN;
        if (src != null) {
            if (length < src.Length) {
                copyN = length;
            } else {
                copyN = src.Length;
            }
            JSystem.arraycopy(src, 0, result, 0, copyN);
        }
        return result;
    }
    public static short[] arrayresize(short[] src, int length)
    {
        return arrayresize(src, length, 0);
    }
    /// <summary>
    /// v is cast to sbyte, keeping only its low 8 bits; e.g. 200 is stored as -56.
    /// </summary>
    public static sbyte[] arrayresize( sbyte[] src, int length, int v)
    {
        int i;
        sbyte[] result = null;

        result = new sbyte[length];
        i = 0;
        while (i < length) {
            result[i] = (sbyte)v;
            i++;
        }
        int copyN;
        if (src != null) {
            if (length < src.Length) {
                copyN = length;
            } else {
                copyN = src.Length;
            }
            JSystem.arraycopy(src, 0, result, 0, copyN);
        }
        return result;
    }
    public static sbyte[] arrayresize( sbyte[] src, int length)
    {
        return arrayresize(src, length, 0);
    }

    // ベクトルの足し算
    public static int[] addVector(int[] p, int[] v, int l)
    {
        int[] return_addVector;
        // Scales v to length l with getVector_Len and adds it into p, so p is changed in place and
        // returned; either array null gives null without touching p.
        if (p == null || v == null) {
            return_addVector = null;
        } else {
            return_addVector = addVector(p, getVector_Len(v[0], v[1], l));
        }
        return return_addVector ;
    }
    /// <summary>
    /// Adds in place: p itself is modified and returned, not a new array.
    /// </summary>
    public static int[] addVector(int[] p, int[] v)
    {
        p[0] += v[0];
        p[1] += v[1];
        return p;
    }

    // 配列を合成する
    public static int[] composeArray(int[] a, int[] b)
    {
        int i;
        int n;
        int[] result = null;

        // The work array is sized for the case of no overlap and trimmed at the end. Only a is
        // searched, so duplicates already in a, or repeated within b, survive: a {1, 2} with b {2,
        // 3, 3} gives {1, 2, 3, 3}.
        result = new int [a.Length + b.Length];
        JSystem.arraycopy(a, 0, result, 0, a.Length);
        n = a.Length;
        for (i = 0; i < b.Length; i++) {
            if (searchIndex(a, b[i]) == -1) {
                result[n] = b[i];
                n++;
            }
        }
        return arrayresize(result, n);
    }

    // 配列内の重複を取り除く
    public static int[] eraseRepeat(int[] a)
    {
        int i;
        int n;
        int[] result = null;

        // Keeps the first occurrence of each value in original order: {3, 1, 3, 2, 1} gives {3, 1,
        // 2}.
        result = new int[a.Length];
        n = 0;
        for (i = 0; i < a.Length; i++) {
            // The search is limited to the n slots filled so far; searching the whole array would
            // meet the zeros of the unfilled tail and drop a real 0 from the input.
            if (searchIndex(result, a[i], n) == -1) {
                result[n] = a[i];
                n++;
            }
        }
        return arrayresize(result, n);
    }

    // 配列から検索する
    public static int searchIndex(int[] a, int x, int s)
    {
        int i;
        int searchIndex_result = -1;
        // Scans only the first s elements and returns the first matching index, or -1; an s larger
        // than a.Length throws.
        for (i = 0; i < s; i++) {
            if (a[i] == x) {
                searchIndex_result = i;
                break;
            }
        }
        return searchIndex_result;
    }
    public static int searchIndex(int[] a, int x)
    {
        return searchIndex(a, x, a.Length);
    }

    // 二つの角度が互いにどれぐらい違うか？
    public static int diffAngle90(int a, int b)
    {
        // diffAngle360 gives 0 to 180 and % 180 only folds 180 to 0; taking the smaller of d and
        // 180 - d then treats directions as undirected lines, e.g. 10 and 170 differ by 160,
        // reported as 20. The result lies in 0 to 90.
        int result = diffAngle360(a, b) % 180;
        int diffAngle90_result;
        if (result < 180 - result) {
            diffAngle90_result = result;
        } else {
            diffAngle90_result = 180 - result;
        }
        return diffAngle90_result;
    }
    public static int diffAngle360(int a, int b)
    {
        int sub2;
        // Compares the plain difference with the one after lifting the smaller angle by 360 and
        // keeps the smaller; e.g. a = 10, b = 350: sub = 340, a becomes 370, sub2 = 20, so 20.
        // Equal inputs give 0.
        int sub = abs(a - b);
        if (a < b) {
            a += 360;
        } else {
            b += 360;
        }
        sub2 = abs(a - b);
        int diffAngle360_result;
        if (sub < sub2) {
            diffAngle360_result = sub;
        } else {
            diffAngle360_result = sub2;
        }
        return diffAngle360_result;
    }

    // 角度を得る
    public static int getAngle(int y0, int x0, int y1, int x1)
    {
        // Multiplies before dividing so integer truncation happens once; e.g. a Math.atan2 result
        // of 1024 becomes 1024 * 360 / 4096 = 90.
        return Math.atan2(y1 - y0, x1 - x0) * 360 / 4096;
    }
    public static int getAngle16from360(int d)
    {
        // Buckets into 16 sectors, the +11 shifting boundaries so each sector straddles its
        // direction: d = 0 and d = 349 both give 0, d = 12 gives 1 and d = 90 gives 4.
        return (d + 11) * 16 / 360 % 16;
    }
    public static int getAngle360(int y, int x)
    {
        int return__getAngle360;
        // The zero vector has no direction and yields -1.
        if (y == 0 && x == 0) {
            return__getAngle360 = -1;
        } else {
            float a;
            int p;

            // getGCD returns 1 whenever either value is below 2, so only pairs that are both at
            // least 2 get reduced; dividing both by their GCD keeps y * y + x * x smaller without
            // changing the direction.
            int gcd = getGCD(y, x);
            y = y / gcd;
            x = x / gcd;
            a = y * y + x * x;
            if (a == 0) {
                return__getAngle360 = -1;
            } else {
                float cos = (float)(x / (float)sqrt_f((float)a));
                // Adding 0.5 before the cast rounds the arccosine to the nearest whole number
                // instead of truncating; for negative y it is mirrored as 360 - p so the angle
                // continues past the half turn.
                p = (int)(FastMath.acos(cos) + 0.5);
                if (y >= 0) {
                    return__getAngle360 = p;
                } else {
                    return__getAngle360 = 360 - p;
                }
            }
        }
        return return__getAngle360;
    }
    public static int getAngle360(int[] v)
    {
        return getAngle360(v[0], v[1]);
    }
    public static int getAngle8(int y, int x)
    {
        // Rounds into eight sectors 45 wide: 0 to 21 give 0, 22 gives 1, 90 gives 2 and 337 wraps
        // to 0. The -1 of a zero vector also lands in sector 0, since 22 / 45 = 0.
        return (getAngle360(y, x) + 23) / 45 % 8;
    }

    // 線分の中心点を求める
    public static int[] getCenter(int[] a, int[] b)
    {
        int[] result = null;

        result = new int[2];
        // Integer division truncates toward zero, so (1, 2) and (2, 3) give (1, 2).
        result[0] = (a[0] + b[0]) / 2;
        result[1] = (a[1] + b[1]) / 2;
        return result;
    }

    // 最大共約数を得る
    public static int getGCD(int a, int b)
    {
        int w;
        int n;
        int return_getGCD;
        // Values below 2, zero and negatives included, return 1 at once.
        if (a < 2 || b < 2) {
            return_getGCD = 1;
        } else if (a == b) {
            return_getGCD = a;
        } else {
            // Subtractive Euclid: getGCD_main either returns the answer (non-negative) or minus
            // the difference, and the pair becomes (smaller, difference). E.g. 12 and 18 become
            // (12, 6), where the difference 6 equals the smaller, so 6. 7 and 5 go (5, 2), (2, 3),
            // (2, 1) and return 1.
            for (; ; ) {
                w = getGCD_main(a, b);
                if (w >= 0) {
                    break;
                }
                if (a < b) {
                    n = a;
                } else {
                    n = b;
                }
                a = n;
                b = -w;
            }
            return_getGCD = w;
        }
        return return_getGCD;
    }
    public static int getGCD_main(int a, int b)
    {
        // Succeeds only when the difference equals the smaller value, i.e. the larger is exactly
        // twice the smaller; otherwise the difference comes back negated as the signal to keep
        // going.
        int sub = abs(a - b);
        int return_getGCD_main;
        if (a < b) {
            return_getGCD_main = a;
        } else {
            return_getGCD_main = b;
        }
        if (sub == return_getGCD_main) {
            return_getGCD_main = sub;
        } else {
            return_getGCD_main = -sub;
        }
        return return_getGCD_main;
    }

    // 中心点とベクトルと長さから直線を求める
    public static int[] getLine_CenterVectorLen(int y, int x, int w, int v, int l)
    {
        int[] result = null, vec = null;

        result = null;
        // Returns {y0, x0, y1, x1}: the centre plus and minus (w, v) scaled to length l, so the
        // line is about 2 * l long.
        vec = getVector_Len(w, v, l);
        result = new int[4];
        result[0] = y + vec[0];
        result[1] = x + vec[1];
        result[2] = y - vec[0];
        result[3] = x - vec[1];
        return result;
    }

    // 中心点とベクトルと長さと幅から四角形を求める
    public static int[] getPolygon_CenterVectorLenD(int y, int x, int w, int v, int l, int d)
    {
        int[] line = null;

        line = null;
        // Builds the centre line, then thickens it to width d as four corners; a line of zero
        // length gives null.
        line = getLine_CenterVectorLen(y, x, w, v, l);
        return getPolygon_LineD(line[0], line[1], line[2], line[3], d);
    }

    // 線分から多角形を求める
    public static int[] getPolygon_LineD(int y0, int x0, int y1, int x1, int d)
    {
        int[] result = null;

        result = new int[8];
        {
            int dx2, dy2, l2, dy, dd, dx;
            int[] return_getPolygon_LineD;

            dx = x1 - x0;
            dy = y1 - y0;
            dd = d * d;
            dx2 = dx * dx;
            dy2 = dy * dy;
            l2 = dx2 + dy2;
            // A zero-length segment has no direction, so null is returned and the allocated array
            // is dropped.
            if (l2 == 0) {
                return_getPolygon_LineD = null;
            } else {
                // With L = dx² + dy², each offset is sqrt((comp² * d² + 2L) / 4L), the component
                // times d / 2 over the length, rounded by the added half. E.g. (0, 0) to (0, 10)
                // with d = 4: dy stays 0 and dx = sqrt(1800 / 400) = sqrt(4) = 2.
                l2 = l2 * 2;
                dy = Math.sqrt((dy2 * dd + l2) / (l2 * 2)) * getSign(dy);
                dx = Math.sqrt((dx2 * dd + l2) / (l2 * 2)) * getSign(dx);
                // Corners step perpendicular to the segment at each end, in order around the
                // outline; the example gives (-2, 0), (2, 0), (2, 10), (-2, 10), a strip 4 wide.
                result[0] = y0 - dx;
                result[1] = x0 + dy;
                result[2] = y0 + dx;
                result[3] = x0 - dy;
                result[4] = y1 + dx;
                result[5] = x1 - dy;
                result[6] = y1 - dx;
                result[7] = x1 + dy;
                return_getPolygon_LineD = result;
            }
            return return_getPolygon_LineD;
        }
    }

    // ベクトルの長さ変更
    public static int[] getVector_Len(int y, int x, int l)
    {
        int[] result = null;

        result = new int[2];
        {
            float r;
            int p;

            // Each squared component is scaled by l² / (y² + x²) and square-rooted, with the sign
            // put back by getSign; e.g. (3, 4) to length 10: 9 * 100 / 25 = 36 and 16 * 100 / 25 =
            // 64 give (6, 8). The int cast truncates before the root.
            p = y * y + x * x;
            r = (float)l * l;
            result[0] = Math.sqrt((int)(y * y * r / p)) * getSign(y);
            result[1] = Math.sqrt((int)(x * x * r / p)) * getSign(x);
            return result;
        }
    }

    // 線分の長さ
    public static int getLength(int y0, int x0, int y1, int x1)
    {
        int n, x;

        // Distance through Math.sqrt of the squared sum, e.g. (0, 0) to (3, 4) gives 5;
        // isPointInCircle and getCrossOfSegment compare these values as radii.
        x = y1 - y0;
        n = x1 - x0;
        n = Math.sqrt(x * x + n * n);
        return n;
    }

    // 正負判定
    public static int getSign(int n)
    {
        int getSign_result;
        if (n > 0) {
            getSign_result = 1;
        } else if (n<0) {
            getSign_result = -1;
        } else {
            getSign_result = 0;
        }
        return getSign_result;
    }

    // 内積
    public static int getInnerProduct(int y0, int x0, int y1, int x1)
    {
        // Dot product of two (y, x) vectors.
        return y0 * y1 + x0 * x1;
    }

    // 線分の方程式
    public static int[] getLineEquation_point(int y0, int x0, int y1, int x1)
    {
        int[] result = null;

        result = new int[3];
        // The triple satisfies a * y + b * x + c = 0 at both points; substituting (y0, x0) cancels
        // to zero. E.g. (0, 5) to (10, 5) gives {0, -10, 50}.
        result[0] = x1 - x0;
        result[1] = y0 - y1;
        result[2] = x0 * y1 - x1 * y0;
        // Flipping all three signs keeps the same line but makes a non-negative, so a segment
        // given in either direction yields the same triple whenever a is not zero.
        if (result[0] < 0) {
            result[0] = -result[0];
            result[1] = -result[1];
            result[2] = -result[2];
        }
        return result;
    }
    /// <summary>
    /// The line through (y, x) with normal (w, v); c is chosen so (y, x) satisfies w * y + v * x +
    /// c = 0.
    /// </summary>
    public static int[] getLineEquation_slant(int y, int x, int w, int v)
    {
        int[] result = null;

        result = new int[3];
        result[0] = w;
        result[1] = v;
        result[2] = -(w * y) - v * x;
        return result;
    }
    public static int[] getPerpendicularLength2(int y, int x, int[] a)
    {
        int[] result = null;

        result = null;
        result = new int[2];
        // Returns the signed value of the line equation at the point and the squared norm of (a,
        // b); the distance is |first| / sqrt(second). E.g. line {10, 0, 0} and point (3, 5) give
        // 30 and 100, so distance 3.
        result[0] = a[0] * y + a[1] * x + a[2];
        result[1] = a[0] * a[0] + a[1] * a[1];
        return result;
    }

    // 線分の交差点
    public static long[] getPointOfIntersection(int[] a, int[] b)
    {
        long[] result = null;
        long[] return_getPointOfIntersection;

        result = null;
        result = new long[3];
        // Cross product of the two triples in long so the products cannot overflow int. The result
        // is {w, y * w, x * w}; e.g. {10, 0, 0} and {0, -10, 50} give {100, 0, 500}, i.e. y = 0, x
        // = 5.
        result[0] = (long)a[1] * b[0] - (long)a[0] * b[1];
        result[1] = (long)a[2] * b[1] - (long)a[1] * b[2];
        result[2] = (long)a[0] * b[2] - (long)a[2] * b[0];
        // A zero first element means parallel or identical lines, reported as null.
        if (result[0] == 0) {
            return_getPointOfIntersection = null;
        } else {
            return_getPointOfIntersection = result;
        }
        return return_getPointOfIntersection;
    }

    // 交点を求める
    public static long[] getCrossOfRect(int rfy, int rfx, int rty, int rtx, int lfy, int lfx, int lty, int ltx)
    {
        long[] result = null;

        result = null;
        // Tests the four sides of the axis-aligned rectangle with corners (rfy, rfx) and (rty,
        // rtx): row rfy, column rfx, column rtx, row rty. Each hit appends one triple, so the
        // result holds three longs per hit, or is null with none; a crossing at a corner can be
        // listed twice.
        result = arrayadd(result, getCrossOfSegment(rfy, rfx,rfy, rtx, lfy, lfx, lty, ltx));
        result = arrayadd(result, getCrossOfSegment(rfy, rfx, rty, rfx, lfy, lfx, lty, ltx));
        result = arrayadd(result, getCrossOfSegment(rfy, rtx, rty, rtx, lfy, lfx, lty, ltx));
        result = arrayadd(result, getCrossOfSegment(rty, rfx, rty, rtx, lfy, lfx, lty, ltx));
        return result;
    }

    // 交点を求める
    public static long[] getCrossOfSegment(int fy0, int fx0, int ty0, int tx0, int fy1, int fx1, int ty1, int tx1)
    {
        long[] result = null, return_getCrossOfSegment = null;
        int[] line0 = null, line1 = null;

        line0 = null;
        line1 = null;
        result = null;
        // The infinite lines are intersected first; parallel lines give null.
        line0 = getLineEquation_point(fy0, fx0, ty0, tx0);
        line1 = getLineEquation_point(fy1, fx1, ty1, tx1);
        result = getPointOfIntersection(line0, line1);
        if (result == null) {
            return_getCrossOfSegment = null;
        } else {
            int cy_0, cx_0, r0, cy_1, cx_1, r1;
            // Each segment is stood in for by the circle around its midpoint with radius half its
            // length; a point on the line lies on the segment exactly when it is inside that
            // circle.
            cy_0 = (fy0 + ty0) / 2;
            cx_0 = (fx0 + tx0) / 2;
            r0 = getLength(cy_0, cx_0, fy0, fx0);
            cy_1 = (fy1 + ty1) / 2;
            cx_1 = (fx1 + tx1) / 2;
            r1 = getLength(cy_1, cx_1, fy1, fx1);
            if (result[0] == 0)
            {
                return_getCrossOfSegment = null;
                if (line0[2] == line1[2])
                {
                    if (isPointInCircle(fy1, fx1, cy_0, cx_0, r0) != 0
                        || isPointInCircle(ty1, tx1, cy_0, cx_0, r0) != 0
                        || isPointInCircle(fy0, fx0, cy_1, cx_1, r1) != 0
                        || isPointInCircle(ty0, tx0, cy_1, cx_1, r1) != 0)
                    {
                        return_getCrossOfSegment = result;
                    }
                }
            }
            else
            {
                //各円の内部にあるかどうか
                int cy, cx;
                // The crossing is divided down to whole coordinates, truncating toward zero, for
                // the tests, while the undivided triple is returned. E.g. (0, 0)-(0, 10) and (0,
                // 5)-(10, 5) meet at (0, 5), 0 from the first midpoint and 5 from the second,
                // equal to its radius, so it is accepted.
                cy = (int)(result[1] / result[0]);
                cx = (int)(result[2] / result[0]);
                if (isPointInCircle(cy, cx, cy_0, cx_0, r0) == 0)
                {
                    return_getCrossOfSegment = null;
                }
                else if (isPointInCircle(cy, cx, cy_1, cx_1, r1) == 0)
                {
                    return_getCrossOfSegment = null;
                }
                else
                {
                    return_getCrossOfSegment = result;
                }
            }
        }
        return return_getCrossOfSegment;
    }

    /// <summary>
    /// Unpacks two {y0, x0, y1, x1} arrays, the layout getLine_CenterVectorLen returns.
    /// </summary>
    public static long[] getCrossOfSegment(int[] a0, int[] a1)
    {
        return getCrossOfSegment(a0[0], a0[1], a0[2], a0[3], a1[0], a1[1], a1[2], a1[3]);
    }

    // 桁数を得る
    public static int getKeta(long n)
    {
        // Counts decimal digits of the magnitude, capped at 12: 0 gives 1, -345 gives 3, and
        // anything from 10^11 up gives 12.
        if (n < 0) {
            n = -n;
        }
        int getKeta_result;
        if (n < 10) {
            getKeta_result = 1;
        } else if (n < 100) {
            getKeta_result = 2;
        } else if (n < 1000) {
            getKeta_result = 3;
        } else if (n < 10000) {
            getKeta_result = 4;
        } else if (n < 100000) {
            getKeta_result = 5;
        } else if (n < 1000000) {
            getKeta_result = 6;
        } else if (n < 10000000) {
            getKeta_result = 7;
        } else if (n < 100000000) {
            getKeta_result = 8;
        } else if (n < 1000000000) {
            getKeta_result = 9;
        } else if (n < 10000000000L) {
            getKeta_result = 10;
        } else if (n < 100000000000L) {
            getKeta_result = 11;
        } else {
            getKeta_result = 12;
        }
        return getKeta_result;
    }

    // ベクトルとベクトルが平行か？
    public static byte isParallel(int[] v0, int[] v1)
    {
        byte isParallel_result;

        int[] line1 = null, line2 = null;

        line1 = null;
        line2 = null;
        // Each vector becomes the line from the origin through it; lines that never meet in one
        // point are parallel. A zero vector gives an all-zero triple, so it counts as parallel to
        // anything.
        line1 = TUJLib.getLineEquation_point(0, 0, v0[0], v0[1]);
        line2 = TUJLib.getLineEquation_point(0, 0, v1[0], v1[1]);
        if (TUJLib.getPointOfIntersection(line1, line2) == null) {
            isParallel_result = 1;
        } else {
            isParallel_result = 0;
        }
        return isParallel_result;
    }

    // 円の内部にあるか
    public static byte isPointInCircle(int y, int x, int cy, int cx, int r)
    {
        byte return_isPointInCircle;
        // Inclusive: a point exactly at distance r counts as inside.
        if (TUJLib.getLength(y, x, cy, cx) <= r) {
            return_isPointInCircle = 1;
        } else {
            return_isPointInCircle = 0;
        }
        return return_isPointInCircle;
    }

    // (x, y) に垂直な直線と座標(from)-座標(to) の交点
    public static long[] getPointOfSlant(int y, int x, int fy, int fx, int ty, int tx)
    {
        int[] p0 = null;
        int[] p1 = null;
        {
            // p1 passes through (y, x) with normal (-b, a), perpendicular to the from-to line, so
            // the intersection is the foot of the perpendicular as {w, y * w, x * w}; equal from
            // and to points give null.
            p0 = TUJLib.getLineEquation_point(fy, fx, ty, tx);
            p1 = TUJLib.getLineEquation_slant(y, x, -p0[1], p0[0]);
            return TUJLib.getPointOfIntersection(p0, p1);
        }
    }

    // 点が直線上に乗っているか？
    //     a = 2 点間を通る直線を求める
    //     b = ( x, y ) と a で垂線を求める
    //     c = a と b の交点を求める
    //     c.rx == x && c.ry == y を判定
    public static byte isPointOnLine(int y, int x, int fy, int fx, int ty, int tx)
    {
        byte return_isPointOnLine;
        int sy, sx, ey, ex;

        long[] p = null;
        // Orders the endpoints into a bounding box; points outside it are rejected before the line
        // test, which keeps points on the line's extension out.
        sy = fy; sx = fx; ey = ty; ex = tx;
        if (ey < sy)
        {
            ey = fy;
            sy = ty;
        }
        if (ex < sx)
        {
            ex = fx;
            sx = tx;
        }
        if (y < sy)
        {
            return_isPointOnLine = 0;
        }
        else if (ey < y)
        {
            return_isPointOnLine = 0;
        }
        else if (x < sx)
        {
            return_isPointOnLine = 0;
        }
        else if (ex < x)
        {
            return_isPointOnLine = 0;
        }
        else
        {
            // The point is on the segment only if the foot of its perpendicular, divided down with
            // truncation, equals it; e.g. (5, 5) against (0, 0)-(10, 10) gives {-200, -1000,
            // -1000}, i.e. (5, 5), so 1.
            p = getPointOfSlant(y, x, fy, fx, ty, tx);
            if (p == null)
            {
                return_isPointOnLine = 0;
            }
            else if (y != p[1] / p[0])
            {
                return_isPointOnLine = 0;
            }
            else if (x != p[2] / p[0])
            {
                return_isPointOnLine = 0;
            }
            else
            {
                return_isPointOnLine = 1;
            }
        }
        return return_isPointOnLine;
    }

    public static int strlen(sbyte[] a, int off, int len)
    {
        int i;
        // Stops at the first zero byte, at len, or at the end of the array, whichever comes first.
        for (i = 0; off + i < a.Length && i < len; i++) {
            if (a[off + i] == 0) {
                break;
            }
        }

        return i;
    }
    /// <summary>
    /// Subtracts in place: v0 is modified and returned.
    /// </summary>
    public static int[] subVector(int[] v0, int[] v1)
    {
        v0[0] -= v1[0];
        v0[1] -= v1[1];
        return v0;
    }
    public static float sqrt_f(float f)
    {
        return FastMath.sqrt((float)f);
    }
    public static int toBitFromASB(sbyte[] asb, int n)
    {
        int return_toBitFromASB;
        // Bit n is in byte n / 8 at position n % 8, counting from the least significant bit;
        // indexes outside the array give -1.
        if (asb.Length * 8 <= n || n < 0) {
            return_toBitFromASB = -1;
        } else {
            return_toBitFromASB = TUJLib.toBitFromSBYTE(asb[n / 8], n % 8);
        }
        return return_toBitFromASB;
    }
    public static int toBitFromSBYTE(sbyte sb, int n)
    {
        // Masking the unsigned value and dividing by the mask yields exactly 0 or 1; e.g. sb =
        // -128 is 128, and n = 7 gives mask 128 and result 1.
        n = 1 << n;
        return (toUnsigned(sb) & n) / n;
    }
    public static int toByteAry(sbyte[] sba, int idx, J_String s, int len)
    {

        sbyte[] b = null;
        b = s.getBytes();
        // At most len bytes are copied to sba from idx and the count is returned; the empty branch
        // keeps n = len when the string is longer.
        int n = len;
        if (n < b.Length) {
        } else {
            n = b.Length;
        }
        len = n;
        JSystem.arraycopy(b, 0, sba, idx, len);
        return len;
    }
    public static sbyte[] toByteAryNull(sbyte[] sba, int idx, J_String s, int len)
    {
        {
            int n;
            // A zero terminator follows the copied bytes only when fewer than len were copied, so
            // a string filling all len bytes is left unterminated. The same sba is returned.
            J_String s2 = new J_String(s);
            n = TUJLib.toByteAry(sba, idx, s2, len);
            if (n < len) {
                sba[idx + n] = 0;
            }
            return sba;
        }
    }
    public static int toUnsigned(sbyte sb)
    {
        // Maps -128..-1 onto 128..255, e.g. -1 gives 255.
        int result = sb;
        if (sb < 0) {
            result += 256;
        }
        return result;
    }
}
internal partial class Graphics
{
    /// <summary>
    /// m_hDC is where drawing goes; lock points it at the memory context m_hDCC holding m_hBMP, and
    /// unlock points it back at m_hDCO.
    /// </summary>
    public unsafe HDC__*m_hDC;
    public unsafe HDC__* m_hDCC;
    public unsafe HDC__* m_hDCO;
    public unsafe HBITMAP__* m_hBMP;
    public int m_iColor;
    public DJFont m_font;
    public int m_iSizeY, m_iSizeX;
    /// <summary>
    /// Copies the handle values, so both objects use the same contexts, bitmap and font; deleting
    /// through one affects the other.
    /// </summary>
    public unsafe Graphics(Graphics obj)
    {
        m_hDC = obj.m_hDC;
        m_hDCC = obj.m_hDCC;
        m_hDCO = obj.m_hDCO;
        m_hBMP = obj.m_hBMP;
        m_iColor = obj.m_iColor;
        m_font = obj.m_font;
        m_iSizeY = obj.m_iSizeY;
        m_iSizeX = obj.m_iSizeX;
    }
    public Graphics()
    {
    }
    public unsafe void op_Assign(Graphics obj)
    {
        m_hDC = obj.m_hDC;
        m_hDCC = obj.m_hDCC;
        m_hDCO = obj.m_hDCO;
        m_hBMP = obj.m_hBMP;
        m_iColor = obj.m_iColor;
        m_font = obj.m_font;
        m_iSizeY = obj.m_iSizeY;
        m_iSizeX = obj.m_iSizeX;
    }
    public virtual unsafe void drawLine(int x1, int y1, int x2, int y2)
    {
        // A width-1 pen in the current colour is made per call and selected only for this line;
        // the previous object is restored before DeleteObject so the pen is not deleted while
        // selected.
        HPEN__* pen = Module1.CreatePen(0, 1, (uint)(m_iColor));
        void* tmp = Module1.SelectObject(m_hDC, pen);
        Module1.MoveToEx(m_hDC, x1, y1, null);
        Module1.LineTo(m_hDC, x2, y2);
        Module1.SelectObject(m_hDC, tmp);
        Module1.DeleteObject(pen);
        // GDI's LineTo does not paint its end point, so the 1 by 1 fillRect at (x2, y2) supplies
        // that pixel.
        fillRect(x2, y2, 1, 1);
    }
    /// <summary>
    /// str must be zero-terminated, as lstrlenA measures it. Only the font is restored; the text
    /// colour and background mode set here stay on m_hDC.
    /// </summary>
    public virtual unsafe void drawString(sbyte* str, int x, int y)
    {
        Module1.SetTextColor(m_hDC, (uint)m_iColor);
        HFONT__* tmp = (HFONT__*)(Module1.SelectObject(m_hDC, m_font.m_hf));
        Module1.SetBkMode(m_hDC, 1);
        Module1.TextOutA(m_hDC, x, y, str, Module1.lstrlenA(str));
        Module1.SelectObject(m_hDC, tmp);
    }
    public static int getColorOfRGB(int r, int g, int b)
    {
        // Packs into COLORREF order with red in the low byte, each channel cut to 8 bits; e.g. (1,
        // 2, 3) gives 0x030201 = 197121.
        return (byte)(r) | (byte)(g) << 8 | (byte)(b) << 16;
    }
    public virtual unsafe void @lock()
    {
        // The memory context and bitmap are made only when absent, sized m_iSizeX by m_iSizeY and
        // seeded with what m_hDC shows, so the first lock must come while m_hDC is not yet
        // redirected. Later locks reuse the buffer as last drawn.
        if (m_hDCC == null)
        {
            m_hDCC = Module1.CreateCompatibleDC(m_hDCO);
            m_hBMP = Module1.CreateCompatibleBitmap(m_hDCO, m_iSizeX, m_iSizeY);
            Module1.SelectObject(m_hDCC, m_hBMP);
            Module1.BitBlt(m_hDCC, 0, 0, m_iSizeX, m_iSizeY, m_hDC, 0, 0, Module1.SRCCOPY);
        }
        m_hDC = m_hDCC;
    }
    public virtual unsafe void unlock(byte forced)
    {
        // Copies the whole buffer onto m_hDCO and sends drawing straight there again; the memory
        // context stays for the next lock.
        Module1.BitBlt(m_hDCO, 0, 0, m_iSizeX, m_iSizeY, m_hDC, 0, 0, Module1.SRCCOPY);
        m_hDC = m_hDCO;
    }
    public void setColor(int c)
    {
        m_iColor = c;
    }
    public virtual void setFont(DJFont f)
    {
        m_font = f;
    }
    /// <summary>
    /// The old buffer no longer fits, so it is dropped and the next lock recreates it at the new
    /// size.
    /// </summary>
    public void _wm_size(int y, int x)
    {
        m_iSizeY = y;
        m_iSizeX = x;
        _deleteDCC();
    }
    public unsafe void _deleteDCC()
    {
        if (m_hDCC != null)
        {
            Module1.DeleteDC(m_hDCC);	// 選択中のビットマップは消せないので DC から先に
            Module1.DeleteObject(m_hBMP);
            // Nulling m_hDCC is what makes the next lock build a new buffer.
            m_hDCC = null;
        }
    }
}
internal class Vector3D
{
    public float m_x, m_y, m_z;
    public Vector3D(Vector3D v)
    {
        m_x = v.m_x;
        m_y = v.m_y;
        m_z = v.m_z;
    }
    public Vector3D()
    {
    }
    public Vector3D(float x, float y, float z)
    {
        m_x = x;
        m_y = y;
        m_z = z;
    }
    public void op_Assign(Vector3D v)
    {
        m_x = v.m_x;
        m_y = v.m_y;
        m_z = v.m_z;
    }
    /// <summary>
    /// Replaces this vector with this × v; the old components are saved because m_x is overwritten
    /// before the m_y and m_z formulas use it. E.g. (1, 0, 0) × (0, 1, 0) gives (0, 0, 1).
    /// </summary>
    public void cross(Vector3D v)
    {
        float z, y, x;
        x = m_x;
        y = m_y;
        z = m_z;
        m_x = (float)((y * v.m_z) - (z * v.m_y));
        m_y = (float)((z * v.m_x) - (x * v.m_z));
        m_z = (float)((x * v.m_y) - (y * v.m_x));
    }
    public float getX()
    {
        return m_x;
    }
    public float getY()
    {
        return m_y;
    }
    public float getZ()
    {
        return m_z;
    }
}
internal class Transform
{
    public float m_fRotateX, m_fRotateY, m_fRotateZ, m_fRotateA;
    public float m_fScaleX, m_fScaleY, m_fScaleZ;
    public float m_fTranslateX, m_fTranslateY, m_fTranslateZ;
    public Transform(Transform obj)
    {
    }
    /// <summary>
    /// Scale starts at 1 so an untouched Transform does not flatten objects; rotation and
    /// translation start at 0.
    /// </summary>
    public Transform()
    {
        m_fScaleX = 1.0f;
        m_fScaleY = 1.0f;
        m_fScaleZ = 1.0f;
    }
    public void op_Assign(Transform t)
    {
    }
    /// <summary>
    /// Applied at once to the current OpenGL matrix through gluLookAt; nothing is stored in the
    /// Transform.
    /// </summary>
    public void lookAt(Vector3D position, Vector3D look, Vector3D up)
    {
        Module1.gluLookAt(position.m_x, position.m_y, position.m_z, look.m_x, look.m_y, look.m_z, up.m_x, up.m_y, up.m_z);
    }
    /// <summary>
    /// rotate, scale and translate only record their arguments, each call replacing the earlier
    /// values rather than combining with them.
    /// </summary>
    public void rotate(float x, float y, float z, float angle)
    {
        m_fRotateX = x;
        m_fRotateY = y;
        m_fRotateZ = z;
        m_fRotateA = angle;

    }
    public void scale(float x, float y, float z)
    {
        m_fScaleX = x;
        m_fScaleY = y;
        m_fScaleZ = z;
    }
    public void translate(float x, float y, float z)
    {
        m_fTranslateX = x;
        m_fTranslateY = y;
        m_fTranslateZ = z;
    }
}
internal class Light
{
    public const int AMBIENT = 128, DIRECTIONAL = 129;
    /// <summary>
    /// readonly keeps one Vector3D for the light's life; setVector copies components into it, so
    /// later changes to the caller's vector do not reach the light.
    /// </summary>
    public readonly Vector3D m_v = new Vector3D();
    public int m_iMode;
    public float m_fIntensity;
    public void op_Assign(Light obj)
    {
    }
    public void setColor(int RGB)
    {
    }
    public void setIntensity(float intensity)
    {
        m_fIntensity = intensity;
    }
    public void setMode(int mode)
    {
        m_iMode = mode;
    }
    public void setVector(Vector3D v)
    {
        m_v.op_Assign(v);
    }
}
internal class Object3D
{
    public const int TYPE_PRIMITIVE = 6, TYPE_GROUP = 7;
    /// <summary>
    /// Holds TYPE_PRIMITIVE or TYPE_GROUP; Graphics3D.renderObject3D dispatches on it and skips any
    /// other value.
    /// </summary>
    public int m_iType;

}
internal class DrawableObject3D : Object3D
{
    public int m_iCnt;
    /// <summary>
    /// Flat int arrays: three ints per vertex or normal and one colour per element.
    /// </summary>
    public int[] m_color, m_normal, m_vertex;
}
internal class Primitive : DrawableObject3D
{
    public const int PRIMITIVE_LINES = 2, PRIMITIVE_TRIANGLES = 3, PRIMITIVE_QUADS = 4;
    public const int COLOR_PER_PRIMITIVE = 1024, COLOR_PER_FACE = 2048;
    public const int NORMAL_NONE = 0, NORMAL_PER_FACE = 512;
    public int m_iPrimitiveType;
    public Primitive(int type, int param, int n)
    {
        this.m_iPrimitiveType = type;
        m_iCnt = n;
        m_iType = TYPE_PRIMITIVE;
        // n lines take 2 vertices of 3 ints (6 each), triangles 9 and quads 12, each with one
        // colour; normals, 3 per face, exist only for triangles or quads whose param has the
        // NORMAL_PER_FACE bit. Any other type leaves all arrays null.
        switch (type)
        {
            case PRIMITIVE_LINES:
                this.m_color = new int[n];
                this.m_vertex = new int[n * 6];
                break;
            case PRIMITIVE_TRIANGLES:
                this.m_color = new int[n];
                this.m_vertex = new int[n * 9];
                if ((param & NORMAL_PER_FACE) != 0)
                {
                    this.m_normal = new int[n * 3];
                }
                break;
            case PRIMITIVE_QUADS:
                this.m_color = new int[n];
                this.m_vertex = new int[n * 12];
                if ((param & NORMAL_PER_FACE) != 0)
                {
                    this.m_normal = new int[n * 3];
                }
                break;
        }
    }
    public Primitive()
    {
    }
    public void op_Assign(Primitive p)
    {
    }
    public int[] getColorArray()
    {
        return m_color;
    }
    public int[] getNormalArray()
    {
        return m_normal;
    }
    public int getPrimitiveType()
    {
        return m_iPrimitiveType;
    }
    public int[] getVertexArray()
    {
        return m_vertex;
    }
    public static void normalize(int[] ary, int index)
    {
        long x, y, z;
        float norm;
        x = ary[index];
        y = ary[index + 1];
        z = ary[index + 2];

        // Rescales to length 4096, as 0x1000000 is 4096²; e.g. (3, 0, 4) has squared length 25,
        // factor about 819.2, giving about (2457, 0, 3276). m_glNormal3iv divides by 4096 to get
        // near unit length back.
        norm = x * x + y * y + z * z;
        norm = (float)(Math.sqrt((float)(0x1000000 / norm)));

        ary[index] = (int)(x * norm);
        ary[index + 1] = (int)(y * norm);
        ary[index + 2] = (int)(z * norm);
    }
    /// <summary>
    /// Returns the colour array length, which the typed constructor makes n.
    /// </summary>
    public int size()
    {
        return m_color.Length;
    }
}
internal class Group : DrawableObject3D
{
    public Object3D[] m_oa;
    public int m_iNum;
    public Group()
    {
        // Fixed capacity of 256; addElement past it throws IndexOutOfRangeException, and
        // getElement does not check m_iNum, so indexes from m_iNum to 255 return null.
        m_oa = new Object3D[256];
        m_iNum = 0;
        this.m_iType = TYPE_GROUP;
    }
    public void addElement(Object3D obj)
    {
        this.m_oa[m_iNum] = obj;
        m_iNum++;
    }
    public Object3D getElement(int index)
    {
        return m_oa[index];
    }
    public int getNumElements()
    {
        return m_iNum;
    }
}
internal partial class Graphics3D
{
    /// <summary>
    /// Light flags and intensities; flushBuffer clears both flags, leaving intensities and
    /// direction as they are.
    /// </summary>
    int m_bLightAMBIENT;
    float m_fLightAMBIENT;
    int m_bLightDIRECTIONAL;
    float m_fLightDIRECTIONAL;
    /// <summary>
    /// Static, so the size from the last setParallelView is shared by every Graphics3D.
    /// </summary>
    public static int m_iSY, m_iSX;
    readonly Vector3D m_vLightDIRECTIONAL = new Vector3D();

    public Graphics3D()
    {
        // Needs a current OpenGL context. Enables the given capabilities, sets culling, a black
        // clear colour and depth 1.0, clears with mask 16640, then selects matrix mode 5889 and
        // loads the identity.
        Module1.glEnable(2929);
        Module1.glEnable(2884);
        Module1.glCullFace(1029);
        Module1.glClearColor(0.0f, 0.0f, 0.0f, 0.0f);
        Module1.glClearDepth(1.0);
        Module1.glEnable(16384);
        Module1.glClear(16640);

        Module1.glMatrixMode(5889);
        Module1.glLoadIdentity();
    }
    public void flushBuffer()
    {
        this.m_bLightAMBIENT = 0;
        this.m_bLightDIRECTIONAL = 0;
    }
    public void m_glNormal3iv(int[] v, int i)
    {
        // Normals are fixed point with 4096 meaning 1.0, the scale Primitive.normalize produces.
        Module1.glNormal3f((float)(v[i] / 4096f), (float)(v[i + 1] / 4096f), (float)(v[i + 2] / 4096f));
    }
    public void m_glVertex3iv(int[] v, int i)
    {
        // Vertices go to OpenGL as plain integers, unscaled.
        Module1.glVertex3i(v[i], v[i + 1], v[i + 2]);
    }
    public void renderObject3D(DrawableObject3D obj, Transform transform)
    {
        int i;
        Group group = null;

        // Groups recurse with the same transform, so nested children receive it unchanged. Each
        // child is cast to DrawableObject3D, so a plain Object3D element throws
        // InvalidCastException.
        switch (obj.m_iType)
        {
            case Object3D.TYPE_PRIMITIVE:
                renderObject3D_Primitive((Primitive)(obj), transform);
                break;
            case Object3D.TYPE_GROUP:
                group = (Group)(obj);
                for (i = 0; i < group.getNumElements(); i++)
                {
                    renderObject3D((DrawableObject3D)(group.getElement(i)), transform);
                }
                break;
        }
    }
    public void setParallelView(int width, int height)
    {
        Graphics3D.m_iSY = height;
        Graphics3D.m_iSX = width;
        Module1.glMatrixMode(5889);
        Module1.glLoadIdentity();
        // Integer halves, so an odd size loses one unit: width 641 spans -320 to 320. Depth runs
        // from 0 to 0x7fff (32767); afterwards matrix mode 5888 is selected and reset.
        Module1.glOrtho(-width / 2,
        width / 2,
         -height / 2,
        height / 2, 0,
        0x7fff);
        Module1.glMatrixMode(5888);
        Module1.glLoadIdentity();
    }
    public void setTransform(Transform t)
    {
    }
}
