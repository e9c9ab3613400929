// Stand-in for the phone that hosts the app: it starts the app through MauiProgram.CreateMauiApp()
// as a platform would, gives each shown page a plain handler, writes alerts out (answering them with
// their accept button), and offers a text screen: show, tap, type, swipe and back.
using System.Globalization;
using System.Reflection;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Handlers;

namespace DeviceHost
{
    public class Host
    {
        private static MainThreadLoop? loop;
        private IMauiContext context = null!;
        private Window window = null!;

        /// <summary>
        /// Starts the app on the main thread; the preferences file comes from DEVICE_PREFERENCES, else
        /// the temp folder.
        /// </summary>
        public static Host Start()
        {
            loop ??= new MainThreadLoop();
            DispatcherProvider.SetCurrent(loop);
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new NamedSizes());
            // The file outlives a start, so a second start finds the last session; pointing
            // DEVICE_PREFERENCES at a new path starts without one.
            string path = Environment.GetEnvironmentVariable("DEVICE_PREFERENCES") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pethealth-device-preferences.json");
            typeof(Preferences).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { new FilePreferences(path) });
            var host = new Host();
            loop.Invoke(() =>
            {
                MauiApp mauiApp = PetHealthManager.MauiProgram.CreateMauiApp();
                host.context = new MauiContext(new DeviceServices(mauiApp.Services));
                var app = mauiApp.Services.GetRequiredService<IApplication>();
                host.window = (Window)app.CreateWindow(new ActivationState(host.context));
                host.window.Handler = Handler<PlainWindowHandler>(host.context);
                host.window.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Window.Page)) host.Attach(host.window.Page); };
                host.window.DescendantAdded += (s, e) => { if (e.Element is Page page) host.Attach(page); };
                host.Attach(host.window.Page);
                return true;
            });
            return host;
        }

        /// <summary>True while the main thread has no queued work.</summary>
        public static bool IsIdle => loop?.IsIdle ?? true;

        /// <summary>Runs one screen command line; the answer is what the screen prints.</summary>
        public string Run(string line)
        {
            string[] words = line.Trim().Split(' ', 3);
            string target = words.Length > 1 ? (words[0] == "type" ? words[1] : line.Trim().Substring(words[0].Length + 1)) : "";
            switch (words[0])
            {
                case "show": return Show();
                case "tap": return Tap(target);
                case "type": return Type(target, words.Length > 2 ? words[2] : "");
                case "swipe": return Swipe(target);
                case "back": return Back();
                case "wait":
                    Thread.Sleep(int.Parse(target, CultureInfo.InvariantCulture));
                    return "";
                case "": return "";
                default: return "unknown command: " + words[0];
            }
        }

        /// <summary>The current page: its title, then each visible element indented by depth.</summary>
        public string Show() => loop!.Invoke(() =>
        {
            var page = CurrentPage();
            var text = new StringBuilder("== " + page.Title + "\n");
            foreach (var (element, depth) in Elements(page, 0))
            {
                text.Append(new string(' ', depth * 2)).Append(Describe(element)).Append('\n');
            }
            return text.ToString();
        });

        /// <summary>Clicks a button, taps a tap gesture, toggles a check box or pulls a refresh view.</summary>
        public string Tap(string target) => OnTarget(target, element =>
        {
            for (Element? e = element; e != null; e = e.Parent)
            {
                if (e is Button button)
                {
                    if (button.IsEnabled) ((IButton)button).Clicked();
                    return "";
                }
                if (e is CheckBox box)
                {
                    box.IsChecked = !box.IsChecked;
                    return "";
                }
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(tap, new object?[] { view, null });
                    return "";
                }
                if (e is RefreshView refresh)
                {
                    refresh.IsRefreshing = true;
                    return "";
                }
            }
            return "nothing to tap: " + target;
        });

        /// <summary>Sets an entry's or editor's text, a date (yyyy-MM-dd), a time (HH:mm) or a picker's item.</summary>
        public string Type(string target, string text) => OnTarget(target, element =>
        {
            switch (element)
            {
                case InputView input: input.Text = text; break;
                case DatePicker date: date.Date = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                case TimePicker time: time.Time = TimeSpan.ParseExact(text, "hh\\:mm", CultureInfo.InvariantCulture); break;
                // Items are matched by their ToString text; with no match SelectedItem becomes
                // null and the selection is cleared.
                case Picker picker: picker.SelectedItem = picker.ItemsSource?.Cast<object>().FirstOrDefault(i => i.ToString() == text); break;
                default: return "nothing to type into: " + target;
            }
            return "";
        });

        /// <summary>Invokes the first swipe item of the swipe view that holds the target.</summary>
        public string Swipe(string target) => OnTarget(target, element =>
        {
            for (Element? e = element; e != null; e = e.Parent)
            {
                if (e is SwipeView swipe && SwipeItems(swipe).FirstOrDefault() is Microsoft.Maui.ISwipeItem item)
                {
                    item.OnInvoked();
                    return "";
                }
            }
            return "nothing to swipe: " + target;
        });

        /// <summary>Pops the current page.</summary>
        public string Back() => loop!.Invoke(() =>
        {
            var navigation = CurrentPage().Navigation;
            if (navigation.NavigationStack.Count < 2)
            {
                return "nothing to go back to";
            }
            navigation.PopAsync();
            return "";
        });

        private string OnTarget(string target, Func<Element, string> action) => loop!.Invoke(() =>
        {
            var page = CurrentPage();
            var element = Elements(page, 0).Select(e => e.Item1).FirstOrDefault(e => e.StyleId == target || Describe(e) == target || Text(e) == target);
            return element == null ? "no such element: " + target : action(element);
        });

        private Page CurrentPage()
        {
            Page page = window.Page is Shell shell ? shell.CurrentPage : window.Page!;
            return page;
        }

        /// <summary>Gives a page a plain handler, as a platform renders it, so that alerts can show.</summary>
        private void Attach(Page? page)
        {
            if (page == null || page.Handler != null)
            {
                return;
            }
            page.Handler = Handler<PlainPageHandler>(context);
            // The screen size: a page learns it as on a phone, through its size allocation.
            page.Layout(new Rect(0, 0, 360, 640));
            if (page is Shell shell)
            {
                // A Shell builds its first page when the platform renders it.
                Attach(((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent());
            }
        }

        private static T Handler<T>(IMauiContext context) where T : IElementHandler, new()
        {
            var handler = new T();
            handler.SetMauiContext(context);
            return handler;
        }

        private static IEnumerable<(Element, int)> Elements(Element parent, int depth)
        {
            // A swipe view's items are listed after its content as if visible, while on a device
            // they show only when swiped.
            IEnumerable<Element> children = parent is SwipeView swipe
                ? new Element[] { swipe.Content }.Concat(SwipeItems(swipe).OfType<Element>())
                : ((IVisualTreeElement)parent).GetVisualChildren().OfType<Element>();
            foreach (var child in children)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                {
                    continue;
                }
                yield return (child, depth);
                foreach (var inner in Elements(child, depth + 1))
                {
                    yield return inner;
                }
            }
        }

        private static IEnumerable<Microsoft.Maui.Controls.ISwipeItem> SwipeItems(SwipeView swipe) =>
            new[] { swipe.RightItems, swipe.LeftItems, swipe.TopItems, swipe.BottomItems }.Where(i => i != null).SelectMany(i => i);

        private static string Describe(Element element)
        {
            string name = string.IsNullOrEmpty(element.StyleId) ? "" : " #" + element.StyleId;
            string text = Text(element);
            return element.GetType().Name + name + (text.Length > 0 ? " \"" + text + "\"" : "");
        }

        private static string Text(Element element) => element switch
        {
            Label label => label.FormattedText?.ToString() ?? label.Text ?? "",
            Button button => button.Text ?? "",
            InputView input => string.IsNullOrEmpty(input.Text) ? (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? "" : input.Text,
            DatePicker date => date.Date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "",
            TimePicker time => time.Time?.ToString("hh\\:mm", CultureInfo.InvariantCulture) ?? "",
            Picker picker => picker.SelectedItem?.ToString() ?? "",
            SwipeItem item => item.Text ?? "",
            Polyline line => line.Points.Count + " points",
            _ => ""
        };

        /// <summary>The phone's text sizes for FontSize="Title" and the like.</summary>
        private class NamedSizes : IFontNamedSizeService
        {
            /// <summary>
            /// Fixed sizes for every platform and target type, whereas on a device the named sizes
            /// depend on the platform.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small or NamedSize.Caption => 12,
                NamedSize.Medium or NamedSize.Subtitle => 16,
                NamedSize.Large or NamedSize.Title => 22,
                NamedSize.Header => 28,
                _ => 14
            };
        }

        private class PlainWindowHandler : ElementHandler<IWindow, object>
        {
            public PlainWindowHandler() : base(new PropertyMapper<IWindow, PlainWindowHandler>())
            {
            }

            protected override object CreatePlatformElement() => new object();
        }

        private class PlainPageHandler : ViewHandler<IView, object>
        {
            public PlainPageHandler() : base(new PropertyMapper<IView, PlainPageHandler>())
            {
            }

            protected override object CreatePlatformView() => new object();
        }

        /// <summary>
        /// The services of the device: alerts are written out and answered with their accept button;
        /// every other request goes on to the app's services.
        /// </summary>
        private class DeviceServices : IServiceProvider, IKeyedServiceProvider
        {
            private readonly IServiceProvider services;

            public DeviceServices(IServiceProvider services) => this.services = services;

            public object? GetService(Type serviceType) => services.GetService(serviceType);

            public object? GetKeyedService(Type serviceType, object? serviceKey)
            {
                if (serviceType == typeof(Func<Page, AlertArguments, Task<bool>>) && Equals(serviceKey, "Microsoft.Maui.Controls.DisplayAlert"))
                {
                    return (Func<Page, AlertArguments, Task<bool>>)((page, alert) =>
                    {
                        Console.WriteLine("ALERT " + alert.Title + ": " + alert.Message);
                        // Any alert with an accept button answers true at once, so confirmations
                        // such as deleting the profile always go ahead here; on a device the
                        // user's choice decides.
                        return Task.FromResult(alert.Accept != null);
                    });
                }
                return (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);
            }

            public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
                GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("no service " + serviceType);
        }
    }
}
