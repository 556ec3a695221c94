using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ObnoNor;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The program's main window, started as Program.Main starts it, on a thread of its own. The
// settings files beside the program are given back as they were when the window is disposed.
sealed class ProgramWindow : IDisposable
{
	private static readonly string[] settings = { "ObnoNor.ini", "BasicConfig.ini" };
	private readonly Dictionary<string, string> saved = settings.ToDictionary(f => f, File.ReadAllText);
	// Every window runs on one UI thread, as in the program: Mono's Windows Forms posts
	// completions (BackgroundWorker's among them) to the first thread that ran a message loop.
	private static readonly BlockingCollection<Action> starts = new BlockingCollection<Action>();
	private static readonly Thread ui = StartUiThread();
	private readonly ManualResetEvent ended;

	private static Thread StartUiThread()
	{
		Thread thread = new Thread(() => { foreach (Action start in starts.GetConsumingEnumerable()) start(); }) { IsBackground = true };
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		return thread;
	}
	public readonly MainForm Form;

	public ProgramWindow(Dictionary<string, string> ini = null, bool restoreSettings = true)
	{
		if (!restoreSettings)
		{
			saved.Clear();
		}
		foreach (KeyValuePair<string, string> setting in ini ?? new Dictionary<string, string>())
		{
			CommonFunction.UpdateAppConfig(setting.Key, setting.Value, "ObnoNor.ini");
		}
		MainForm[] before = Application.OpenForms.OfType<MainForm>().ToArray();
		ended = new ManualResetEvent(false);
		starts.Add(() => { typeof(MainForm).Assembly.EntryPoint.Invoke(null, null); ended.Set(); });
		Form = (MainForm)Wait(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.Visible && !before.Contains(f)));
		// The load step sets the progress bar list, then loads the ports, the jigs and, last, the
		// firmware files.
		string rom = CommonFunction.GetAppConfig("romFile", "ObnoNor.ini");
		Wait(() => Get<ProgressBar[]>("progressBarsList")[0] != null && Text("romFilePathText") == rom);
	}

	public static object Wait(Func<object> found, int milliseconds = 20000)
	{
		for (int waited = 0; waited < milliseconds; waited += 50)
		{
			object value = found();
			if (value != null && !false.Equals(value))
			{
				return value;
			}
			Thread.Sleep(50);
		}
		throw new TimeoutException("waited " + milliseconds + " ms");
	}

	public T Get<T>(string member)
	{
		const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		FieldInfo field = typeof(MainForm).GetField(member, any);
		return (T)(field != null ? field.GetValue(Form) : typeof(MainForm).GetProperty(member, any).GetValue(Form));
	}

	public void Set(string member, object value)
	{
		typeof(MainForm).GetField(member, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(Form, value);
	}

	public T Do<T>(Func<T> action)
	{
		return (T)Form.Invoke(action);
	}

	public void Do(Action action)
	{
		Form.Invoke(action);
	}

	public string Text(string control)
	{
		return Do(() => { object item = Get<object>(control); return (string)item.GetType().GetProperty("Text").GetValue(item); });
	}

	// Clicks without waiting for the click to end, as it may open a dialog.
	public void Click(string control)
	{
		Form.BeginInvoke(new Action(() => { object item = Get<object>(control); item.GetType().GetMethod("PerformClick").Invoke(item, null); }));
	}

	// The control that a mouse click at the centre of the named control reaches: the uppermost
	// one there, or null outside the window.
	public Control Under(string control)
	{
		return Do(() =>
		{
			Control target = Get<Control>(control), hit = Form;
			System.Drawing.Point point = target.PointToScreen(new System.Drawing.Point(target.Width / 2, target.Height / 2));
			if (!Form.ClientRectangle.Contains(Form.PointToClient(point)))
			{
				return null;
			}
			for (Control child; (child = hit.GetChildAtPoint(hit.PointToClient(point))) != null;)
			{
				hit = child;
			}
			return hit;
		});
	}

	// Raises a control's event through its protected On... method, without waiting.
	public void Raise(string control, string method, EventArgs arguments)
	{
		Form.BeginInvoke(new Action(() => { object item = Get<object>(control); item.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { arguments }); }));
	}

	public void Key(Keys keys)
	{
		Form.BeginInvoke(new Action(() =>
		{
			Message message = new Message();
			object[] arguments = { message, keys };
			typeof(MainForm).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, arguments);
		}));
	}

	// A window whose jigs 1 and 2 use the pair's ports, with the firmware files and the module and
	// upgrade mode chosen in 启动选项.
	public static ProgramWindow ForModule(string model, string mode, PtyPair pair, string rom, string da = "unused")
	{
		ProgramWindow window = new ProgramWindow(new Dictionary<string, string> { { "daFile", da }, { "romFile", rom }, { "SerialPort_1", pair.A }, { "SerialPort_2", pair.B } });
		window.ChooseModule(model, mode);
		return window;
	}

	// Chooses the module and upgrade mode (single, two, three, four) in 启动选项, as the operator
	// does, and waits for the dialog to close.
	public void ChooseModule(string model, string mode = "four")
	{
		Click("启动选项ToolStripMenuItem");
		Form dialog = Dialog<StartOptionsForm>();
		On<ComboBox>(dialog, "comboBoxToolOptions", c => c.SelectedItem = model);
		On<RadioButton>(dialog, mode + "ModeRadioButton", r => r.Checked = true);
		Press(dialog, "okButton");
		Wait(() => !dialog.Visible);
	}

	// Waits until the control shows the text.
	public void WaitFor(string control, Func<string, bool> shows, int milliseconds = 30000)
	{
		Wait(() => shows(Text(control)), milliseconds);
	}

	// Picks a file in the open file dialog that comes up next.
	public static void PickFile(string path)
	{
		Form dialog = (Form)Wait(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Open" && f.Visible));
		dialog.Invoke(new Action(() =>
		{
			dialog.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = path;
			dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
		}));
	}

	// The dialog of type T that is open now, once it has loaded and shown (Mono's Windows Forms
	// may pump other calls before its Load runs), and its control of the given name.
	public static T Dialog<T>() where T : Form
	{
		FieldInfo shown = typeof(Form).GetField("shown_raised", BindingFlags.NonPublic | BindingFlags.Instance);
		return (T)Wait(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (bool)shown.GetValue(f)));
	}

	public static void On<T>(Form dialog, string name, Action<T> action) where T : Control
	{
		dialog.Invoke(new Action(() => action((T)dialog.Controls.Find(name, true)[0])));
	}

	// Presses a dialog's button without waiting, as it may open a message box.
	public static void Press(Form dialog, string name)
	{
		dialog.BeginInvoke(new Action(() => ((Button)dialog.Controls.Find(name, true)[0]).PerformClick()));
	}

	// Every text the control shows from now on.
	public List<string> Record(string control)
	{
		List<string> texts = new List<string>();
		Do(() => Get<Control>(control).TextChanged += (s, e) => { lock (texts) texts.Add(((Control)s).Text); });
		return texts;
	}

	public static string Firmware(int size)
	{
		string file = Path.GetTempFileName();
		File.WriteAllBytes(file, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
		return file;
	}

	// Answers the next message box with the given caption and gives back its text, once the box's
	// modal loop has ended: a window closed while that loop still runs would not end its own.
	public static string Answer(string caption)
	{
		Form box = (Form)Wait(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption && f.GetType().Name == "MessageBoxForm"));
		string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
		box.Invoke(new Action(box.Close));
		Wait(() => !box.Modal);
		return text;
	}

	public void Dispose()
	{
		foreach (string thread in new[] { "th1", "th2", "th3", "th4" })
		{
			Get<Thread>(thread)?.Join(30000);
		}
		if (Form.IsHandleCreated)
		{
			Do(Form.Close);
		}
		ended.WaitOne(10000);
		foreach (KeyValuePair<string, string> file in saved)
		{
			File.WriteAllText(file.Key, file.Value);
		}
	}
}
