using System;
using Xunit;

public class AgentEventTests
{
    [Fact]
    public void AgentEventIsSavedOnceUnderItsId()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        // The random suffix keeps Code unique, so repeated runs against the same test database do
        // not collide.
        string n = Guid.NewGuid().ToString("N").Substring(0, 8);
        AgentEventRepository.AgentEventData data = AgentEventRepository.CreateAgentEvent(false);
        // An Id of -1 asks Save to insert a new row, and the new id must come back positive.
        data.Id = -1;
        data.Timestamp = 1700000000;
        data.Name = "Answered";
        data.Title = "remote";
        data.Notes = "agent7";
        data.Source = "in";
        data.Category = "pos1";
        data.Code = "call" + n;
        data.Owner = "O'Neil";
        data.Location = "op";
        data.Subject = "Talking";
        data.Sender = "+420123456";
        data.Recipient = "dev1";
        data.Message = "Phone";
        data.Details = "Desk phone";

        int id = AgentEventRepository.Save(data);
        Assert.True(id > 0);
        AgentEventRepository.AgentEventData saved = AgentEventRepository.LoadAgentEvent(id);
        Assert.Equal((id, 1700000000L, "Answered", "remote", "agent7", "in", "pos1", "call" + n), (saved.Id, saved.Timestamp, saved.Name, saved.Title, saved.Notes, saved.Source, saved.Category, saved.Code));
        Assert.Equal(("O'Neil", "op", "Talking", "+420123456", "dev1", "Phone", "Desk phone"), (saved.Owner, saved.Location, saved.Subject, saved.Sender, saved.Recipient, saved.Message, saved.Details));

        data.Id = id;
        // Saving again under an id that already exists must not insert a second row. It gives -1.
        Assert.Equal(-1, AgentEventRepository.Save(data));

        data.Id = -1;
        // The quote must survive escaping and count as one character, since the name is cut to its
        // first 30 characters.
        data.Name = "Transferred to the agents" + "' desk";
        id = AgentEventRepository.Save(data);
        Assert.True(id > 0);
        Assert.Equal("Transferred to the agents' des", AgentEventRepository.LoadAgentEvent(id).Name);
    }
}
