/*
 * Drives Form1 the way a user would. Start seeds Stamp.csv and Parameter.xml beside the
 * executable, shows a fresh form, clicks menu items found by text prefix, edits controls found by
 * Name and reads private state through reflection. A modal dialog is answered by calling Answer
 * before the click that opens it, because that click blocks until the dialog closes. Exit clicks
 * the quit item and parses the Parameter.xml it writes. Dispose removes the form and both files
 * after each test.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Ponta;
using Xunit;

/// <summary>
/// Form1 の仕事を利用者と同じ道筋 (メニュー、名前で探したコントロール、終了時のファイル) で確かめるテストです。
/// Stamp.csv と Parameter.xml は Application.StartupPath に書き、後で消します。
/// </summary>
public class Form1Tests : IDisposable
{
	static readonly string StampCsv = Path.Combine(Application.StartupPath, "Stamp.csv");
	static readonly string ParameterXml = Path.Combine(Application.StartupPath, "Parameter.xml");
	/// <summary>
	/// The quoted apostrophe is a literal, so this gives an apostrophe followed by the two-digit
	/// year, month and day separated by dots. This is the text expected in the centre box when the
	/// default auto-date style is selected.
	/// </summary>
	static readonly string Today = DateTime.Now.ToString("\"'\"yy.MM.dd");

	Form1 form;
	/// <summary>
	/// Title of the last modal form that an Answer handler caught.
	/// </summary>
	string dialogText;

	/// <summary>
	/// xUnit calls this after each test, and Start calls it as well. File.Delete does not throw
	/// when the file is absent, so it also runs safely before any file has been written.
	/// </summary>
	public void Dispose()
	{
		if (form != null) form.Dispose();
		File.Delete(StampCsv);
		File.Delete(ParameterXml);
	}

	/*  ファイルを置いてから起動する (null なら置かない) */
	void Start(string stamps = null, string parameters = null)
	{
		// Lets one test restart several times: the previous form is disposed and stale files are
		// removed before the new ones are written.
		Dispose();
		if (stamps != null) File.WriteAllText(StampCsv, stamps);
		if (parameters != null) File.WriteAllText(ParameterXml, parameters);
		form = new Form1();
		form.Show();
		// Pumps the queued window messages so the shown form has settled before the assertions
		// read it.
		Application.DoEvents();
	}

	/// <summary>
	/// Builds a complete Parameter.xml from fixed values. An empty timeStyle drops the TimeStyle
	/// element, which tests the fallback for a missing element.
	/// </summary>
	static string Parameters(string autoTime = "False", string timeStyle = "<TimeStyle>1</TimeStyle>")
	{
		return "<Parameter.xml><StampDiameter>100</StampDiameter><StampRatio>0.5</StampRatio>" +
			"<StampColor>-16776961</StampColor><FontName>IPAGothic</FontName><AutoTime>" + autoTime + "</AutoTime>" +
			timeStyle + "<ExportStyle>1</ExportStyle><TopMost>False</TopMost>" +
			"<LocationX>10</LocationX><LocationY>20</LocationY></Parameter.xml>";
	}

	/// <summary>
	/// Depth-first search over the menu tree that returns the first item whose text starts with the
	/// given prefix. Prefixes keep it matching even when extra text follows the item name. It
	/// returns null when nothing matches, and Click would then throw.
	/// </summary>
	static MenuItem Find(Menu menu, string text)
	{
		foreach (MenuItem item in menu.MenuItems) {
			if (item.Text.StartsWith(text)) return item;
			MenuItem found = Find(item, text);
			if (found != null) return found;
		}
		return null;
	}

	MenuItem Item(string text) { return Find(form.Menu, text); }
	void Click(string text) { Item(text).PerformClick(); }
	/// <summary>
	/// The Controls string indexer finds top-level controls by Name and returns null when none
	/// matches.
	/// </summary>
	Control Box(string name) { return form.Controls[name]; }

	object Field(string name)
	{
		// Static is included so that static fields can be read too. An unknown name makes GetField
		// return null, so the call throws instead of returning a value.
		return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(form);
	}

	string StampTop(int index)
	{
		// Stamp is an array whose elements expose a public Top field, read here by reflection.
		object stamp = ((Array)Field("Stamp")).GetValue(index);
		return (string)stamp.GetType().GetField("Top").GetValue(stamp);
	}

	/*  次に開くモーダルの画面に answer で答え、その見出しを覚える */
	void Answer(Action<Form> answer)
	{
		// The handler unhooks itself before answering, so it acts on one dialog only. Without
		// that, it would also fire on later idle events and answer other forms. It relies on the
		// dialog's modal loop raising Application.Idle while the click that opened it is still
		// blocked.
		EventHandler idle = null;
		idle = (s, e) => {
			foreach (Form f in Application.OpenForms) {
				if (f.Modal) {
					Application.Idle -= idle;
					dialogText = f.Text;
					answer(f);
					return;
				}
			}
		};
		Application.Idle += idle;
	}

	static void Press(Form f, string text)
	{
		// Clicks the first button whose text is an exact match. If none matches it does nothing,
		// and the modal dialog stays open.
		foreach (Control c in f.Controls) {
			if (c is Button && c.Text == text) { ((Button)c).PerformClick(); return; }
		}
	}

	/*  終了して、書き出された Parameter.xml の値を読む */
	XmlElement Exit()
	{
		// Quitting is expected to write both files. The XML is loaded straight afterwards, so a
		// missing file fails the test here.
		Click("終了");
		XmlDocument doc = new XmlDocument();
		doc.Load(ParameterXml);
		return doc.DocumentElement;
	}

	/// <summary>
	/// Returns the first element with that tag and throws if there is none.
	/// </summary>
	static string Value(XmlElement root, string name) { return root.GetElementsByTagName(name).Item(0).InnerText; }

	[Fact]
	public void Start_WithoutFiles_ShowsTheDefaultStampWithTodaysDate()
	{
		Start();
		Assert.NotNull(Box("pictureBoxStamp"));
		Assert.NotNull(Box("buttonReDraw"));
		Assert.Equal("山", Box("textBoxTop").Text);
		Assert.Equal(Today, Box("textBoxCenter").Text);
		Assert.Equal("田", Box("textBoxBottom").Text);
		Assert.True(((CheckBox)Box("checkBoxAutoTime")).Checked);
		Assert.Equal(0, ((ComboBox)Box("comboBoxTimeStyle")).SelectedIndex);
		Assert.Equal(1, Field("StampMax"));
		// A width of 80 matches the default diameter, which is used when Parameter.xml is absent.
		Assert.Equal(80, ((Bitmap)Field("bmp")).Width);
	}

	[Fact]
	public void ReadStamp_SplitsAtTheFirstTwoCommas_KeepsTheLinesBeforeABadOne_AndFallsBackWhenNoneIsRead()
	{
		// Only the first two commas split the line, so "下,まだ下" stays whole as the bottom text.
		Start("上,中,下,まだ下\r\n", Parameters());
		Assert.Equal("上", Box("textBoxTop").Text);
		Assert.Equal("中", Box("textBoxCenter").Text);
		Assert.Equal("下,まだ下", Box("textBoxBottom").Text);

		// A line with only two fields is rejected. Since nothing is read, the default stamp is
		// used and StampMax is 1.
		Start("上,中\r\n", Parameters());
		Assert.Equal("山", Box("textBoxTop").Text);
		Assert.Equal("田", Box("textBoxBottom").Text);
		Assert.Equal(1, Field("StampMax"));

		Start("", Parameters());
		Assert.Equal(1, Field("StampMax"));

		// 257 valid lines are read, and the count stops at 256.
		Start(String.Concat(System.Linq.Enumerable.Repeat("a,1,x\r\n", 257)), Parameters());
		Assert.Equal(256, Field("StampMax"));

		// The bad third line stops reading, so "c,3,z" after it is dropped and is missing from the
		// file written on exit.
		Start("a,1,x\r\nb,2,y\r\n上,中\r\nc,3,z\r\n", Parameters());
		Assert.Equal("a", Box("textBoxTop").Text);
		Assert.Equal(2, Field("StampMax"));
		Exit();
		Assert.Equal(new[] { "a,1,x", "b,2,y" }, File.ReadAllLines(StampCsv));
	}

	[Fact]
	public void ReadParameter_WithAMissingElement_FallsBackToTheDefaultsButKeepsAutoTime()
	{
		// With TimeStyle missing, the diameter, ratio and colour in the file are expected to be
		// ignored in favour of the defaults (80, 0.25, red). AutoTime still comes from the file.
		Start("上,中,下\r\n", Parameters("False", ""));
		Assert.Equal(80.0, Field("StampDiameter"));
		Assert.Equal(0.25, Field("StampRatio"));
		Assert.Equal(Color.Red.ToArgb(), ((Color)Field("StampColor")).ToArgb());
		Assert.Equal(0, ((ComboBox)Box("comboBoxTimeStyle")).SelectedIndex);
		Assert.False(((CheckBox)Box("checkBoxAutoTime")).Checked);
	}

	[Fact]
	public void Redraw_TakesTheTypedTextAndMakesANewStampAtTheDiameter()
	{
		Start();
		Bitmap before = (Bitmap)Field("bmp");
		Box("textBoxTop").Text = "川";
		((Button)Box("buttonReDraw")).PerformClick();
		Assert.Equal("川", StampTop(0));
		Bitmap after = (Bitmap)Field("bmp");
		Assert.NotSame(before, after);
		Assert.Equal(new Size(80, 80), after.Size);
		Assert.NotNull(Field("mf"));

		Click("再描画");
		Assert.NotSame(after, Field("bmp"));
	}

	[Fact]
	public void AutoDate_UsesTheChosenFormat_AndUncheckedKeepsTheTypedCenter()
	{
		Start();
		((ComboBox)Box("comboBoxTimeStyle")).SelectedIndex = 5;
		// Index 5 of the style list is expected to give the yyyy/MM/dd form.
		Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), Box("textBoxCenter").Text);

		((CheckBox)Box("checkBoxAutoTime")).Checked = false;
		// Turning the auto date off disables the style box and leaves the centre text editable, so
		// a redraw keeps "祝".
		Assert.False(Box("comboBoxTimeStyle").Enabled);
		Box("textBoxCenter").Text = "祝";
		Click("再描画");
		Assert.Equal("祝", Box("textBoxCenter").Text);
		Exit();
		Assert.Equal("山,祝,田", File.ReadAllLines(StampCsv)[0]);
	}

	[Fact]
	public void Copy_PutsTheMetafileOnTheClipboard_OrTheBitmapWhenBmpIsChosen()
	{
		Start();
		Assert.True(form.PutEnhMetafileOnClipboard(form.Handle, (Metafile)Field("mf")));

		object mf = Field("mf");
		Click("スタンプをクリップボードにコピー");
		// In metafile mode a copy builds a new mf. After switching to BMP, the same copy leaves mf
		// untouched.
		Assert.NotSame(mf, Field("mf"));

		Click("BMP");
		mf = Field("mf");
		Click("スタンプをクリップボードにコピー");
		Assert.Same(mf, Field("mf"));
	}

	[Fact]
	public void ExportFormat_IsOneOfMetafileOrBmp_AndIsSaved()
	{
		Start();
		Click("BMP");
		Assert.True(Item("BMP").Checked);
		Assert.False(Item("メタファイル").Checked);
		Assert.Equal("1", Value(Exit(), "ExportStyle"));
	}

	[Fact]
	public void AddAndDelete_AddAnEmptyStampAtTheEnd_AndRemoveTheCurrentOne()
	{
		Start();
		Click("スタンプを追加");
		Assert.Equal(2, Field("StampMax"));
		Assert.Equal("", Box("textBoxTop").Text);
		Assert.Equal("", Box("textBoxBottom").Text);

		Click("スタンプを削除");
		Assert.Equal(1, Field("StampMax"));
		Assert.Equal("山", Box("textBoxTop").Text);
	}

	[Fact]
	public void Delete_OfTheLastEntryWrapsToTheFirst_AndOfTheOnlyEntryClearsIt()
	{
		Start("a,1,x\r\nb,2,y\r\nc,3,z\r\n", Parameters());
		// Stepping back from index 0 wraps to "c". Deleting the last entry then moves to the
		// first, "a".
		Click("前のスタンプを表示");
		Click("スタンプを削除");
		Assert.Equal(2, Field("StampMax"));
		Assert.Equal("a", Box("textBoxTop").Text);

		Start("a,1,x\r\n", Parameters());
		// Deleting the only entry keeps one empty stamp instead of leaving none.
		Click("スタンプを削除");
		Assert.Equal(1, Field("StampMax"));
		Assert.Equal("", Box("textBoxTop").Text);
		Assert.Equal("", Box("textBoxCenter").Text);
	}

	[Fact]
	public void Add_AtMaxStamp_ShowsTheErrorAndAddsNothing()
	{
		Start();
		// Forces the count up to the limit without having to add 256 stamps.
		typeof(Form1).GetField("StampMax", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, 256);
		// Closes the error box through its default button.
		Answer(f => ((IButtonControl)f.AcceptButton).PerformClick());
		Click("スタンプを追加");
		Assert.Equal("Error", dialogText);
		Assert.Equal(256, Field("StampMax"));
		Assert.Equal(0, Field("IndexStamp"));
	}

	[Fact]
	public void PreviousAndNext_WrapAtBothEnds()
	{
		Start("a,1,x\r\nb,2,y\r\nc,3,z\r\n", Parameters());
		Click("後のスタンプを表示");
		Assert.Equal("b", Box("textBoxTop").Text);
		Assert.Equal("2", Box("textBoxCenter").Text);
		Click("前のスタンプを表示");
		Click("前のスタンプを表示");
		Assert.Equal("c", Box("textBoxTop").Text);
		Click("後のスタンプを表示");
		Assert.Equal("a", Box("textBoxTop").Text);
	}

	[Fact]
	public void MoveForwardAndBack_SwapWithTheNeighbour_WrappingAtBothEnds()
	{
		Start("a,1,x\r\nb,2,y\r\nc,3,z\r\n", Parameters());
		// Trace from [a,b,c] at index 0: moving forward wraps and swaps with index 2, giving
		// [c,b,a] at index 2. Moving back wraps to 0, giving [a,b,c] at 0. Moving back again gives
		// [b,a,c] at index 1.
		Click("スタンプを前に移動");
		Assert.Equal(2, Field("IndexStamp"));
		Click("スタンプを後に移動");
		Click("スタンプを後に移動");
		Assert.Equal(1, Field("IndexStamp"));
		Exit();
		Assert.Equal(new[] { "b,2,y", "a,1,x", "c,3,z" }, File.ReadAllLines(StampCsv));
	}

	[Fact]
	public void FontAndColour_AreTakenFromTheDialogs()
	{
		Start();
		((FontDialog)Field("fontDialog1")).Font = new Font("IPAGothic", 12);
		Answer(f => Press(f, "OK"));
		Click("フォント");
		// Only the family is expected to carry over, because the size comes out as 9 even though
		// 12 was chosen.
		Assert.Equal(9, ((Font)Field("StampFont")).Size);

		((ColorDialog)Field("colorDialog1")).Color = Color.Blue;
		Answer(f => Press(f, "OK"));
		Click("カラー");

		XmlElement saved = Exit();
		Assert.Equal("IPAGothic", Value(saved, "FontName"));
		Assert.Equal(Color.Blue.ToArgb().ToString(), Value(saved, "StampColor"));
	}

	/*  大きさ／分割割合のダイアログに text を入れて OK (cancel なら キャンセル) */
	string SetInDialog(string menu, string box, string text, bool cancel = false)
	{
		// Returns what the box held when the dialog opened, so callers can check the value Form1
		// preloaded.
		string shown = null;
		Answer(f => {
			shown = f.Controls[box].Text;
			f.Controls[box].Text = text;
			((IButtonControl)(cancel ? f.CancelButton : f.AcceptButton)).PerformClick();
		});
		Click(menu);
		return shown;
	}

	[Fact]
	public void SetSize_RedrawsAtTheNewDiameter_AndIsSaved()
	{
		Start();
		Assert.Equal("80", SetInDialog("スタンプの大きさ", "textBoxDiameter", "100"));
		Assert.Equal("スタンプの大きさ", dialogText);
		Assert.Equal(new Size(100, 100), ((Bitmap)Field("bmp")).Size);
		Assert.Equal("100", Value(Exit(), "StampDiameter"));
	}

	[Fact]
	public void SetRatio_TakesTheNewRatio_AndIsSaved()
	{
		Start();
		// ToString on both sides keeps the decimal separator the same under any culture.
		Assert.Equal(0.25.ToString(), SetInDialog("スタンプの分割割合", "textBoxRatio", 0.4.ToString()));
		Assert.Equal("スタンプの分割割合", dialogText);
		Assert.Equal(0.4.ToString(), Value(Exit(), "StampRatio"));
	}

	[Fact]
	public void SizeAndRatio_TurnAwayValuesOutOfRangeTextAndCancel()
	{
		Start();
		// Zero, negative and non-numeric values must be rejected, and Cancel must discard a valid
		// value. Afterwards both settings still hold their defaults.
		foreach (string text in new[] { "0", "-5", "abc" }) SetInDialog("スタンプの大きさ", "textBoxDiameter", text);
		SetInDialog("スタンプの大きさ", "textBoxDiameter", "120", true);
		foreach (string text in new[] { "1", "0", "abc" }) SetInDialog("スタンプの分割割合", "textBoxRatio", text);
		SetInDialog("スタンプの分割割合", "textBoxRatio", 0.3.ToString(), true);
		Assert.Equal(80.0, Field("StampDiameter"));
		Assert.Equal(0.25, Field("StampRatio"));
	}

	[Fact]
	public void TopMost_TogglesAndIsSaved()
	{
		Start();
		Click("最前面に表示");
		Assert.True(Item("最前面に表示").Checked);
		Assert.True(form.TopMost);
		Assert.Equal("True", Value(Exit(), "TopMost"));
	}

	[Fact]
	public void About_ShowsTheVersionBox()
	{
		Start();
		Answer(f => ((IButtonControl)f.AcceptButton).PerformClick());
		Click("バージョン情報");
		Assert.Equal("ポン太 のバージョン情報", dialogText);
	}

	[Fact]
	public void Close_SavesStampsAndParameters_ThatTheNextStartReadsBack()
	{
		Start();
		((CheckBox)Box("checkBoxAutoTime")).Checked = false;
		Box("textBoxCenter").Text = "中";
		Click("スタンプを追加");
		Box("textBoxTop").Text = "二";
		Click("再描画");
		// The bottom text is typed after the last redraw, yet it is expected in the file, so the
		// save reads the boxes as they stand at exit.
		Box("textBoxBottom").Text = "三";
		Click("BMP");
		Exit();
		Assert.Equal(new[] { "山,中,田", "二,,三"}, File.ReadAllLines(StampCsv));

		// Exit already closed the form. The file contents passed below are read before Start's
		// Dispose deletes the files, and Start then writes them back.
		form = null;
		Start(File.ReadAllText(StampCsv), File.ReadAllText(ParameterXml));
		Assert.Equal(2, Field("StampMax"));
		Assert.Equal("中", Box("textBoxCenter").Text);
		Assert.False(((CheckBox)Box("checkBoxAutoTime")).Checked);
		Assert.True(Item("BMP").Checked);
	}

	[Fact]
	public void Exit_ClosesTheWindow()
	{
		Start();
		Click("終了");
		// Quitting is expected to dispose the window and still leave Stamp.csv on disk.
		Assert.True(form.IsDisposed);
		Assert.True(File.Exists(StampCsv));
	}
}
