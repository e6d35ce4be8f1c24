using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LW_Messenger.Tests
{
    /// <summary>
    /// Runs the program's main window on its own UI thread, as Program.Main does, and answers its modal dialogs and
    /// message boxes the way a user would: each queued answer is offered the dialog in front, and the first one that
    /// takes it is used up. A dialog that nothing answers within a few seconds fails the test.
    /// </summary>
    public sealed class AppDriver : IDisposable
    {
        public const string FirstPassword = "secret1";
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        readonly List<Func<Form, bool>> _answers = new List<Func<Form, bool>>();
        readonly Thread _thread;
        readonly ManualResetEventSlim _created = new ManualResetEventSlim();
        Form _waiting;
        DateTime _waitingSince;
        public LWMessenger App { get; private set; }
        public readonly List<string> Unanswered = new List<string>();
        public Exception Crash;

        /// <summary>
        /// The program's data folder. The tests run in the test host's own application domain (test.runsettings), so
        /// Application.CompanyName and ProductName are the test host's, for the program and the tests alike.
        /// </summary>
        public static string DataFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.CompanyName, Application.ProductName);

        /// <summary>How many start-ups the activity logs in a data folder record.</summary>
        public static int StartsLogged(string dataFolder)
        {
            string logs = Path.Combine(dataFolder, "Activity Logs");
            return Directory.Exists(logs) ? Directory.GetFiles(logs).Sum(f => File.ReadAllLines(f).Count(l => l.EndsWith("Application Started"))) : 0;
        }

        public static string IniPath => Path.Combine(DataFolder, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".ini");

        /// <summary>No settings, no registry GUID, no auto start: the program meets a new user.</summary>
        public static void ResetData(string ini = "")
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\BRATEVEL", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false);
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(IniPath, "[Debug]\nShowBratevelTabPage=true\nShowSoftwareDebugLogTabPage=true\n" +
                                       "[Server]\nDiscoveryAddress=127.0.0.1\n" + ini);
        }

        /// <summary>The program's SMS and e-mail sender loops end only with its process, so in the test host each start-up
        /// keeps two pool threads for the rest of the run. A raised minimum lets the pool add threads many times faster than
        /// its starvation pace of one each half second, so late tests still get their stand-in's output and their timers in time.</summary>
        static AppDriver()
        {
            ThreadPool.SetMaxThreads(1000, 1000);
            ThreadPool.SetMinThreads(500, 500);
        }

        static System.Diagnostics.Process _windowManager;

        /// <summary>Minimising is the window manager's work, which Xvfb lacks: openbox plays the desktop's, started once
        /// in the test's display and ended with the test process.</summary>
        public static void WindowManager()
        {
            if (_windowManager != null)
            {
                return;
            }
            _windowManager = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("openbox", "--sm-disable") { UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => _windowManager.Kill();
            Thread.Sleep(1000);
        }

        public AppDriver()
        {
            _thread = new Thread(Run) { IsBackground = true };
            _thread.SetApartmentState(ApartmentState.STA);
        }

        /// <summary>Starts the window and waits until its Load has finished (or closed the window).</summary>
        public AppDriver Start(bool waitForStartup = true)
        {
            _thread.Start();
            Assert.True(_created.Wait(20000), "window not created");
            if (waitForStartup)
            {
                Until(() => Crash != null || !_thread.IsAlive || Get<bool>("StartupComplete"), 30000);
                Assert.True(Crash == null, Crash + " " + string.Join("; ", Unanswered));
            }
            return this;
        }

        /// <summary>A new user's first start: the default login, then the new Admin with its own password.</summary>
        public static AppDriver FirstRun(string ini = "")
        {
            ResetData(ini);
            return new AppDriver()
                .Answer(Login("Admin", "admin"))
                .Answer(NewUser("Admin", FirstPassword))
                .Start();
        }

        void Run()
        {
            try
            {
                App = new LWMessenger();
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerDialogs();
                timer.Start();
                _created.Set();
                Application.Run(App);
                timer.Dispose();
            }
            catch (Exception ex)
            {
                Crash = ex;
                _created.Set();
            }
        }

        void AnswerDialogs()
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != App && f.Visible && f.Modal);
            if (top == null)
            {
                _waiting = null;
                return;
            }
            Func<Form, bool> answer;
            lock (_answers)
            {
                answer = _answers.FirstOrDefault(a => a(top));
                if (answer != null)
                {
                    _answers.Remove(answer);
                    _waiting = null;
                    return;
                }
            }
            if (_waiting != top)
            {
                _waiting = top;
                _waitingSince = DateTime.Now;
            }
            else if ((DateTime.Now - _waitingSince).TotalSeconds > 5)
            {
                Unanswered.Add(top.Text + ": " + Text(top));
                top.DialogResult = DialogResult.Cancel;
                top.Close();
                _waiting = null;
            }
        }

        public AppDriver Answer(Func<Form, bool> answer)
        {
            lock (_answers)
            {
                _answers.Add(answer);
            }
            return this;
        }

        public int PendingAnswers
        {
            get { lock (_answers) { return _answers.Count; } }
        }

        /// <summary>The text of a message box, or the caption of another form.</summary>
        public static string Text(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", All);
            return field != null ? (string)field.GetValue(form) : form.Text;
        }

        /// <summary>Answers the next message box whose text holds the given words (null: any message box).</summary>
        public static Func<Form, bool> Box(string contains, DialogResult result, List<string> seen = null)
        {
            return f =>
            {
                if (f.GetType().Name != "MessageBoxForm" || (contains != null && !Text(f).Contains(contains)))
                {
                    return false;
                }
                seen?.Add(Text(f));
                f.DialogResult = result;
                f.Close();
                return true;
            };
        }

        /// <summary>Fills in and closes the next dialog of type T.</summary>
        public static Func<Form, bool> Dialog<T>(Action<T> fill, DialogResult result = DialogResult.OK) where T : Form
        {
            return f =>
            {
                if (!(f is T t))
                {
                    return false;
                }
                fill(t);
                f.DialogResult = result;
                return true;
            };
        }

        /// <summary>Picks the path in the next open or save file dialog (Mono's own dialog form).</summary>
        public static Func<Form, bool> FileDialog(string path)
        {
            return f =>
            {
                if (f.GetType().Name != "DialogForm" || !(Get(f, "owner") is FileDialog dialog))
                {
                    return false;
                }
                ((ComboBox)Get(dialog, "fileNameComboBox")).Text = path;
                ((Button)Get(dialog, "openSaveButton")).PerformClick();
                return true;
            };
        }

        public static Func<Form, bool> Login(string user, string password)
        {
            return Ok<BRATEVEL.BTD.Common.UserLogin>(f =>
            {
                TextBoxes(f)[0].Text = user;
                TextBoxes(f)[1].Text = password;
            });
        }

        public static Func<Form, bool> NewUser(string user, string password)
        {
            return Ok<BRATEVEL.BTD.Common.UserDetails>(f =>
            {
                List<TextBox> boxes = TextBoxes(f);
                boxes[0].Text = user;
                boxes[1].Text = password;
                boxes[2].Text = password;
            });
        }

        /// <summary>
        /// Fills in the next dialog of type T (that <paramref name="takes"/> takes) and presses its own OK button. The press
        /// comes from the dialog's message loop, as a user's does, so a message box that its checks show is answered in turn.
        /// </summary>
        public static Func<Form, bool> Ok<T>(Action<T> fill, Func<T, bool> takes = null) where T : Form
        {
            return f =>
            {
                if (!(f is T t) || (takes != null && !takes(t)))
                {
                    return false;
                }
                fill(t);
                f.BeginInvoke((Action)(() => Click(f, "OK")));
                return true;
            };
        }

        /// <summary>
        /// Presses OK on the next dialog of type T first with a field left blank, answers the check's message, then
        /// presses OK again once it is filled in: the dialog must have stayed open for the second press.
        /// </summary>
        public AppDriver OkAfterBlank<T>(Action<T> fill, Action<T> blank, Func<T, bool> takes = null) where T : Form
        {
            return Answer(Ok<T>(d => { fill(d); blank(d); }, takes))
                  .Answer(Box("must not be blank", DialogResult.OK))
                  .Answer(Ok(fill, takes));
        }

        /// <summary>The form's text boxes in tab order.</summary>
        public static List<TextBox> TextBoxes(Control parent)
        {
            var list = new List<TextBox>();
            foreach (Control c in parent.Controls.Cast<Control>().OrderBy(c => c.TabIndex))
            {
                if (c is TextBox t)
                {
                    list.Add(t);
                }
                list.AddRange(TextBoxes(c));
            }
            return list;
        }

        /// <summary>Clicks the button whose text is the given one, as a user would.</summary>
        public static void Click(Control parent, string text)
        {
            Button button = Find<Button>(parent, b => b.Text.Replace("&", "") == text);
            Assert.True(button != null, "no button " + text + " on " + parent.Text);
            button.PerformClick();
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t && match(t))
                {
                    return t;
                }
                T inner = Find(c, match);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }

        /// <summary>Runs code on the UI thread and waits for it, dialogs it opens included.</summary>
        public T Ui<T>(Func<T> code)
        {
            return (T)App.Invoke(code);
        }

        public void Ui(Action code)
        {
            App.Invoke(code);
        }

        /// <summary>Shows the tab pages that hold one of the window's own controls, as a user does to reach it.</summary>
        public void Show(string controlName)
        {
            Ui(() =>
            {
                for (Control c = Get<object>(controlName) as Control; c != null; c = c.Parent)
                {
                    if (c is TabPage page)
                    {
                        ((TabControl)page.Parent).SelectedTab = page;
                    }
                }
            });
        }

        /// <summary>Clicks one of the window's own buttons or check boxes by its field name, first showing the tab
        /// pages that hold it as a user does (a button on a hidden tab page does not click).</summary>
        public void Click(string controlName)
        {
            Show(controlName);
            Ui(() =>
            {
                switch (Get<object>(controlName))
                {
                    case Button b: b.PerformClick(); break;
                    case CheckBox c: c.Checked = !c.Checked; break;
                    case ToolStripMenuItem m: m.PerformClick(); break;
                }
            });
        }

        public void Until(Func<bool> condition, int ms = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting");
                Thread.Sleep(50);
            }
        }

        public T Get<T>(string name)
        {
            return (T)Get(App, name);
        }

        public void Set(string name, object value)
        {
            Set(App, name, value);
        }

        public object Call(string name, params object[] args)
        {
            return Call(App, name, args);
        }

        public static object Get(object o, string name)
        {
            Type t = o as Type ?? o.GetType();
            object target = o is Type ? null : o;
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, All);
                if (f != null)
                {
                    return f.GetValue(target);
                }
                PropertyInfo p = t.GetProperty(name, All);
                if (p != null)
                {
                    return p.GetValue(target);
                }
            }
            throw new MissingMemberException(name);
        }

        public static void Set(object o, string name, object value)
        {
            Type t = o as Type ?? o.GetType();
            object target = o is Type ? null : o;
            FieldInfo f = t.GetField(name, All);
            if (f != null)
            {
                f.SetValue(target, value);
            }
            else
            {
                t.GetProperty(name, All).SetValue(target, value);
            }
        }

        public static object Call(object o, string name, params object[] args)
        {
            Type t = o as Type ?? o.GetType();
            object target = o is Type ? null : o;
            MethodInfo m = t.GetMethods(All).First(x => x.Name == name && x.GetParameters().Length == args.Length);
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>Closes the window as a user does, confirming the closing question.</summary>
        public void Dispose()
        {
            if (_thread.IsAlive && App != null && App.IsHandleCreated)
            {
                Answer(Box(null, DialogResult.OK));
                try
                {
                    App.BeginInvoke((Action)(() => App.Close()));
                }
                catch (InvalidOperationException)
                {
                }
            }
            _thread.Join(15000);
        }
    }
}
