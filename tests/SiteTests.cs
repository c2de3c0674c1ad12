using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Web.DomainServices;
using SilverlightApplication2.Web;
using Xunit;

// DomainService1 as the DataService.axd handler calls it, on a fresh Database1.db made from the shipped schema.
public class SiteTests : IDisposable
{
    public static readonly string Root = Path.GetFullPath(new Uri(typeof(SiteTests).Assembly.CodeBase).LocalPath + "/../../../../..");
    private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName + "/";

    public SiteTests()
    {
        AppDomain.CurrentDomain.SetData("DataDirectory", folder);
        Sql(File.ReadAllText(Root + "/002_SilverlightApplication2Web/src/App_Data/Database1.sql"));
    }

    private static string Sql(string sql)
    {
        var connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection();
        connection.ConnectionString = "Data Source=|DataDirectory|Database1.db";
        using (connection)
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = sql;
            using (var reader = command.ExecuteReader())
                return string.Join(" ", reader.Cast<DbDataRecord>().Select(r => r[0] + "=" + r[1]));
        }
    }

    private static string Rows() => Sql("SELECT ID, Name FROM Table1 ORDER BY ID");

    private static Table1 Row(int id, string name) => new Table1 { ID = id, Name = name };

    private static void Submit(params ChangeSetEntry[] entries)
    {
        using (var service = new DomainService1())
            service.Submit(new ChangeSet(entries));
    }

    [Fact]
    public void GetTable1ReturnsEveryRowWhenEnumerated()
    {
        using (var service = new DomainService1())
        {
            var query = service.GetTable1();
            Sql("INSERT INTO Table1 VALUES (13, 'Thirteen')");
            Assert.Equal(Rows(), string.Join(" ", query.Select(t => t.ID + "=" + t.Name)));
            Assert.EndsWith("12=Twelve 13=Thirteen", Rows());
        }
    }

    [Fact]
    public void InsertTable1IsWrittenWhenTheChangeSetIsSaved()
    {
        using (var service = new DomainService1())
            service.InsertTable1(Row(13, "Thirteen"));
        Assert.EndsWith("12=Twelve", Rows());
        Submit(new ChangeSetEntry(Row(13, "Thirteen"), null, DomainOperation.Insert));
        Assert.EndsWith("12=Twelve 13=Thirteen", Rows());
    }

    [Fact]
    public void UpdateTable1WritesOnlyTheColumnsThatDifferFromTheOriginal()
    {
        Submit(new ChangeSetEntry(Row(1, "Uno"), Row(1, "One"), DomainOperation.Update),
            new ChangeSetEntry(Row(2, "Same"), Row(2, "Same"), DomainOperation.Update));
        Assert.StartsWith("1=Uno 2=Two 3=Three", Rows());
    }

    [Fact]
    public void DeleteTable1AttachesTheDetachedEntityAndDeletesItsRow()
    {
        Submit(new ChangeSetEntry(Row(2, null), null, DomainOperation.Delete));
        Assert.StartsWith("1=One 3=Three", Rows());
    }

    [Theory]
    [InlineData(DomainOperation.Update, "Missing")]
    [InlineData(DomainOperation.Delete, "Missing")]
    [InlineData(DomainOperation.Insert, "ElevenChars")]
    public void AFailedChangeSavesNothingOfItsChangeSet(DomainOperation operation, string name)
    {
        string before = Rows();
        Assert.ThrowsAny<Exception>(() => Submit(new ChangeSetEntry(Row(13, "Thirteen"), null, DomainOperation.Insert),
            new ChangeSetEntry(Row(99, name), Row(99, "Old"), operation)));
        Assert.Equal(before, Rows());
    }

    public void Dispose() => Directory.Delete(folder, true);
}
