/*
 * Tests the site's domain service directly and the whole application as the host runs it. xUnit
 * builds a new SiteTests for each test, so each test gets its own Database1.db, built by sqlite3
 * from the shipped script in a fresh temp folder. Rows and Submit read and write that database
 * through new DomainService1 instances. ApplicationTests share one running site through the Site
 * fixture. Each of those tests feeds Host.Run input lines and checks what it printed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web.DomainServices;
using System.Windows;
using System.Windows.Controls;
using SilverlightApplication2.Web;
using Xunit;

// DomainService1 as the DataService.axd handler calls it, on a fresh Database1.db made from the shipped schema.
public class SiteTests
{
	/// <summary>
	/// The first ".." drops the assembly's file name and the other four climb out of its folders,
	/// to the folder that holds SilverlightApplication2.Web and stubs.
	/// </summary>
	public static readonly string Root = Path.GetFullPath(new Uri(typeof(SiteTests).Assembly.CodeBase).LocalPath + "/../../../../..");

	public SiteTests()
	{
		string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		// A connection string that names |DataDirectory| resolves to this folder; the trailing
		// slash lets a file name follow it directly.
		AppDomain.CurrentDomain.SetData("DataDirectory", folder + "/");
		// WaitForExit makes sure the database is fully built before the test body runs.
		Process.Start("bash", $"-c \"sqlite3 {folder}/Database1.db < {Root}/SilverlightApplication2.Web/src/App_Data/Database1.sql\"").WaitForExit();
	}

	/// <summary>
	/// Passing a query made earlier lets a test enumerate it later; rows print as "ID=Name" joined
	/// by spaces, as in "1=One 2=Two".
	/// </summary>
	private static string Rows(IQueryable<Table1> query = null) => string.Join(" ", (query ?? new DomainService1().GetTable1()).Select(t => t.ID + "=" + t.Name));

	// Saves one change set of (operation, ID, Name, original Name) entries.
	private static void Submit(params (string, int, string, string)[] changes) =>
		new DomainService1().Submit(new ChangeSet(changes.Select(c => (c.Item1, (object)new Table1 { ID = c.Item2, Name = c.Item3 }, (object)new Table1 { ID = c.Item2, Name = c.Item4 }))));

	[Fact]
	public void GetTable1ReturnsEveryRowWhenEnumerated()
	{
		// The query is made before the insert but enumerated after it, so 13=Thirteen in the
		// result shows that rows are read only on enumeration.
		var query = new DomainService1().GetTable1();
		Submit(("Insert", 13, "Thirteen", null));
		Assert.Equal("1=One 2=Two 3=Three 4=Four 5=Five 6=Six 7=Seven 8=Eight 9=Nine 10=Ten 11=Eleven 12=Twelve 13=Thirteen", Rows(query));
	}

	[Fact]
	public void InsertTable1IsWrittenWhenTheChangeSetIsSaved()
	{
		// Calling InsertTable1 outside a submitted change set writes nothing: the next read still
		// ends at row 12.
		new DomainService1().InsertTable1(new Table1 { ID = 13 });
		Assert.EndsWith("12=Twelve", Rows());
		Submit(("Insert", 13, "Thirteen", null));
		Assert.EndsWith("12=Twelve 13=Thirteen", Rows());
	}

	[Fact]
	public void UpdateTable1WritesOnlyTheColumnsThatDifferFromTheOriginal()
	{
		// The second entry's Name equals its original, so no column of it differs and row 2 keeps
		// "Two".
		Submit(("Update", 1, "Uno", "One"), ("Update", 2, "Same", "Same"));
		Assert.StartsWith("1=Uno 2=Two 3=Three", Rows());
	}

	[Fact]
	public void DeleteTable1AttachesTheDetachedEntityAndDeletesItsRow()
	{
		Submit(("Delete", 2, null, null));
		Assert.StartsWith("1=One 3=Three", Rows());
	}

	[Theory]
	[InlineData("Update", 99, "Missing")]
	[InlineData("Insert", 14, "ElevenChars")]
	public void AFailedChangeSavesNothingOfItsChangeSet(string operation, int id, string name)
	{
		// Each case fails after the insert of 13: the update names an ID with no row, and
		// "ElevenChars" has eleven characters, one over the ten-character limit.
		Assert.ThrowsAny<Exception>(() => Submit(("Insert", 13, "Thirteen", null), (operation, id, name, "Old")));
		// Row 13 is absent, so the insert that did succeed was undone along with the failed
		// change.
		Assert.EndsWith("11=Eleven 12=Twelve", Rows());
	}
}

// The application as the host runs it from the start page of the site, started on a copy of the site's folder.
public class ApplicationTests : IClassFixture<ApplicationTests.Site>
{
	public class Site : IDisposable
	{
		/// <summary>
		/// The folder and URL are static so that Run and the tests can use them without the fixture
		/// instance.
		/// </summary>
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), Url = "http://127.0.0.1:8090/Default.aspx";
		public readonly string Page;
		/// <summary>
		/// The site starts as the fixture's fields are set, before its constructor runs. exec runs
		/// start-site.sh in the started process itself, so that process's id is the one Dispose
		/// kills.
		/// </summary>
		private readonly Process process = Process.Start(new ProcessStartInfo("bash", $"-c \"cp -r {SiteTests.Root}/SilverlightApplication2.Web/src {Folder} && rm " +
			$"-f {Folder}/App_Data/*.db; exec bash {SiteTests.Root}/stubs/start-site.sh\"") { UseShellExecute = false, EnvironmentVariables = { ["PORT"] = "8090", ["SITE"] = Folder } });

		public Site()
		{
			// The page is polled once a second. The filter stops catching after sixty failures, so
			// a site that is not up after about a minute makes the fixture throw.
			for (int i = 0; Page == null; i++)
				try { Page = new WebClient().DownloadString(Url); }
				catch (WebException) when (i < 60) { Thread.Sleep(1000); }
		}

		public void Dispose() => Process.Start("kill", process.Id.ToString()).WaitForExit();
	}

	private readonly Site site;

	public ApplicationTests(Site site) => this.site = site;

	private static string Run(string input)
	{
		var output = new StringWriter();
		// Console output is redirected and not restored, so it captures both the grid printouts
		// and what HtmlWindow.Eval writes.
		Console.SetOut(output);
		Host.Run(new Uri(Site.Url), new StringReader(input));
		return output.ToString();
	}

	[Fact]
	public void DefaultAspxServesForm1AndTheSilverlightObject() => Assert.Matches("id=\"form1\"(.|\n)*\"source\" value=\"ClientBin/SilverlightApplication2.xap\"", site.Page);

	[Fact]
	public void StartMakesRootVisualAPageBuiltFromPageXaml()
	{
		// With empty input, the host's loop runs once for its initial empty word list and prints
		// the first page, then ends.
		Run("");
		Assert.Equal("SilverlightApplication2.Page", Application.Current.RootVisual.GetType().FullName);
		// The page size comes from Page.xaml; with twelve rows it makes two pages.
		Assert.Equal(10, ((DataPager)Application.Current.RootVisual.FindName("DataPager1")).PageSize);
	}

	// Shown: GetTable1 in columns typed when loaded; ten rows a page; Insert adds only when committed; a too long Name is refused.
	[Theory]
	[InlineData("", "ID (Int32) | Name (String)\n1 | One\n2 | Two\n")]
	[InlineData("next\nprevious", "10 | Ten\npage 1 of 2\nID (Int32) | Name (String)\n11 | Eleven\n12 | Twelve\npage 2 of 2\nID (Int32) | Name (String)\n1 | One\n")]
	[InlineData("next\nclick Insert\ntype ID 13\ntype Name Thirteen\ncommit", "12 | Twelve\nnew: 13 | Thirteen\npage 2 of 2\nID (Int32) | Name (String)\n11 | Eleven\n12 | Twelve\n13 | Thirteen\npage 2 of 2\n")]
	[InlineData("click Insert\ntype Name Thirteen\ntype Name ElevenChars", "new: 0 | Thirteen (The field Name must be a string with a maximum length of 10.)\npage 1 of 2\n")]
	public void TheGridShowsAndEditsTable1AsTyped(string input, string shown) => Assert.Contains(shown, Run(input));

	[Fact]
	public void AnUnhandledErrorIsReportedToThePageAsAnEscapedScript()
	{
		string database = Site.Folder + "/App_Data/Database1.db";
		// Moving the database away makes the site's query fail, and the client then sees an HTTP
		// 500.
		File.Move(database, database + ".away");
		string output = Run("");
		// File.Move does not overwrite, so any Database1.db present after the run is deleted
		// before the original is put back.
		File.Delete(database);
		File.Move(database + ".away", database);
		// The regex matches a backslash followed by n, so the message's line break must appear
		// escaped inside the script, with no raw quote or newline before its end.
		Assert.Matches(@"^throw new Error\(""Unhandled Error in Silverlight 2 Application The remote server returned an error: \(500\)[^""\n]+\\n[^""\n]+""\);\n", output);
	}
}
