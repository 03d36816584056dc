// STAND-IN for the phone's screen: shows the current page as text and takes typed commands
// (see `help`). Part of the headless phone host in stubs/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace PhoneHost
{
    public class TextUi
    {
        const string Help = "commands: show | flyout | open <flyout title> | tap <n|text[#k]> | type <n|name> <text> | check <n|text> | set <n> <date dd.MM.yyyy|time HH:mm|number> | tab <title> | back | quit";
        readonly Host host;
        readonly List<object> items = new List<object>();

        public TextUi(Host host) { this.host = host; }

        static string Hex(Color color) => color.IsDefault ? "default" : color.ToHex();

        #region show
        public string Render()
        {
            return Host.Loop.Run(() =>
            {
                host.Realise();
                items.Clear();
                Page page = host.CurrentPage;
                var lines = new List<string> { $"=== {page.Title} ===" };
                foreach (ToolbarItem tool in page.ToolbarItems) lines.Add($"{Item(tool)} toolbar {tool.Text ?? tool.IconImageSource?.ToString()}");
                if (page.Parent is TabbedPage tabs) lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(t => t == page ? $"*{t.Title}*" : t.Title)));
                // Only a ContentPage's content is listed; any other page shows just its title,
                // toolbar and tabs.
                if (page is ContentPage content && content.Content != null) lines.AddRange(Lines(content.Content));
                return string.Join("\n", lines);
            });
        }

        string Item(object element) { items.Add(element); return $"[{items.Count}]"; }

        List<string> Lines(Element element)
        {
            var lines = new List<string>();
            if (element is VisualElement visual && !visual.IsVisible) return lines;
            switch (element)
            {
                case Label label:
                    // HTML labels lose their tags here, with each li item put on its own line
                    // after " - ", instead of being rendered.
                    string text = label.TextType == TextType.Html ? Regex.Replace(Regex.Replace(label.Text ?? "", "<li>", "\n - "), "<[^>]+>", "") : label.Text;
                    if (!string.IsNullOrWhiteSpace(text)) lines.AddRange(text.Trim().Split('\n').Select(l => l.Trim()).Where(l => l != ""));
                    break;
                case Entry entry:
                    lines.Add($"{Item(entry)} entry {entry.StyleId}: {entry.Text}");
                    break;
                case Editor editor:
                    lines.Add($"{Item(editor)} editor {editor.StyleId}: {editor.Text}");
                    break;
                case RadioButton radio:
                    lines.Add($"{Item(radio)} ({(radio.IsChecked ? "o" : " ")}) {radio.Content}");
                    break;
                case CheckBox check:
                    lines.Add($"{Item(check)}[{(check.IsChecked ? "x" : " ")}]");
                    break;
                case Button button:
                    lines.Add($"{Item(button)} <{button.Text}>{(button.IsEnabled ? "" : " disabled")} {Hex(button.BackgroundColor)}");
                    break;
                case DatePicker date:
                    lines.Add($"{Item(date)} date {date.Date:dd.MM.yyyy}");
                    break;
                case TimePicker time:
                    lines.Add($"{Item(time)} time {time.Time:hh\\:mm}");
                    break;
                case Slider slider:
                    lines.Add($"{Item(slider)} slider {slider.StyleId}: {slider.Value:0.00}");
                    break;
                case BoxView box:
                    if (!box.BackgroundColor.IsDefault) lines.Add($"(■ {Hex(box.BackgroundColor)})");
                    break;
                case ListView list:
                    // Each row shows only a TextCell's text; rows built from other cells print an
                    // empty item.
                    foreach (Cell cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                        lines.Add($"{Item(cell)} item: {(cell as TextCell)?.Text}");
                    break;
                case SfChart chart:
                    foreach (ChartSeries series in chart.Series)
                    {
                        var points = (series.ItemsSource ?? new object[0]).Cast<object>()
                            .Select(p => (x: p.GetType().GetProperty(series.XBindingPath)?.GetValue(p), y: p.GetType().GetProperty(series.YBindingPath)?.GetValue(p)))
                            .Where(p => p.y != null).ToList();
                        lines.Add($"series {series.Label}: {(series.IsVisible ? "visible" : "hidden")} {Hex(series.Color)} {points.Count} points"
                            + string.Concat(points.Take(5).Select(p => $" ({p.x:d.M. HH:mm}; {Convert.ToDouble(p.y, CultureInfo.InvariantCulture):0.0})")));
                    }
                    break;
                case Grid grid:
                    // Children are grouped by their row only; spans and column widths are ignored,
                    // and a row with several children is joined into one line with two spaces
                    // between them.
                    foreach (var row in grid.Children.GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                    {
                        if (row.Count() == 1) { lines.AddRange(Lines(row.First())); continue; }
                        string line = string.Join("  ", row.OrderBy(Grid.GetColumn).SelectMany(Lines));
                        if (line != "") lines.Add(line);
                    }
                    break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    string inline = string.Join("  ", stack.Children.SelectMany(Lines));
                    if (inline != "") lines.Add(inline);
                    break;
                default:
                    foreach (Element child in ((IElementController)element).LogicalChildren) lines.AddRange(Lines(child));
                    break;
            }
            return lines;
        }
        #endregion

        /// <summary>The element shown as [n], or the k-th visible one whose text, content or name fits.</summary>
        public object Find(string key)
        {
            Render();
            if (int.TryParse(key, out int n) && n >= 1 && n <= items.Count) return items[n - 1];
            int k = 1;
            var m = Regex.Match(key, "^(.*)#(\\d+)$");
            if (m.Success) { key = m.Groups[1].Value; k = int.Parse(m.Groups[2].Value); }
            return Host.Loop.Run(() => items.Where(i =>
                    i is Button b && b.Text == key || i is RadioButton r && r.Content?.ToString() == key
                    || i is TextCell c && c.Text == key || i is ToolbarItem t && t.Text == key
                    || i is VisualElement v && v.StyleId == key).Skip(k - 1).FirstOrDefault())
                ?? throw new ArgumentException("nothing to match: " + key);
        }

        /// <summary>Runs one typed command and returns what the person sees then.</summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "": case "show": break;
                    case "help": return Help;
                    case "quit": Environment.Exit(0); break;
                    case "flyout":
                        return Host.Loop.Run(() => string.Join("\n", ((IShellController)host.Shell).GenerateFlyoutGrouping()
                            .SelectMany(g => g).Select(e => " - " + ((BaseShellItem)e).Title)));
                    case "open":
                        Host.Loop.Run(() =>
                        {
                            var shellController = (IShellController)host.Shell;
                            var element = shellController.GenerateFlyoutGrouping().SelectMany(g => g).First(e => ((BaseShellItem)e).Title == rest);
                            shellController.OnFlyoutItemSelected(element);
                            return 0;
                        });
                        break;
                    case "tap":
                        object target = Find(rest);
                        Host.Loop.Run(() =>
                        {
                            switch (target)
                            {
                                // A disabled button throws an error here, where a phone would just
                                // ignore the touch.
                                case Button button: if (button.IsEnabled) button.SendClicked(); else throw new InvalidOperationException("button is disabled"); break;
                                case ToolbarItem tool: ((IMenuItemController)tool).Activate(); break;
                                case Cell cell:
                                    var list = (ListView)cell.Parent;
                                    list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell), cell);
                                    break;
                                default: throw new ArgumentException("cannot tap that");
                            }
                            return 0;
                        });
                        break;
                    case "type":
                        string[] nameText = rest.Split(' ', 2);
                        object field = Find(nameText[0]);
                        // Text is set at once, with no focus, keystrokes or Completed event as a
                        // phone keyboard would raise.
                        Host.Loop.Run(() => ((InputView)field).Text = nameText.Length > 1 ? nameText[1] : "");
                        break;
                    case "check":
                        object box = Find(rest);
                        Host.Loop.Run(() => box is CheckBox c ? (c.IsChecked = !c.IsChecked) : (((RadioButton)box).IsChecked = true));
                        break;
                    case "set":
                        string[] keyValue = rest.Split(' ', 2);
                        object picker = Find(keyValue[0]);
                        Host.Loop.Run(() =>
                        {
                            switch (picker)
                            {
                                case DatePicker d: d.Date = DateTime.ParseExact(keyValue[1], "d.M.yyyy", CultureInfo.InvariantCulture); break;
                                case TimePicker t: t.Time = TimeSpan.ParseExact(keyValue[1], "h\\:mm", CultureInfo.InvariantCulture); break;
                                case Slider s: s.Value = double.Parse(keyValue[1], CultureInfo.InvariantCulture); break;
                                default: throw new ArgumentException("cannot set that");
                            }
                            return 0;
                        });
                        break;
                    case "tab":
                        Host.Loop.Run(() =>
                        {
                            var tabs = (TabbedPage)host.CurrentPage.Parent;
                            tabs.CurrentPage = tabs.Children.First(p => p.Title == rest);
                            return 0;
                        });
                        break;
                    case "back":
                        // The stack is popped directly, without OnBackButtonPressed being asked
                        // first as the phone's back button would.
                        Host.Loop.Run(() => host.Shell.Navigation.ModalStack.Count > 0 ? host.Shell.Navigation.PopModalAsync() : host.Shell.Navigation.PopAsync());
                        break;
                    default:
                        return "unknown command; " + Help;
                }
                System.Threading.Thread.Sleep(300);
                return Render();
            }
            catch (Exception e)
            {
                return "ERROR: " + (e.InnerException ?? e).Message;
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string propertiesFile = Environment.GetEnvironmentVariable("IXRAREX_SETTINGS")
                ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ixrarex", "settings.json");
            // the app's Debug.WriteLine log, when asked for
            if (Environment.GetEnvironmentVariable("IXRAREX_DEBUG") != null) System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.ConsoleTraceListener());
            var ui = new TextUi(Host.Start(propertiesFile));
            Console.WriteLine(ui.Execute("flyout"));
            System.Threading.Thread.Sleep(1000);
            Console.WriteLine(ui.Render());
            Console.WriteLine("type 'help' for the commands");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine(ui.Execute(line));
            }
        }
    }
}
