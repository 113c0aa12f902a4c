// The port's runtime stand-in for the DoJa/Java class java.util.Calendar (UTC, this port's own field numbers).
using System;

internal class Calendar
{
    public const int YEAR = 4;
    public const int MONTH = 5;          // 1..12
    public const int DAY_OF_MONTH = 6;
    public const int HOUR_OF_DAY = 7;
    public const int MINUTE = 8;

    private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private DateTime m_dt;

    private Calendar()
    {
        // A new instance holds the current time in UTC, so get reports UTC hours and not local
        // hours.
        m_dt = DateTime.UtcNow;
    }

    public static Calendar getInstance()
    {
        return new Calendar();
    }

    // t: 1970-01-01 00:00 UTC からのミリ秒
    public void setTimeInMillis(long t)
    {
        // Example: t = 86400000 gives 1970-01-02 00:00. A negative t gives a time before 1970.
        // DateTime throws when the result falls outside its range.
        m_dt = EPOCH.AddTicks(t * TimeSpan.TicksPerMillisecond);
    }

    public int get(int field)
    {
        switch (field) {
        case YEAR:
            return m_dt.Year;
        case MONTH:
            return m_dt.Month;
        case DAY_OF_MONTH:
            return m_dt.Day;
        case HOUR_OF_DAY:
            return m_dt.Hour;
        case MINUTE:
            return m_dt.Minute;
        }
        // Field numbers other than the five constants throw instead of returning a value.
        throw new ArgumentOutOfRangeException("field", field, "Calendar.get: unknown field");
    }
}
