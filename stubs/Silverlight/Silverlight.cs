// Stand-in for the Silverlight plug-in (Host) and its runtime. Nothing is laid out: layout-only attributes are skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

public static class Host
{
	public static void Main(string[] args) => Run(new Uri(args[0]), Console.In);

	// Lines: click <button>, type <column> <value>, commit, next, previous.
	public static void Run(Uri page, TextReader input)
	{
		var web = new WebClient();
		var xap = new Uri(page, Regex.Match(web.DownloadString(page), "\"source\" value=\"(.+?)\"").Groups[1].Value);
		var assembly = new MemoryStream();
		new ZipArchive(new MemoryStream(web.DownloadData(xap))).Entries[0].Open().CopyTo(assembly);
		var app = (Application)Activator.CreateInstance(Assembly.Load(assembly.ToArray()).GetTypes().First(t => t.BaseType == typeof(Application)));
		app.Host.Source = xap;
		var dispatcher = Deployment.Current.Dispatcher;
		dispatcher.BeginInvoke(() => app.Startup(app, new StartupEventArgs()));
		dispatcher.Run();
		var elements = Tree(app.RootVisual).ToList();
		elements.ForEach(e => dispatcher.BeginInvoke(() => e.Loaded?.Invoke(e, new RoutedEventArgs())));
		var view = elements.OfType<DataPager>().First().Source;
		dynamic grid = elements.First(e => e.GetType().Name == "RadGridView");
		for (string[] words = { "" }; words != null; words = input.ReadLine()?.Split(new[] { ' ' }, 3))
		{
			var button = elements.OfType<Button>().FirstOrDefault(b => words[0] == "click" && Equals(b.Content, words[1]));
			if (button != null) dispatcher.BeginInvoke(() => button.Click(button, new RoutedEventArgs()));
			else if (words[0] == "type") dispatcher.BeginInvoke(() => grid.SetCellValue(words[1], words[2]));
			else if (words[0] == "commit") dispatcher.BeginInvoke(() => grid.CommitEdit());
			else if (words[0] == "next" || words[0] == "previous") view.MoveToPage(view.PageIndex + (words[0] == "next" ? 1 : -1));
			dispatcher.Run();
			Console.WriteLine($"{grid}\npage {view.PageIndex + 1} of {view.PageCount}");
		}
		app.Exit?.Invoke(app, EventArgs.Empty);
	}

	private static IEnumerable<FrameworkElement> Tree(FrameworkElement element) => new[] { element }
		.Concat(((element as Grid)?.Children ?? new List<FrameworkElement> { (element as UserControl)?.Content }).Where(e => e != null).SelectMany(Tree));
}

namespace System.Windows
{
	public class StartupEventArgs : EventArgs { }
	public class RoutedEventArgs : EventArgs { }
	public class SilverlightHost { public Uri Source { get; internal set; } }

	public class ApplicationUnhandledExceptionEventArgs : EventArgs
	{
		public Exception ExceptionObject { get; internal set; }
		public bool Handled { get; set; }
	}

	public class Deployment
	{
		public static Deployment Current { get; } = new Deployment();
		public Dispatcher Dispatcher { get; } = new Dispatcher();
	}

	public class Dispatcher
	{
		private readonly Queue<Action> queue = new Queue<Action>();
		public void BeginInvoke(Action a) => queue.Enqueue(a);

		// Runs the queue; an exception out of a callback goes to Application.UnhandledException.
		internal void Run()
		{
			// Queued callbacks run only when the host calls Run, and callbacks they queue run in
			// the same pass. The real dispatcher runs them from the UI thread without being asked.
			while (queue.Count > 0)
				try { queue.Dequeue()(); }
				catch (Exception e)
				{
					var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = e };
					Application.Current.UnhandledException?.Invoke(this, args);
					if (!args.Handled) throw;
				}
		}
	}

	public class Application
	{
		public EventHandler<StartupEventArgs> Startup;
		public EventHandler Exit;
		public EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
		public Application() => Current = this;
		public static Application Current { get; private set; }
		public SilverlightHost Host { get; } = new SilverlightHost();
		public FrameworkElement RootVisual { get; set; }

		// Builds the component's tree from its XAML, embedded in its assembly under the file's name.
		public static void LoadComponent(object component, Uri resourceLocator)
		{
			var names = new Dictionary<string, object>();

			Type TypeOf(XName name) => new[] { component.GetType().Assembly, typeof(Grid).Assembly }.Select(a => a.GetType((name.NamespaceName.StartsWith("clr")
				? name.NamespaceName.Split(':', ';')[1] : typeof(Grid).Namespace) + "." + name.LocalName)).First(t => t != null);

			void Fill(object target, XElement element)
			{
				foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.LocalName != "Class"))
				{
					string name = attribute.Name.LocalName, value = attribute.Value;
					string[] words = (name + "." + value).Split('.', ' ', ',', '=', '}');
					var property = target.GetType().GetProperty(name);
					var handler = target.GetType().GetField(name);
					if (name == "Name") names[value] = target;
					else if (name.Contains('.')) TypeOf(element.GetDefaultNamespace() + words[0]).GetMethod("Set" + words[1]).Invoke(null, new[] { target, int.Parse(value) });
					else if (handler != null) handler.SetValue(target, Delegate.CreateDelegate(handler.FieldType, component, value));
					else // text, or {Binding Path} for a Binding, or {Binding Path, ElementName=Name} for the named element's value
						property?.SetValue(target, words[1] != "{Binding" ? Convert.ChangeType(value, property.PropertyType) : property.PropertyType == typeof(Binding)
							? new Binding(words[2]) : names[words[5]].GetType().GetProperty(words[2]).GetValue(names[words[5]]));
				}
				foreach (var child in element.Elements())
				{
					string[] words = child.Name.LocalName.Split('.');
					foreach (var item in words.Length == 2 ? child.Elements() : new[] { child })
					{
						var property = target.GetType().GetProperty(words.Length == 2 ? words[1] : target is UserControl ? "Content" : "Children");
						var value = Activator.CreateInstance(TypeOf(item.Name));
						Fill(value, item);
						if (property.GetValue(target) is IList list) list.Add(value);
						else property.SetValue(target, value);
					}
				}
			}

			// Only the URI's last segment is used, as a manifest resource name in the component's
			// own assembly; the assembly named in the URI is ignored.
			Fill(component, XElement.Load(component.GetType().Assembly.GetManifestResourceStream(resourceLocator.OriginalString.Split('/').Last())));
			if (component is FrameworkElement root) root.names = names;
		}
	}

	public class FrameworkElement
	{
		public EventHandler<RoutedEventArgs> Loaded;
		internal Dictionary<string, object> names;
		/// <summary>
		/// A name that is not in the tree throws KeyNotFoundException here, unlike Silverlight,
		/// which returns null.
		/// </summary>
		public object FindName(string name) => names[name];
	}

	public class Binding
	{
		public Binding(string path) => Path = path;
		public string Path { get; set; }
	}

	// One page of its list at a time; a new item joins the list when it is committed.
	public class PagedCollectionView : IEnumerable
	{
		private readonly IList source;
		private object adding;
		public PagedCollectionView(IList source) => this.source = source;
		public int PageSize { get; set; }
		public int PageIndex { get; private set; }
		public int PageCount => Math.Max(1, (source.Count + PageSize - 1) / PageSize);
		public void MoveToPage(int pageIndex) => PageIndex = Math.Max(0, Math.Min(pageIndex, PageCount - 1));
		public object AddNew() => adding = Activator.CreateInstance(source.GetType().GetInterface("IList`1").GetGenericArguments()[0]);
		public void CommitNew() => source.Add(adding);
		public IEnumerator GetEnumerator() => source.Cast<object>().Skip(PageIndex * PageSize).Take(PageSize).GetEnumerator();
	}
}

namespace System.Windows.Browser
{
	public static class HtmlPage { public static HtmlWindow Window { get; } = new HtmlWindow(); }

	// Prints each script it is given, as a browser's error console does.
	public class HtmlWindow { public void Eval(string code) => Console.WriteLine(code); }
}

namespace System.Windows.Controls
{
	public class UserControl : FrameworkElement { public FrameworkElement Content { get; set; } }
	public class RowDefinition { }

	public class Button : FrameworkElement
	{
		public EventHandler<RoutedEventArgs> Click;
		public object Content { get; set; }
	}

	public class Grid : FrameworkElement
	{
		public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();
		public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
		public static void SetRow(FrameworkElement element, int value) { }
	}

	public class DataPager : FrameworkElement
	{
		private PagedCollectionView source;
		public int PageSize { get; set; }
		/// <summary>
		/// The pager's PageSize is copied onto the view only when Source is set, so a later
		/// PageSize change does not reach the view, unlike the real DataPager.
		/// </summary>
		public PagedCollectionView Source { get => source; set => (source = value).PageSize = PageSize; }
	}
}
