using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;

/// <summary>
/// DataObject class for Table: THDRequest (the help-desk requests)
/// </summary>
internal sealed class UserRequestDao : DbHelper
{
    internal const string TableName = "THDRequest";

    /// <summary>
    /// Structure for Table: THDRequest. Times are unix seconds; -1 (or null) is stored as NULL, but for the requester ids.
    /// </summary>
    internal struct UserRequest
    {
        internal DbHelper.OptionsRecord DOStatus;
        internal int Id;
        internal int CategoryId;
        internal int StatusId;
        internal int? PriorityId;
        internal long? DueDate;
        internal long? Deadline;  // to be assigned by
        internal string Subject;
        internal string Description;  // the mail body
        internal string ContactEmail;
        internal string RequesterEmail;
        internal int RequesterId;
        internal int? CustomerId;  // the person the request is for
        internal string RequesterRemarks;
        internal string RequesterTitle;
        internal int? SolverGroupId;
        internal int? SolverId;
        internal int PreviousSolverId;  // the solver before a deputy took over
        internal int WaitingMinutes;
        internal long ProcessedAt;
        internal long? FirstProcessedAt;
        internal int ParentId;
        internal int RequestTypeId;
        internal string Kind;
        internal string Department;
        internal string Resolution;
        internal string Source;
        internal string Notes;
        internal string Channel;
        internal string Label;
        internal DbHelper.EmailRecord RecordAuditInfo;
    }

    /// <summary>
    /// A request with the names and addresses that the notification mails show.
    /// </summary>
    internal struct UserRequestDetail
    {
        internal UserRequest Request;
        internal string OwnerName;          // the solver's name
        internal string OwnerEmail;         // the solver's address
        internal string EmployeeFullName;   // the requester's name
        internal string ManagerFullName;    // the name of the person the request is for
        internal string DisplayName;        // the title of the request's status
    }

    internal static UserRequest CreateRecord(bool initialize = false)
    {
        return FillStructFields<UserRequest>(initialize);
    }

    /// <summary>
    /// Reads a request; an empty record (Id -1) when there is none.
    /// </summary>
    internal static UserRequest LoadRecord(int id)
    {
        DbConnection connection = ConnectionFactory.CreateDefaultConnection();
        DbDataReader reader = null;
        // When no row matches, the record is returned as CreateRecord(false) built it, with none
        // of its fields read.
        UserRequest record = CreateRecord(false);
        try
        {
            reader = ExecuteReader(BuildSelectById(TableName, id), connection, null, true);
            if (reader.Read())
            {
                record.Id = GetInt32Value(reader, "ID");
                record.CategoryId = GetInt32Value(reader, "CategoryId");
                record.StatusId = GetInt32Value(reader, "StatusId");
                record.PriorityId = GetValueOrNull<int?>(reader, "PriorityId");
                record.DueDate = GetValueOrNull<long?>(reader, "DueDate");
                record.Deadline = GetValueOrNull<long?>(reader, "Deadline");
                record.Subject = reader["Subject"].ToString();
                record.Description = reader["Description"].ToString();
                record.ContactEmail = reader["ContactEmail"].ToString();
                record.RequesterEmail = reader["RequesterEmail"].ToString();
                record.RequesterId = GetInt32Value(reader, "RequesterId");
                record.CustomerId = GetValueOrNull<int?>(reader, "CustomerId");
                record.RequesterRemarks = reader["RequesterRemarks"].ToString();
                record.RequesterTitle = reader["RequesterTitle"].ToString();
                record.SolverGroupId = GetValueOrNull<int?>(reader, "SolverGroupId");
                record.SolverId = GetValueOrNull<int?>(reader, "SolverId");
                record.PreviousSolverId = GetInt32Value(reader, "PreviousSolverId");
                record.WaitingMinutes = GetInt32Value(reader, "WaitingMinutes");
                record.ProcessedAt = GetInt64Value(reader, "ProcessedAt");
                record.FirstProcessedAt = GetValueOrNull<long?>(reader, "FirstProcessedAt");
                record.ParentId = GetInt32Value(reader, "ParentId");
                record.RequestTypeId = GetInt32Value(reader, "RequestTypeId");
                record.Kind = reader["Kind"].ToString();
                record.Department = reader["Department"].ToString();
                record.Resolution = reader["Resolution"].ToString();
                record.Source = reader["Source"].ToString();
                record.Notes = reader["Notes"].ToString();
                record.Channel = reader["Channel"].ToString();
                record.Label = reader["Label"].ToString();
                record.RecordAuditInfo = ReadRecordFromReader(reader);
            }
            return record;
        }
        finally
        {
            // Runs on every path, so the reader and the connection are closed even when a column
            // read throws.
            CloseReaderAndConnection(connection, reader);
        }
    }

    // The request's columns that Save and TryUpdate write, in the order of ColumnValues.
    private static readonly string[] Columns = {"CategoryId", "StatusId", "PriorityId", "DueDate", "Deadline", "Subject",
        "Description", "ContactEmail", "RequesterEmail", "RequesterId", "CustomerId", "RequesterRemarks", "RequesterTitle",
        "SolverGroupId", "SolverId", "PreviousSolverId", "WaitingMinutes", "ProcessedAt", "FirstProcessedAt", "ParentId",
        "RequestTypeId", "Kind", "Department", "Resolution", "Source", "Notes", "Channel", "Label"};

    private static string[] ColumnValues(UserRequest record)
    {
        // Must list the values in exactly the order of Columns. Save joins both lists
        // positionally, and TryUpdate pairs them with Zip, which stops at the shorter list. A
        // column added to one array alone breaks the INSERT and silently drops trailing
        // assignments from the UPDATE. RequesterId is written as is and CustomerId through
        // IntText, so their -1 is kept rather than stored as NULL.
        return new[] {NullableIntToString(record.CategoryId), NullableIntToString(record.StatusId), NullableIntToString(record.PriorityId),
            LongText(record.DueDate), LongText(record.Deadline), SqlText(record.Subject, IntConstants.Value(52)),
            SqlText(record.Description, IntConstants.Value(110)), SqlText(record.ContactEmail, IntConstants.Value(99)),
            SqlText(record.RequesterEmail, IntConstants.Value(99)), record.RequesterId.ToString(CultureInfo.InvariantCulture), IntText(record.CustomerId),
            SqlText(record.RequesterRemarks, 30), SqlText(record.RequesterTitle, 30), NullableIntToString(record.SolverGroupId),
            NullableIntToString(record.SolverId), NullableIntToString(record.PreviousSolverId), NullableIntToString(record.WaitingMinutes),
            LongText(record.ProcessedAt), LongText(record.FirstProcessedAt), NullableIntToString(record.ParentId),
            NullableIntToString(record.RequestTypeId), SqlText(record.Kind, IntConstants.Value(6)),
            SqlText(record.Department, IntConstants.Value(6)), SqlText(record.Resolution, IntConstants.Value(6)),
            SqlText(record.Source, IntConstants.Value(6)), SqlText(record.Notes, IntConstants.Value(6)),
            SqlText(record.Channel, IntConstants.Value(6)), SqlText(record.Label, IntConstants.Value(6))};
    }

    /// <summary>
    /// Inserts the request (a new key when its Id is not set). Returns its Id, -1 when it was not written.
    /// </summary>
    internal static int Save(UserRequest record)
    {
        // A record without a key gets the next counter value. A positive Id is inserted as given.
        if (record.Id <= 0)
            record.Id = DatabaseContext.GetInstance(true).IncrementCounter(TableName, "");

        // CreatedAt is the current unix time and RowVersion starts at 0.
        string sql = string.Format("INSERT INTO THDRequest (ID, OpyId, {0}, CreatedAt, CreatedBy, RowVersion) VALUES ({1}, {2}, {3}, {4}, {5}, 0)",
            string.Join(", ", Columns), record.Id, GetTenantId(), string.Join(", ", ColumnValues(record)), UnixTime.UnixSecondsNow(),
            GetNullText());

        // Only a single written row counts as success. Because UserRequest is a struct passed by
        // value, the caller's copy never gets the new Id; it must use the return value.
        if (ExecuteNonQuery(sql, null, null) == 1)
            return record.Id;
        return -1;
    }

    /// <summary>
    /// Writes the request's fields over its row. False when no row was changed.
    /// </summary>
    internal static bool TryUpdate(UserRequest record)
    {
        // The OpyId filter means a request of another tenant matches no row and the call returns
        // false. DeputyRecordId is not in Columns, so this leaves it untouched.
        string sql = string.Format("UPDATE THDRequest SET {0}, ChangedAt = {1}, ChangedBy = {2} WHERE ID = {3} AND OpyId = {4}",
            string.Join(", ", Columns.Zip(ColumnValues(record), (column, value) => column + " = " + value)), UnixTime.UnixSecondsNow(),
            GetNullText(), record.Id, GetTenantId());

        return ExecuteNonQuery(sql, null, null) == 1;
    }

    /// <summary>
    /// The person (TPerson.ID) whose mail address this is; -1 when there is none.
    /// </summary>
    internal static int FindPersonIdByEmail(string address)
    {
        // A blank address returns -1 without querying.
        if (string.IsNullOrWhiteSpace(address))
            return -1;

        // Both sides are lowercased, so the match ignores case. When several persons share the
        // address, the lowest ID wins. The address is trimmed and cut to the column length, as in
        // SqlText.
        return ExecuteScalarInt(string.Format("SELECT MIN(ID) FROM TPerson WHERE LOWER(Email) = {0} AND OpyId = {1}",
            SqlText(address.ToLowerInvariant(), IntConstants.Value(99)), GetTenantId()), null);
    }

    /// <summary>
    /// When a request of this category and priority, opened now, is due: the priority's resolve minutes counted in the
    /// category's working hours. Null when the priority is unknown or gives no time.
    /// </summary>
    internal static DateTime? CalculateDueDate(int categoryId, int priorityId)
    {
        RequestPriorityData.RequestPriorityRecord priority = RequestPriorityData.GetById(priorityId);
        // Id <= 0 means the priority was not found.
        if (priority.Id <= 0 || !priority.Minutes.HasValue)
            return null;

        // Counts from the local time now, not from when the request was created.
        return RequestPriorityData.AddBusinessMinutes(categoryId, DateTime.Now, priority.Minutes.Value);
    }

    /// <summary>
    /// The request with the names and addresses of its people, for the notification mails.
    /// </summary>
    internal static UserRequestDetail LoadDetail(int requestId)
    {
        UserRequestDetail detail = new UserRequestDetail();
        detail.Request = LoadRecord(requestId);
        // PersonName skips the lookup and gives "" for a missing or non-positive id.
        detail.OwnerName = PersonName(detail.Request.SolverId);
        detail.OwnerEmail = PersonStore.LoadEmail(detail.Request.SolverId);
        detail.EmployeeFullName = PersonName(detail.Request.RequesterId);
        detail.ManagerFullName = PersonName(detail.Request.CustomerId);
        detail.DisplayName = ExecuteScalarString(string.Format(
            "SELECT Title FROM THDRequestStatus WHERE ID = {0} AND OpyId = {1}", detail.Request.StatusId, GetTenantId()), null, null);
        return detail;
    }

    /// <summary>
    /// The IsClosed flag (Y/N) of the request's status; empty when the request is not found.
    /// </summary>
    internal static string GetClosedFlag(int requestId)
    {
        // The inner join yields no row when either the request or its status is missing.
        return ExecuteScalarString(string.Format(@"SELECT S.IsClosed FROM THDRequest R INNER JOIN THDRequestStatus S ON S.ID = R.StatusId
WHERE R.ID = {0} AND R.OpyId = {1}", requestId, GetTenantId()), null, null);
    }

    /// <summary>
    /// Gives the request to another solver (a deputy, or back to the solver it had), notes why and mails it.
    /// </summary>
    internal static bool ReassignSolver(int requestId, int solverId, int solverGroupId, int previousSolverId, int? deputyRecordId, string noteText)
    {
        // Read first so that the note keeps the status the request had.
        UserRequest request = LoadRecord(requestId);
        if (request.Id <= 0)
            return false;

        // DeputyRecordId is written only here; Save and TryUpdate never touch it.
        string sql = string.Format(@"UPDATE THDRequest SET SolverId = {0}, SolverGroupId = {1}, PreviousSolverId = {2}, DeputyRecordId = {3},
ChangedAt = {4}, ChangedBy = {5} WHERE ID = {6} AND OpyId = {7}", NullableIntToString(solverId), NullableIntToString(solverGroupId),
            NullableIntToString(previousSolverId), NullableIntToString(deputyRecordId), UnixTime.UnixSecondsNow(), GetNullText(), requestId,
            GetTenantId());
        // Order: row, then note, then mail. A false from the note step comes after the solver has
        // already been changed.
        if (ExecuteNonQuery(sql, null, null) != 1)
            return false;

        RequestNote.NoteRecord note = RequestNote.CreateRecord(false);
        note.Version = 1;
        note.RequestId = requestId;
        note.NoteText = noteText;
        note.StatusId = request.StatusId;
        if (RequestNote.Save(note) == -1)
            return false;

        // the deputy-delegation mail (9), the note's text as its [Remark]; a mail that cannot be built is logged by the
        // mailer and does not undo the change
        try
        {
            NotificationMailer.BuildAndSendNotification(requestId, 9, noteText);
        }
        catch (Exception)
        {
        }
        return true;
    }

    /// <summary>
    /// The requests that the deputy record (TDeputy.ID) has taken over.
    /// </summary>
    internal static List<int> ListIds(int deputyRecordId)
    {
        return GetKeyList(string.Format("SELECT ID FROM THDRequest WHERE DeputyRecordId = {0} AND OpyId = {1} ORDER BY ID",
            deputyRecordId, GetTenantId()), "ID");
    }

    /// <summary>
    /// Reminds of the open requests that no solver took by their deadline (notification 6): to the category's
    /// solvers and primary contacts. Adds the reminded requests' ids to userIds and the addresses to userEmails.
    /// </summary>
    internal static void SendAssignTimeoutReminders(List<string> remindedRequestIds, List<string> remindedAddresses)
    {
        // A NULL Deadline never compares less than now, so requests without a deadline are never
        // reminded.
        SendReminders(6, "R.SolverId IS NULL AND R.Deadline < {0}", remindedRequestIds, remindedAddresses);
    }

    /// <summary>
    /// Reminds of the open requests not closed by their due date (notification 7): to the solver (the category's
    /// solvers when none) and the category's primary contacts. Skips the requests already in userIds.
    /// </summary>
    internal static void SendCloseTimeoutReminders(List<string> remindedRequestIds, List<string> remindedAddresses)
    {
        // As above, requests with a NULL DueDate are never picked.
        SendReminders(7, "R.DueDate < {0}", remindedRequestIds, remindedAddresses);
    }

    // Mails one reminder to each set of recipients of the open requests that the condition picks (the ones not yet in
    // userIds): the ';'-separated recipients, the number of requests and their list (one "id - subject (time limit)" a line).
    private static void SendReminders(int notificationType, string condition, List<string> remindedRequestIds, List<string> remindedAddresses)
    {
        // The status codes limit the rows to open requests. The condition's {0} is filled with the
        // current unix seconds.
        string sql = string.Format(@"SELECT R.ID FROM THDRequest R INNER JOIN THDRequestStatus S ON S.ID = R.StatusId
WHERE S.Code IN ({0}) AND R.OpyId = {1} AND ", RequestStatusData.BuildStatusList(), GetTenantId())
            + string.Format(condition, UnixTime.UnixSecondsNow()) + " ORDER BY R.ID";

        List<string> recipientSets = new List<string>();
        List<List<UserRequest>> requestSets = new List<List<UserRequest>>();
        foreach (int requestId in GetKeyList(sql, "ID"))
        {
            // The ids are kept as strings, so they are compared in their ToString form.
            if (remindedRequestIds.Contains(requestId.ToString()))
                continue;

            UserRequest request = LoadRecord(requestId);
            List<string> recipients = new List<string>();
            // For close reminders, an assigned solver gets the mail alone; without one, all the
            // category's solvers get it. The primary contacts are added in both cases.
            if (notificationType == 7 && request.SolverId.HasValue)
                recipients.Add(PersonStore.LoadEmail(request.SolverId));
            else
                recipients.AddRange(PersonStore.ListSolverEmails(request.CategoryId, null));
            recipients.AddRange(PersonStore.ListManagerEmails(request.CategoryId));
            // A request left with no address is skipped and not recorded, so a later run tries it
            // again.
            recipients.RemoveAll(address => string.IsNullOrWhiteSpace(address));
            if (recipients.Count == 0)
                continue;

            // The key is the joined string in first-seen order, after case-insensitive
            // de-duplication. "a@x;A@x;b@x" becomes "a@x;b@x", but a request giving "b@x;a@x"
            // forms a separate mail.
            string recipientSet = string.Join(";", recipients.Distinct(StringComparer.OrdinalIgnoreCase));
            int index = recipientSets.IndexOf(recipientSet);
            if (index < 0)
            {
                recipientSets.Add(recipientSet);
                requestSets.Add(new List<UserRequest>());
                index = recipientSets.Count - 1;
            }
            requestSets[index].Add(request);
        }

        for (int i = 0; i < recipientSets.Count; i++)
        {
            List<string> lines = new List<string>();
            foreach (UserRequest request in requestSets[i])
            {
                // The SQL condition only picks rows whose limit compared below now, so for
                // notifications 6 and 7 the value is never null here.
                long limit = notificationType == 6 ? request.Deadline.Value : request.DueDate.Value;
                lines.Add(string.Format("{0} - {1} ({2})", request.Id, request.Subject,
                    UnixTime.FromUnixSeconds(limit).ToString(ResourceStrings.GetString(87933), DateTimeFormatInfo.CurrentInfo)));
            }

            // -1 stands for no single request; the count and the list go into the mail instead.
            if (NotificationMailer.BuildAndSendNotification(-1, notificationType, recipientSets[i], lines.Count.ToString(), string.Join("\n", lines)))
            {
                // Ids and addresses are recorded only after a successful send, so a set whose mail
                // failed is retried on the next call.
                foreach (UserRequest request in requestSets[i])
                    remindedRequestIds.Add(request.Id.ToString());
                // Splitting the set back into addresses; the Contains check keeps each address
                // listed once, compared with case.
                foreach (string address in recipientSets[i].Split(';'))
                {
                    if (!remindedAddresses.Contains(address))
                        remindedAddresses.Add(address);
                }
            }
        }
    }

    private static string PersonName(int? personId)
    {
        return personId.HasValue && personId.Value > 0 ? PersonStore.LoadDisplayName(personId.Value) : "";
    }

    // A text value for the SQL: cut to its column's length, quotes doubled, NULL when empty.
    private static string SqlText(string value, int maxLength)
    {
        // Null, empty and whitespace-only text all become NULL.
        if (string.IsNullOrWhiteSpace(value))
            return GetNullText();

        // Trimmed before the length check, and the quotes are doubled after the cut. "ab'c" with
        // length 3 becomes N'ab''', which stores the 3 characters "ab'".
        value = value.Trim();
        if (value.Length > maxLength)
            value = value.Substring(0, maxLength);
        return "N'" + value.Replace("'", "''") + "'";
    }

    // The requester ids keep -1 (unknown person): NotificationMailer mails RequesterEmail when RequesterId equals CustomerId.
    private static string IntText(int? value)
    {
        return value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : GetNullText();
    }

    private static string LongText(long? value)
    {
        // Both null and -1 become NULL. 1700000000 is written as is.
        return value.HasValue && value.Value != -1L ? value.Value.ToString(CultureInfo.InvariantCulture) : GetNullText();
    }
}
