using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

internal sealed class UnixTime
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

    public UnixTime() { }

    internal static long CurrentUnixSeconds()
    {
        return UnixTime.ToUnixSeconds(DateTime.Now);
    }

    internal static long ToUnixSeconds(DateTime value)
    {
        return (long)value.Subtract(UnixTime.Epoch).TotalSeconds;
    }

    internal static long? ToNullableUnixSeconds(DateTime? value)
    {
        if (value.HasValue)
        {
            return new long?(UnixTime.ToUnixSeconds(value.Value));
        }
        return new long?();
    }

    internal static DateTime FromUnixSeconds(long seconds)
    {
        return UnixTime.Epoch.AddSeconds(seconds);
    }

    internal static DateTime? FromNullableUnixSeconds(long? seconds)
    {
        if (seconds.HasValue && seconds.Value >= 0L)
        {
            return new DateTime?(UnixTime.FromUnixSeconds(seconds.Value));
        }
        return new DateTime?();
    }

    internal static long UnixSecondsNow()
    {
        return UnixTime.ToUnixSeconds(DateTime.Now);
    }

    internal static long TodayAsUnixSeconds()
    {
        return UnixTime.ToUnixSeconds(DateTime.Today);
    }

    internal static DateTime EndOfMonth(DateTime value)
    {
        DateTime dateTime = new DateTime(value.Year, value.Month, 1);
        dateTime = dateTime.AddMonths(1);
        return dateTime.AddDays(-1.0);
    }

    internal static long ParseUnixSeconds(string text, string format)
    {
        text = text.Trim();
        if (text == "" || format == "")
            return -1L;
        if (text.Length <= ResourceStrings.GetString(28441).Length)
        {
            int spaceIndex = format.IndexOf(ResourceStrings.GetString(28434), StringComparison.Ordinal);
            if (format.Length > ResourceStrings.GetString(28441).Length && spaceIndex != -1)
                format = format.Substring(0, spaceIndex).Trim();
        }
        long result;
        try
        {
            result = UnixTime.ToUnixSeconds(DateTime.ParseExact(text.Trim(), format, null));
        }
        catch
        {
            result = -1L;
        }
        return result;
    }

    internal static long ParseCompactDate(string text)
    {
        return UnixTime.ParseUnixSeconds(text, ResourceStrings.GetString(28464));
    }

    internal static long ParseLongDate(string text)
    {
        return UnixTime.ParseUnixSeconds(text, ResourceStrings.GetString(28509));
    }

    internal static long ParseYearMonthDay(string text)
    {
        if (!string.IsNullOrWhiteSpace(text) && text.Length == 23)
            return UnixTime.ParseUnixSeconds(text, ResourceStrings.GetString(28506));
        return 0L;
    }

    internal static long ParseDigitsDate(string text)
    {
        if (TextUtil.CountChar(text, '/') == 0 && text.Length >= 6)
            text = text.Substring(0, 2) + ResourceStrings.GetString(28521) + text.Substring(2, 2) + ResourceStrings.GetString(28521) + text.Substring(4, 2);
        return UnixTime.ParseUnixSeconds(text, ResourceStrings.GetString(28523));
    }

    internal static string ToShortDateText(DateTime value)
    {
        try
        {
            return value.ToShortDateString();
        }
        catch
        {
            return "";
        }
    }

    internal static string FormatShortDateText(string text)
    {
        if (text == null || !(text.Trim() != "") || !(text != ResourceStrings.GetString(28514)))
            return "";
        try
        {
            DateTime dateTime = UnixTime.FromUnixSeconds(long.Parse(text));
            return dateTime.ToShortDateString();
        }
        catch
        {
            return "";
        }
    }

    internal static string FormatOptionalUnixSeconds(uint? seconds)
    {
        return UnixTime.FormatUnixDate(seconds);
    }

    internal static string FormatUnixDate(long? seconds)
    {
        if (seconds.HasValue && seconds.Value > 0L)
        {
            try
            {
                DateTime dateTime = UnixTime.FromUnixSeconds(seconds.Value);
                return dateTime.ToShortDateString();
            }
            catch
            {
                return "";
            }
        }
        return "";
    }

    internal static string FormatDateTimeStamp(DateTime value)
    {
        return value.ToString(ResourceStrings.GetString(28309)) + ResourceStrings.GetString(28325) + value.ToString(ResourceStrings.GetString(28327));
    }

    internal static DateTime? ParseDateExact(string text)
    {
        string str = text.Replace(ResourceStrings.GetString(28350), ResourceStrings.GetString(28356));
        try
        {
            return new DateTime?(DateTime.ParseExact(str, ResourceStrings.GetString(28358), CultureInfo.InvariantCulture));
        }
        catch
        {
            return new DateTime?();
        }
    }

    internal static string TodayShortDate()
    {
        return DateTime.Now.ToShortDateString();
    }

    internal static string FormatShortTime(long seconds)
    {
        return UnixTime.FromUnixSeconds(seconds).ToShortTimeString();
    }

    internal static string FormatShortTimeOf(DateTime value)
    {
        return value.ToShortTimeString();
    }

    internal static string FormatShortTimeSpan(long seconds)
    {
        DateTime dateTime = new DateTime();
        dateTime = dateTime.AddSeconds(seconds);
        return dateTime.ToShortTimeString();
    }

    internal static string FormatLongTimeSpan(long seconds)
    {
        DateTime dateTime = new DateTime();
        dateTime = dateTime.AddSeconds(seconds);
        return dateTime.ToLongTimeString();
    }

    internal static string FormatDurationHms(long first, long second)
    {
        long seconds = Math.Max(first, second);
        int hours = (int)(seconds / 3600L);
        seconds -= hours * 3600;
        int minutes = (int)(seconds / 60L);
        seconds -= minutes * 60;
        return string.Format(ResourceStrings.GetString(28370), hours, minutes, seconds);
    }

    internal static string FormatLongTime(long seconds)
    {
        return UnixTime.FromUnixSeconds(seconds).ToLongTimeString();
    }

    internal static string FormatLongTimeOf(DateTime value)
    {
        return value.ToLongTimeString();
    }

    internal static string FormatShortTimeText(string text)
    {
        return UnixTime.FromUnixSeconds(long.Parse(text)).ToShortTimeString();
    }

    internal static string NowAsDateTimeText()
    {
        return UnixTime.FormatDateTimeUnix(UnixTime.ToUnixSeconds(DateTime.Now));
    }

    internal static string FormatDateTimeUnix(long seconds)
    {
        if (seconds <= 0L)
            return "";
        try
        {
            return UnixTime.FormatUnixDate(new long?(seconds)) + ResourceStrings.GetString(28404) + UnixTime.FormatShortTime(seconds);
        }
        catch
        {
            return "";
        }
    }

    internal static string FormatDateTimeShortText(string text)
    {
        if (text == null || !(text.Trim() != "") || !(text != ResourceStrings.GetString(28166)))
            return "";
        try
        {
            return UnixTime.FormatShortDateText(text) + ResourceStrings.GetString(28186) + UnixTime.FormatShortTimeText(text);
        }
        catch
        {
            return "";
        }
    }

    internal static string FormatDateTimeLongText(string text)
    {
        if (text == null || !(text.Trim() != "") || !(text != ResourceStrings.GetString(28180)))
            return "";
        try
        {
            return UnixTime.FormatShortDateText(text) + ResourceStrings.GetString(28282) + UnixTime.FormatLongTime(Convert.ToInt64(text));
        }
        catch
        {
            return "";
        }
    }

    internal static string FormatDateTimeLongUnix(long seconds)
    {
        if (seconds <= 0L)
            return "";
        try
        {
            return UnixTime.FormatUnixDate(new long?(seconds)) + ResourceStrings.GetString(27027) + UnixTime.FormatLongTime(seconds);
        }
        catch
        {
            return "";
        }
    }

    internal static long DaysUntil(uint seconds)
    {
        TimeSpan timeSpan = UnixTime.FromUnixSeconds(seconds).Subtract(DateTime.Now);
        return timeSpan.Days;
    }

    internal static long DaysBetween(uint first, uint second)
    {
        DateTime firstDate = UnixTime.FromUnixSeconds(first);
        DateTime secondDate = UnixTime.FromUnixSeconds(second);
        TimeSpan timeSpan = firstDate.Subtract(secondDate);
        return timeSpan.Days;
    }

    internal static long HoursUntil(uint seconds)
    {
        TimeSpan timeSpan = UnixTime.FromUnixSeconds(seconds).Subtract(DateTime.Now);
        return Convert.ToInt32(timeSpan.TotalHours);
    }

    internal static long HoursBetween(uint first, uint second)
    {
        DateTime firstDate = UnixTime.FromUnixSeconds(first);
        DateTime secondDate = UnixTime.FromUnixSeconds(second);
        TimeSpan timeSpan = firstDate.Subtract(secondDate);
        return Convert.ToInt32(timeSpan.TotalHours);
    }

    internal static long MinutesUntil(uint seconds)
    {
        TimeSpan timeSpan = UnixTime.FromUnixSeconds(seconds).Subtract(DateTime.Now);
        return Convert.ToInt32(timeSpan.TotalMinutes);
    }

    internal static long MinutesBetween(uint first, uint second)
    {
        DateTime firstDate = UnixTime.FromUnixSeconds(first);
        DateTime secondDate = UnixTime.FromUnixSeconds(second);
        TimeSpan timeSpan = firstDate.Subtract(secondDate);
        return Convert.ToInt32(timeSpan.TotalMinutes);
    }

    internal static long StartOfDayUnix(long seconds)
    {
        DateTime dateTime = UnixTime.FromUnixSeconds(seconds).Date;
        return UnixTime.ToUnixSeconds(dateTime);
    }

    internal static long EndOfDayUnix(long seconds)
    {
        DateTime dateTime = UnixTime.FromUnixSeconds(seconds);
        dateTime = dateTime.Date;
        dateTime = dateTime.AddDays(1.0);
        return UnixTime.ToUnixSeconds(dateTime.AddSeconds(-1.0));
    }

    internal static DateTime EasterSunday(int year)
    {
        int golden = year % 19;
        int century = year / 100;
        int epact = (century - century / 4 - (8 * century + 13) / 25 + 19 * golden + 15) % 30;
        int paschal = epact - epact / 28 * (1 - epact / 28 * (29 / (epact + 1)) * ((21 - golden) / 11));
        int day = paschal - (year + year / 4 + paschal + 2 - century + century / 4) % 7 + 28;
        int month = 3;
        if (day > 31)
        {
            month += 1;
            day -= 31;
        }
        return new DateTime(year, month, day);
    }

    internal static DateTime EasterMonday(int year)
    {
        return UnixTime.EasterSunday(year).AddDays(1.0);
    }

    internal static DateTime SummerTimeStart(int year)
    {
        DateTime dateTime = new DateTime(year, 3, 31);
        dateTime = dateTime.AddDays(-(int)new DateTime(year, 3, 31).DayOfWeek);
        return dateTime.AddHours(2.0);
    }

    internal static DateTime SummerTimeEnd(int year)
    {
        DateTime dateTime = new DateTime(year, 10, 31);
        dateTime = dateTime.AddDays(-(int)new DateTime(year, 10, 31).DayOfWeek);
        return dateTime.AddHours(2.0);
    }

    internal static string NowAsDateString()
    {
        return DateTime.Now.ToString(ResourceStrings.GetString(27090));
    }

    internal static int LocalUtcOffsetHours()
    {
        return TimeZoneInfo.Local.BaseUtcOffset.Hours;
    }

    internal static int CurrentTimeZoneOffset()
    {
        return UnixTime.LocalUtcOffsetHours() + (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now) ? 1 : 0);
    }

    internal static DateTime ToAdjustedLocal(DateTime value)
    {
        return value.AddHours(UnixTime.CurrentTimeZoneOffset());
    }
}
