using System.Data;
using System.Linq;
using Xunit;

public class AssignRuleTests
{
    [Fact]
    public void AssignRuleIsInsertedAndUpdatedThroughTheProcedure()
    {
        ConnectionFactory.SetConnectionString(TestDatabase.ConnectionString);
        int id = UserRequestDaoTests.NewId(), content = UserRequestDaoTests.NewId();
        string workflow = "wf" + id;
        // The rule points at this content row through Priority, which is stored as CntId, so the
        // row has to exist first.
        Assert.Equal(1, DbHelper.ExecuteNonQuery(string.Format("INSERT INTO MELRILIXContent (ID, OpyId, CntId, DfnId) VALUES ({0}, 1, {0}, 'D')", content)));

        AssignRuleData.AssignRuleRecord rule = AssignRuleData.CreateRecord(false);
        rule.Id = id;
        rule.Revision = 1;
        rule.Priority = content;
        rule.Code = "D";
        rule.Kind = "S";
        rule.Description = workflow;
        rule.Group = "G";
        rule.ExpiryDays = 7;
        rule.Offset = 8;
        rule.Cap = 9;
        Assert.Equal(id, AssignRuleData.Insert(rule));

        Assert.Equal(new[] { id.ToString() }, AssignRuleData.GetIdList(content, workflow));
        Assert.True(AssignRuleData.Exists(content, -1, workflow));
        Assert.False(AssignRuleData.Exists(content, -1, "other"));
        DataRow row = DbHelper.ExecuteDataTable("SELECT * FROM MELRILIXAssignRule WHERE ID = " + id).Rows[0];
        // Properties do not match the column names. Revision lands in OpyId, Kind in FlowStatus,
        // Description in WfName, Group in Name, ExpiryDays in LastModified_UserSerNum, and
        // TableCode is written as "M" although the record never sets it.
        Assert.Equal(new object[] { 1, content, "D", "S", workflow, "G", "M", 7, 8, 9, null },
            new object[] { row["OpyId"], row["CntId"], row["DfnId"], row["FlowStatus"], row["WfName"], row["Name"], row["TableCode"],
                row["LastModified_UserSerNum"], row["SecondaryFlowID"], row["T_Group_Cert_User_Level"], row["Descr"] as string });

        AssignRuleData.AssignRuleRecord back = AssignRuleData.FindById(id);
        Assert.Equal(new object[] { id, "S", "G", 9 }, new object[] { back.Id, back.Kind, back.Group, back.Cap });
        // ListAll takes a raw WHERE fragment, and it must map the row the same way FindById does.
        back = AssignRuleData.ListAll("ID = " + id).Single();
        Assert.Equal(new object[] { id, "S", "G", 9 }, new object[] { back.Id, back.Kind, back.Group, back.Cap });

        rule.Kind = "M";                                 // the same ID again: the procedure updates the row
        Assert.Equal(id, AssignRuleData.Insert(rule));
        Assert.Equal("M:", AssignRuleData.GetJoinedValues(content, workflow));

        Assert.True(AssignRuleData.Delete(id));
        // Once the rule is deleted, the content and workflow pair lists nothing.
        Assert.Empty(AssignRuleData.GetIdList(content, workflow));
    }
}
