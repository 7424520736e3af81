using System;
using Xunit;

public class CategoryPriorityTests
{
    /// <summary>
    /// The base id is static, so all tests share one value per run. Offsets n+1 to n+7 keep each
    /// test's rows apart, and the upper bound keeps n+7 well below int.MaxValue.
    /// </summary>
    static readonly int n = new Random().Next(100000, 900000000);

    public CategoryPriorityTests() => ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);

    internal static int SaveCategory(int id, string code, int? calendarId, int? minutes, int parentId = 0, string keyword = null)
    {
        // Fields are reused: Severity holds the parent category id, Notes the keyword,
        // OpenedByUserId the calendar id, and ResolveMinutes the time to solve.
        var category = RequestCategoryStore.NewRecord();
        category.Severity = parentId;
        category.Notes = keyword;
        category.RequestId = id;
        category.Requester = "Printers " + id;
        category.SubCategory = code;
        category.OpenedByUserId = calendarId;
        category.ResolveMinutes = minutes;
        return RequestCategoryStore.Save(category);
    }

    internal static int SavePriority(int id, string code, int minutes)
    {
        var priority = RequestPriorityData.CreateRequestPriority();
        priority.Id = id;
        priority.Owner = "High " + id;
        priority.Reference = code;
        priority.Minutes = minutes;
        return RequestPriorityData.Save(priority);
    }

    [Fact]
    public void CategoryAndPriorityAreFoundByCode()
    {
        Assert.Equal(n, SaveCategory(n, "HW" + n, null, 600));
        // The code lookup ignores case ("HW" is saved, "hw" is found). An unknown code gives -1.
        Assert.Equal(n, RequestCategoryStore.FindIdByCode("hw" + n));
        Assert.Equal(-1, RequestCategoryStore.FindIdByCode("XX" + n));
        Assert.Equal("Printers " + n, RequestCategoryStore.GetNameById(n));
        Assert.Equal(600, RequestCategoryStore.FindTimeToSolve(n));
        Assert.Null(RequestCategoryStore.FindTimeToSolve(-n));
        // A subject keyword picks only a category without subcategories.
        Assert.Equal(n + 3, SaveCategory(n + 3, null, null, null, n, "toner" + n));
        // Category n+4 gets a child (n+5), so its keyword must not be offered.
        SaveCategory(n + 4, null, null, null, 0, "parent" + n);
        SaveCategory(n + 5, null, null, null, n + 4, null);
        var keywords = RequestCategoryStore.LoadLookupPairs();
        Assert.Contains(new System.Collections.Generic.KeyValuePair<int, string>(n + 3, "toner" + n), keywords);
        Assert.DoesNotContain(keywords, k => k.Key == n + 4);

        Assert.Equal(n, SavePriority(n, "HI" + n, 120));
        Assert.Equal(n, RequestPriorityData.FindIdByCode("hi" + n, n));
        Assert.Equal(-1, RequestPriorityData.FindIdByCode("XX" + n, n));
        var priority = RequestPriorityData.GetById(n);
        Assert.Equal("High " + n, priority.Owner);
        Assert.Equal(120, priority.Minutes);
    }

    [Fact]
    public void ANameWithAQuoteAtItsColumnLimitIsStoredWhole()
    {
        var priority = RequestPriorityData.CreateRequestPriority();
        priority.Id = n + 6;
        // 5 + 94 + 1 = 100 characters, with the quote as the last one. Escaping it must neither
        // cut nor reject the name at the column limit.
        priority.Owner = "Sales" + new string('x', 94) + "'";
        Assert.Equal(n + 6, RequestPriorityData.Save(priority));
        Assert.Equal(priority.Owner, RequestPriorityData.GetById(n + 6).Owner);
        priority.Owner = "O'Brien";
        Assert.True(RequestPriorityData.Update(priority));
        Assert.Equal("O'Brien", RequestPriorityData.GetById(n + 6).Owner);

        var category = RequestCategoryStore.NewRecord();
        category.RequestId = n + 7;
        // "Printers" is 8 characters, so this is also 100 characters ending in a quote.
        category.Requester = "Printers" + new string('x', 91) + "'";
        Assert.Equal(n + 7, RequestCategoryStore.Save(category));
        Assert.Equal(category.Requester, RequestCategoryStore.GetNameById(n + 7));
        category.Requester = "Printers' desk";
        Assert.True(RequestCategoryStore.Update(category));
        Assert.Equal("Printers' desk", RequestCategoryStore.GetNameById(n + 7));
    }

    [Fact]
    public void DueDateCountsOnlyBusinessMinutes()
    {
        int id = n + 1;
        // Seconds after midnight: 28800 is 08:00 and 61200 is 17:00, so a working day holds 540
        // minutes. Monday to Friday get these hours, while Sunday and Saturday stay NULL, meaning
        // closed.
        string workday = "28800, 61200, ";
        Assert.Equal(1, DbHelper.ExecuteNonQuery("INSERT INTO THDCalendar (ID, OpyId, Name, SundayStartTime, SundayEndTime, MondayStartTime, MondayEndTime, TuesdayStartTime, TuesdayEndTime, WednesdayStartTime, WednesdayEndTime, ThursdayStartTime, ThursdayEndTime, FridayStartTime, FridayEndTime, SaturdayStartTime, SaturdayEndTime) VALUES ("
            + id + ", 1, 'Office', NULL, NULL, " + workday + workday + workday + workday + workday + "NULL, NULL)"));
        Assert.Equal(id, SaveCategory(id, "CAL" + id, id, null));
        // Category n+2 has no calendar, so due dates for it fall back to plain minutes.
        Assert.Equal(n + 2, SaveCategory(n + 2, "NOCAL" + id, null, null));
        Assert.Equal(id, SavePriority(id, "P" + id, 120));
        // This reads back the 120 minutes saved just above, so the expected dates below assume a
        // two-hour priority.
        int minutes = RequestPriorityData.GetById(id).Minutes.Value;

        // Friday 16:00: one hour left, Saturday and Sunday closed, the rest on Monday from 08:00.
        Assert.Equal(new DateTime(2026, 12, 14, 9, 0, 0), RequestPriorityData.AddBusinessMinutes(id, new DateTime(2026, 12, 11, 16, 0, 0), minutes));
        // Saturday: nothing counts before Monday 08:00; a day holds 540 minutes (more than the 366 steps the loop had).
        Assert.Equal(new DateTime(2026, 12, 15, 9, 0, 0), RequestPriorityData.AddBusinessMinutes(id, new DateTime(2026, 12, 12, 10, 0, 0), 600));
        // Wednesday 16:30: 30 minutes up to 17:00, then Thursday from 08:00.
        Assert.Equal(new DateTime(2026, 12, 10, 8, 30, 0), RequestPriorityData.AddBusinessMinutes(id, new DateTime(2026, 12, 9, 16, 30, 0), 60));
        // No calendar for the category, or no category: plain minutes.
        Assert.Equal(new DateTime(2026, 12, 11, 18, 0, 0), RequestPriorityData.AddBusinessMinutes(n + 2, new DateTime(2026, 12, 11, 16, 0, 0), minutes));
        Assert.Equal(new DateTime(2026, 12, 11, 18, 0, 0), RequestPriorityData.AddBusinessMinutes(null, new DateTime(2026, 12, 11, 16, 0, 0), minutes));
    }
}
