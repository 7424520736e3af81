using System.Data;
using Xunit;

public class NoteAndAttachmentTests
{
    /// <summary>
    /// Fails unless the id matches exactly one row, so a missing or duplicated row fails here and
    /// not in the column checks.
    /// </summary>
    static DataRow Row(string table, int id)
    {
        DataTable rows = DbHelper.ExecuteDataTable(DbHelper.BuildSelectById(table, id));
        Assert.Single(rows.Rows);
        return rows.Rows[0];
    }

    [Fact]
    public void NoteOfAClosedRequestIsSavedWithoutMail()
    {
        int requestId = UserRequestDaoTests.NewId(), noteId = UserRequestDaoTests.NewId();
        UserRequestDaoTests.NewRequest(requestId, "Resolved");
        RequestNote.NoteRecord note = RequestNote.CreateRecord(false);
        note.Id = noteId;
        note.RequestId = requestId;
        note.Version = 1;
        note.NoteText = "Thanks, it works again";
        note.AuthorId = 12;
        // The stored StatusId is checked below as 4.
        note.StatusId = RequestStatusData.GetStatusId(4);

        Assert.True(RequestNote.Submit(note));       // GetClosedFlag is "Y": no notification is sent
        Assert.Equal(-1, RequestNote.Save(note));    // the key is taken

        DataRow row = Row("THDRequestNote", noteId);
        // Title and NoteType are never set in this test, so "N" and "C" are what
        // CreateRecord(false) or the save fill in.
        Assert.Equal(new object[] { requestId, "Thanks, it works again", 12, 4, 1, "N", "C" },
            new object[] { row["RequestId"], row["NoteText"], row["AuthorId"], row["StatusId"], row["Version"], row["Title"], row["NoteType"] });
    }

    [Fact]
    public void AttachmentIsSaved()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        int requestId = UserRequestDaoTests.NewId(), id = UserRequestDaoTests.NewId();
        AttachmentRepository.AttachmentRecord attachment = AttachmentRepository.CreateRecord(false);
        attachment.Id = id;
        attachment.Owner = "Brien report.pdf";
        // BuildFileName puts "-" and the id before the extension, e.g. id 12345 gives "
        // report-12345.pdf" after the base name.
        attachment.Path = AttachmentRepository.BuildFileName(id, attachment.Owner);
        // Larger than int.MaxValue (2147483647), so the size must stay a 64-bit value through save
        // and read.
        attachment.Length = 5000000000L;
        // The row stores Version as RequestId and Owner as FileName; Path becomes Description.
        attachment.Version = requestId;

        Assert.Equal(id, AttachmentRepository.Save(attachment));
        // A second save with the same Id gives -1.
        Assert.Equal(-1, AttachmentRepository.Save(attachment));
        Assert.True(AttachmentRepository.Update(attachment));
        attachment.Id = UserRequestDaoTests.NewId();
        Assert.False(AttachmentRepository.Update(attachment));   // no such row to update
        // Restored so that the row check below reads the saved row.
        attachment.Id = id;

        DataRow row = Row("THDAttachment", id);
        Assert.Equal(new object[] { "Brien report-" + id + ".pdf", "Brien report.pdf", 5000000000L, requestId, 1 },
            new object[] { row["Description"], row["FileName"], row["FileSize"], row["RequestId"], row["OpyId"] });
    }
}
