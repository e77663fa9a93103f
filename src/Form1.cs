/*
 * Keeps a list of round seals, each made of a top, centre and bottom text, and shows the current
 * one as a circle split into three parts by two horizontal lines. The three text boxes hold the
 * entry at IndexStamp. Most handlers that move to another stamp first store the boxes into the
 * Stamp array with GetText, change IndexStamp, load the new entry with SetText and call ReDraw.
 * ReDraw records the seal into the metafile mf and then renders it into the bitmap bmp, which the
 * picture box's Paint handler draws. Stamps and settings are read from files next to the
 * executable on Load and rewritten on Closed. Clicking the seal copies it to the clipboard as a
 * metafile or a bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;

namespace Ponta
{
	/// <summary>
	/// Form1 の概要の説明です。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/*=====================================================*/
		/*  定数の宣言                                       */
		/*=====================================================*/
		const string ParameterFile = "Parameter.xml";
		const string StampFile     = "Stamp.csv";
		/// <summary>
		/// Capacity of the Stamp array. Adding refuses to go beyond it, and ReadStamp stops there
		/// when the index runs past the array and throws.
		/// </summary>
		const int MAX_STAMP        = 256;
		const int DEFAULT_DIAMETER = 80; // デフォルトの三文判の直径
		/// <summary>
		/// Fraction of the diameter used as the height of the centre band, r = D × ratio; with the
		/// defaults that is 80 × 0.25 = 20 pixels.
		/// </summary>
		const double DEFAULT_RATIO = 0.25; // デフォルトの分割割合
		/// <summary>
		/// Also subtracted from the diameter when the circle and its chords are sized, so the
		/// 2-pixel stroke stays inside the D × D image.
		/// </summary>
		const int LINE_WIDTH       = 2; // 輪郭線などの太さ
		const string DEFAULT_STAMP_FONT_NAME = "ＭＳ Ｐゴシック";

		/*=====================================================*/
		/*  DStamp 構造体の定義                                */
		/*=====================================================*/
		private struct DStamp
		{
			public string Top;
			public string Center;
			public string Bottom;
		}

		/// <summary>
		/// Fixed-size storage; only entries 0 to StampMax − 1 are in use, and later slots may still
		/// hold text from deleted stamps.
		/// </summary>
		private DStamp[] Stamp = new DStamp[MAX_STAMP];

		/// <summary>
		/// Index of the stamp shown in the picture box and edited in the text boxes. The handlers
		/// keep it within 0 to StampMax − 1.
		/// </summary>
		private int IndexStamp;
		/// <summary>
		/// Number of stamps in use. It is at least 1 once ReadStamp has run, which the modulo
		/// arithmetic in the navigation handlers relies on.
		/// </summary>
		private int StampMax;
		/// <summary>
		/// The ratio dialog only accepts values strictly between 0 and 1.
		/// </summary>
		private double   StampRatio;
		/// <summary>
		/// Seal diameter in pixels, truncated to int for the metafile bounds and the bitmap size.
		/// </summary>
		private double   StampDiameter;
		/// <summary>
		/// Only the font name has an effect on the result: ReDraw measures the text with this font
		/// and scales the size by the measured height, so the base size cancels out.
		/// </summary>
		private Font     StampFont;
		private Color    StampColor;
		/// <summary>
		/// Rebuilt by every ReDraw and drawn by the Paint handler.
		/// </summary>
		private static Bitmap bmp = null;

		/// <summary>
		/// Vector image of the current seal. ReDraw disposes and replaces it on each call, and the
		/// metafile clipboard copy takes its handle.
		/// </summary>
		private Metafile mf;

		/*=====================================================*/
		/*　クリップボードに出力                               */
		/*=====================================================*/
		[DllImport("user32.dll")]
		private static extern bool OpenClipboard(IntPtr hWndNewOwner);

		// クリップボードを空にする
		[DllImport("user32.dll")]
		private static extern bool EmptyClipboard();

		// 使用する書式を指定しクリップボードに渡す
		[DllImport("user32.dll")]
		private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

		//クリップボードを閉じる
		[DllImport("user32.dll")]
		private static extern bool CloseClipboard();

		// メタファイルをコピー
		[DllImport("gdi32.dll")]
		private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

		// メタファイルを消す
		[DllImport("gdi32.dll")]
		private static extern bool DeleteEnhMetaFile(IntPtr hemf);

		private System.Windows.Forms.PictureBox pictureBoxStamp;
		private System.Windows.Forms.TextBox textBoxTop;
		private System.Windows.Forms.TextBox textBoxCenter;
		private System.Windows.Forms.TextBox textBoxBottom;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemSet;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemFileAdd;
		private System.Windows.Forms.MenuItem menuItemFileDel;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemFileFront;
		private System.Windows.Forms.MenuItem menuItemFileBack;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItemSetFont;
		private System.Windows.Forms.MenuItem menuItemSetColor;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItemSetExport;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItemView;
		private System.Windows.Forms.MenuItem menuItemViewRedraw;
		private System.Windows.Forms.MenuItem menuItemSetExportBMP;
		private System.Windows.Forms.MenuItem menuItemFileClip;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItemViewFront;
		private System.Windows.Forms.MenuItem menuItemViewBack;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItemSetSize;
		private System.Windows.Forms.MenuItem menuItemSetRatio;
		private System.Windows.Forms.MenuItem menuItemViewTopMost;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.ComboBox comboBoxTimeStyle;
		private System.Windows.Forms.CheckBox checkBoxAutoTime;
		private System.Windows.Forms.Button buttonReDraw;
		private System.Windows.Forms.MenuItem menuItemSetExportMF;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.pictureBoxStamp = new System.Windows.Forms.PictureBox();
			this.textBoxTop = new System.Windows.Forms.TextBox();
			this.textBoxCenter = new System.Windows.Forms.TextBox();
			this.textBoxBottom = new System.Windows.Forms.TextBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemFileClip = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemFileAdd = new System.Windows.Forms.MenuItem();
			this.menuItemFileDel = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemFileFront = new System.Windows.Forms.MenuItem();
			this.menuItemFileBack = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemViewRedraw = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItemViewFront = new System.Windows.Forms.MenuItem();
			this.menuItemViewBack = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItemViewTopMost = new System.Windows.Forms.MenuItem();
			this.menuItemSet = new System.Windows.Forms.MenuItem();
			this.menuItemSetFont = new System.Windows.Forms.MenuItem();
			this.menuItemSetColor = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemSetSize = new System.Windows.Forms.MenuItem();
			this.menuItemSetRatio = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemSetExport = new System.Windows.Forms.MenuItem();
			this.menuItemSetExportMF = new System.Windows.Forms.MenuItem();
			this.menuItemSetExportBMP = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.fontDialog1 = new System.Windows.Forms.FontDialog();
			this.comboBoxTimeStyle = new System.Windows.Forms.ComboBox();
			this.checkBoxAutoTime = new System.Windows.Forms.CheckBox();
			this.buttonReDraw = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBoxStamp
			// 
			this.pictureBoxStamp.BackColor = System.Drawing.Color.White;
			this.pictureBoxStamp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBoxStamp.Location = new System.Drawing.Point(8, 8);
			this.pictureBoxStamp.Name = "pictureBoxStamp";
			this.pictureBoxStamp.Size = new System.Drawing.Size(152, 152);
			this.pictureBoxStamp.TabIndex = 0;
			this.pictureBoxStamp.TabStop = false;
			this.pictureBoxStamp.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxStamp_Paint);
			this.pictureBoxStamp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxStamp_MouseDown);
			// 
			// textBoxTop
			// 
			this.textBoxTop.Location = new System.Drawing.Point(168, 8);
			this.textBoxTop.Name = "textBoxTop";
			this.textBoxTop.Size = new System.Drawing.Size(120, 19);
			this.textBoxTop.TabIndex = 0;
			this.textBoxTop.Text = "山";
			// 
			// textBoxCenter
			// 
			this.textBoxCenter.Location = new System.Drawing.Point(168, 32);
			this.textBoxCenter.Name = "textBoxCenter";
			this.textBoxCenter.Size = new System.Drawing.Size(120, 19);
			this.textBoxCenter.TabIndex = 1;
			this.textBoxCenter.Text = "01/01/01";
			// 
			// textBoxBottom
			// 
			this.textBoxBottom.Location = new System.Drawing.Point(168, 56);
			this.textBoxBottom.Name = "textBoxBottom";
			this.textBoxBottom.Size = new System.Drawing.Size(120, 19);
			this.textBoxBottom.TabIndex = 2;
			this.textBoxBottom.Text = "田";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemFile,
																					  this.menuItemView,
																					  this.menuItemSet,
																					  this.menuItemHelp});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemFileClip,
																						 this.menuItem5,
																						 this.menuItemFileAdd,
																						 this.menuItemFileDel,
																						 this.menuItem2,
																						 this.menuItemFileFront,
																						 this.menuItemFileBack,
																						 this.menuItem1,
																						 this.menuItemExit});
			this.menuItemFile.Text = "ファイル（&F）";
			// 
			// menuItemFileClip
			// 
			this.menuItemFileClip.Index = 0;
			this.menuItemFileClip.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItemFileClip.Text = "スタンプをクリップボードにコピー(&C)";
			this.menuItemFileClip.Click += new System.EventHandler(this.menuItemFileClip_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "-";
			// 
			// menuItemFileAdd
			// 
			this.menuItemFileAdd.Index = 2;
			this.menuItemFileAdd.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuItemFileAdd.Text = "スタンプを追加(&A)";
			this.menuItemFileAdd.Click += new System.EventHandler(this.menuItemFileAdd_Click);
			// 
			// menuItemFileDel
			// 
			this.menuItemFileDel.Index = 3;
			this.menuItemFileDel.Text = "スタンプを削除(&D)";
			this.menuItemFileDel.Click += new System.EventHandler(this.menuItemFileDel_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 4;
			this.menuItem2.Text = "-";
			// 
			// menuItemFileFront
			// 
			this.menuItemFileFront.Index = 5;
			this.menuItemFileFront.Text = "スタンプを前に移動(&F)";
			this.menuItemFileFront.Click += new System.EventHandler(this.menuItemFileFront_Click);
			// 
			// menuItemFileBack
			// 
			this.menuItemFileBack.Index = 6;
			this.menuItemFileBack.Text = "スタンプを後に移動(&B)";
			this.menuItemFileBack.Click += new System.EventHandler(this.menuItemFileBack_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 7;
			this.menuItem1.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 8;
			this.menuItemExit.Text = "終了(&X)";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemView
			// 
			this.menuItemView.Index = 1;
			this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemViewRedraw,
																						 this.menuItem6,
																						 this.menuItemViewFront,
																						 this.menuItemViewBack,
																						 this.menuItem7,
																						 this.menuItemViewTopMost});
			this.menuItemView.Text = "表示(&V)";
			// 
			// menuItemViewRedraw
			// 
			this.menuItemViewRedraw.Index = 0;
			this.menuItemViewRedraw.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuItemViewRedraw.Text = "再描画(&R)";
			this.menuItemViewRedraw.Click += new System.EventHandler(this.menuItemViewRedraw_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.Text = "-";
			// 
			// menuItemViewFront
			// 
			this.menuItemViewFront.Index = 2;
			this.menuItemViewFront.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.menuItemViewFront.Text = "前のスタンプを表示(&F)";
			this.menuItemViewFront.Click += new System.EventHandler(this.menuItemViewFront_Click);
			// 
			// menuItemViewBack
			// 
			this.menuItemViewBack.Index = 3;
			this.menuItemViewBack.Shortcut = System.Windows.Forms.Shortcut.F4;
			this.menuItemViewBack.Text = "後のスタンプを表示(&B)";
			this.menuItemViewBack.Click += new System.EventHandler(this.menuItemViewBack_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 4;
			this.menuItem7.Text = "-";
			// 
			// menuItemViewTopMost
			// 
			this.menuItemViewTopMost.Index = 5;
			this.menuItemViewTopMost.Text = "最前面に表示(&T)";
			this.menuItemViewTopMost.Click += new System.EventHandler(this.menuItemViewTopMost_Click);
			// 
			// menuItemSet
			// 
			this.menuItemSet.Index = 2;
			this.menuItemSet.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItemSetFont,
																						this.menuItemSetColor,
																						this.menuItem3,
																						this.menuItemSetSize,
																						this.menuItemSetRatio,
																						this.menuItem4,
																						this.menuItemSetExport});
			this.menuItemSet.Text = "設定(&S)";
			// 
			// menuItemSetFont
			// 
			this.menuItemSetFont.Index = 0;
			this.menuItemSetFont.Text = "フォント(&F)...";
			this.menuItemSetFont.Click += new System.EventHandler(this.menuItemSetFont_Click);
			// 
			// menuItemSetColor
			// 
			this.menuItemSetColor.Index = 1;
			this.menuItemSetColor.Text = "カラー(&C)...";
			this.menuItemSetColor.Click += new System.EventHandler(this.menuItemSetColor_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// menuItemSetSize
			// 
			this.menuItemSetSize.Index = 3;
			this.menuItemSetSize.Text = "スタンプの大きさ(&S)...";
			this.menuItemSetSize.Click += new System.EventHandler(this.menuItemSetSize_Click);
			// 
			// menuItemSetRatio
			// 
			this.menuItemSetRatio.Index = 4;
			this.menuItemSetRatio.Text = "スタンプの分割割合(&R)...";
			this.menuItemSetRatio.Click += new System.EventHandler(this.menuItemSetRatio_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 5;
			this.menuItem4.Text = "-";
			// 
			// menuItemSetExport
			// 
			this.menuItemSetExport.Index = 6;
			this.menuItemSetExport.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							   this.menuItemSetExportMF,
																							   this.menuItemSetExportBMP});
			this.menuItemSetExport.Text = "出力形式(&E)";
			// 
			// menuItemSetExportMF
			// 
			this.menuItemSetExportMF.Checked = true;
			this.menuItemSetExportMF.Index = 0;
			this.menuItemSetExportMF.Text = "メタファイル(&M)";
			this.menuItemSetExportMF.Click += new System.EventHandler(this.menuItemSetExportMF_Click);
			// 
			// menuItemSetExportBMP
			// 
			this.menuItemSetExportBMP.Index = 1;
			this.menuItemSetExportBMP.Text = "BMP(&B)";
			this.menuItemSetExportBMP.Click += new System.EventHandler(this.menuItemSetExportBMP_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 3;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemAbout});
			this.menuItemHelp.Text = "ヘルプ(&H)";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "バージョン情報(&A)...";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// comboBoxTimeStyle
			// 
			this.comboBoxTimeStyle.Items.AddRange(new object[] {
																   "\"\'\"yy.MM.dd",
																   "yy.MM.dd",
																   "yyyy.MM.dd",
																   "\"\'\"yy/MM/dd",
																   "yy/MM/dd",
																   "yyyy/MM/dd"});
			this.comboBoxTimeStyle.Location = new System.Drawing.Point(168, 104);
			this.comboBoxTimeStyle.Name = "comboBoxTimeStyle";
			this.comboBoxTimeStyle.Size = new System.Drawing.Size(120, 20);
			this.comboBoxTimeStyle.TabIndex = 4;
			this.comboBoxTimeStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxTimeStyle_SelectedIndexChanged);
			// 
			// checkBoxAutoTime
			// 
			this.checkBoxAutoTime.Checked = true;
			this.checkBoxAutoTime.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAutoTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxAutoTime.Location = new System.Drawing.Point(168, 80);
			this.checkBoxAutoTime.Name = "checkBoxAutoTime";
			this.checkBoxAutoTime.Size = new System.Drawing.Size(120, 24);
			this.checkBoxAutoTime.TabIndex = 3;
			this.checkBoxAutoTime.Text = "今日の日付を使用";
			this.checkBoxAutoTime.CheckedChanged += new System.EventHandler(this.checkBoxAutoTime_CheckedChanged);
			// 
			// buttonReDraw
			// 
			this.buttonReDraw.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonReDraw.Location = new System.Drawing.Point(168, 136);
			this.buttonReDraw.Name = "buttonReDraw";
			this.buttonReDraw.Size = new System.Drawing.Size(120, 23);
			this.buttonReDraw.TabIndex = 5;
			this.buttonReDraw.Text = "再描画";
			this.buttonReDraw.Click += new System.EventHandler(this.buttonReDraw_Click);
			// 
			// Form1
			// 
			this.AcceptButton = this.buttonReDraw;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(298, 171);
			this.Controls.Add(this.buttonReDraw);
			this.Controls.Add(this.comboBoxTimeStyle);
			this.Controls.Add(this.textBoxTop);
			this.Controls.Add(this.checkBoxAutoTime);
			this.Controls.Add(this.pictureBoxStamp);
			this.Controls.Add(this.textBoxCenter);
			this.Controls.Add(this.textBoxBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ポン太";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Closed += new System.EventHandler(this.Form1_Closed);
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(Form1_MouseWheel);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Visual styles are enabled before any control is created, so the controls set to
			// FlatStyle.System draw with them.
			Application.EnableVisualStyles();
			Application.DoEvents();
			Application.Run(new Form1());
		}

		/***********************************************************
		 * Form イベント
		 ***********************************************************/
		/*==========================================================
		 * ロード
		 *==========================================================*/
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Starts at 0 so that ReadStamp's fallback and the first displayed stamp both use slot
			// 0.
			IndexStamp = 0;

			/*----- スタンプ……などなど読み込んで描く -----*/
			ReadStamp();
			// Must follow ReadStamp. Setting comboBoxTimeStyle.SelectedIndex inside ReadParameter
			// raises SelectedIndexChanged, which runs GetText on the current slot and ReDraw, and
			// that ReDraw builds the first bmp that Paint needs.
			ReadParameter ();
		}

		/*----------------------------------------------------------
		 * スタンプ描き
		 *----------------------------------------------------------*/
		private void pictureBoxStamp_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Centres the bitmap in the picture box: for a 152-pixel box and an 80-pixel seal the
			// offset is (152 − 80) / 2 = 36 on each axis. A seal wider than the box gets a
			// negative offset and is clipped.
			e.Graphics.DrawImage (bmp,
					      (pictureBoxStamp.Width - bmp.Width) / 2,
					      (pictureBoxStamp.Height - bmp.Height) / 2);
		}

		/***********************************************************
		 * データファイル読み書き処理
		 ***********************************************************/
		private void WriteStamp()	// Stamp.csvに書き出す
		{
			int i;
			// Encoding.Default is the system's ANSI code page. ReadStamp uses the same encoding,
			// so the file is read back the way it was written.
			Encoding enc = Encoding.Default;

			// The false argument overwrites the file instead of appending, so the file holds only
			// the current list.
			StreamWriter sw = new StreamWriter(Application.StartupPath + "\\" + StampFile,
							   false, enc);

			for (i = 0; i < StampMax; i++) {
				// Fields are joined without quoting or escaping, which is why a comma inside a
				// field changes how ReadStamp splits the line.
				sw.WriteLine (Stamp[i].Top + "," + Stamp[i].Center + "," + Stamp[i].Bottom);
			}

			sw.Close();
		}

		private void ReadStamp()		//Stamp.csvから読み込む
		{
			// Declared outside the try so the count of lines parsed before any exception is still
			// known afterwards.
			int n = 0;
			StreamReader sr = null;

			try {
				string reads;
				Encoding enc = Encoding.Default;

				sr = new StreamReader(Application.StartupPath + "\\" + StampFile, enc);
				// Each line splits at its first two commas, and everything after the second comma
				// becomes Bottom. A line with fewer than two commas, or more than MAX_STAMP lines,
				// throws and ends the reading there. A comma inside Top or Center moves the split
				// when the file is read back.
				for (n = 0; (reads = sr.ReadLine()) != null; n++) {
					Stamp[n].Top = reads.Substring(0, reads.IndexOf(","));
					reads = reads.Substring(reads.IndexOf(",") + 1);
					Stamp[n].Center = reads.Substring(0, reads.IndexOf(","));
					reads = reads.Substring(reads.IndexOf(",") + 1);
					Stamp[n].Bottom = reads;
				}
			}
			catch (Exception) {
				// The stamps read before the failing line are kept.
			}
			finally {
				// WriteStamp rewrites the same file on close, so it must not stay open.
				if (sr != null) {
					sr.Close();
				}
			}

			// The text boxes show entry 0, which matches IndexStamp set to 0 in Form1_Load.
			if (n > 0) {
				StampMax = n;

				textBoxTop.Text = Stamp[0].Top;
				textBoxCenter.Text = Stamp[0].Center;
				textBoxBottom.Text = Stamp[0].Bottom;
			}
			else {
				// With no readable line, the list holds one stamp built from the designer's
				// default text box values.
				Stamp[IndexStamp].Top = textBoxTop.Text;
				Stamp[IndexStamp].Center = textBoxCenter.Text;
				Stamp[IndexStamp].Bottom = textBoxBottom.Text;
				StampMax = 1;
			}
		}

		private void WriteParameter()	//Parameter.xmlに書き出す
		{
			try {
				XmlDocument doc = new XmlDocument();
				// The root element is named after the file constant. ReadParameter looks children
				// up by tag name and never checks the root's name.
				XmlElement root = doc.CreateElement(ParameterFile);
				doc.AppendChild(root);

				XmlElement elem = doc.CreateElement("StampDiameter");
				// Double.ToString and Double.Parse both use the current culture, so the value
				// reads back as written on the same machine.
				elem.InnerText = StampDiameter.ToString();
				root.AppendChild(elem);

				elem = doc.CreateElement("StampRatio");
				elem.InnerText = StampRatio.ToString();
				root.AppendChild(elem);

				elem = doc.CreateElement("StampColor");
				// ToArgb packs alpha, red, green and blue into one int, which is negative for
				// opaque colours; for example, Color.Red gives −65536. Color.FromArgb restores it.
				elem.InnerText = StampColor.ToArgb().ToString();
				root.AppendChild(elem);

				elem = doc.CreateElement("FontName");
				// Only the name is stored. ReadParameter rebuilds the font at size 9 with the
				// regular style.
				elem.InnerText = StampFont.Name;
				root.AppendChild(elem);

				elem = doc.CreateElement("AutoTime");
				// Written as Boolean.ToString text; ReadParameter compares it against
				// true.ToString().
				elem.InnerText = checkBoxAutoTime.Checked.ToString();
				root.AppendChild(elem);

				elem = doc.CreateElement("TimeStyle");
				// Stores the index of the format, not the format string itself; this is −1 when
				// nothing is selected.
				elem.InnerText = comboBoxTimeStyle.SelectedIndex.ToString();
				root.AppendChild(elem);

				elem = doc.CreateElement("ExportStyle");
				// 0 means metafile and 1 means bitmap, the same codes ReadParameter's switch
				// expects.
				if (menuItemSetExportMF.Checked) {
					elem.InnerText = "0";
				}
				else {
					elem.InnerText = "1";
				}
				root.AppendChild(elem);

				elem = doc.CreateElement("TopMost");
				elem.InnerText = this.TopMost.ToString();
				root.AppendChild(elem);

				elem = doc.CreateElement("LocationX");
				elem.InnerText = this.Location.X.ToString();
				root.AppendChild(elem);

				elem = doc.CreateElement("LocationY");
				elem.InnerText = this.Location.Y.ToString();
				root.AppendChild(elem);

				doc.Save(Application.StartupPath + "\\" + ParameterFile);
			}
			catch (Exception ex) {
				// Errors are only shown, because this runs from Form1_Closed and the form is going
				// away anyway.
				MessageBox.Show(ex.Message);
			}
		}

		private void ReadParameter()	// Parameter.xmlを読み込む
		{
			try {
				XmlDocument doc = new XmlDocument();
				doc.Load(Application.StartupPath + "\\" + ParameterFile);

				XmlElement elem = doc.DocumentElement;

				// A missing element makes Item(0) return null, so reading InnerText throws and
				// control goes to the catch block with the defaults.
				StampDiameter = Double.Parse(elem.GetElementsByTagName("StampDiameter").Item(0).InnerText);

				StampRatio = Double.Parse(elem.GetElementsByTagName("StampRatio").Item(0).InnerText);

				StampColor = Color.FromArgb(int.Parse(elem.GetElementsByTagName("StampColor").Item(0).InnerText));

				string FontName = elem.GetElementsByTagName("FontName").Item(0).InnerText;
				// The size is fixed at 9 because ReDraw derives the drawn size from measurements
				// and not from this value.
				StampFont = new Font(FontName, 9);

				checkBoxAutoTime.Checked = (elem.GetElementsByTagName("AutoTime").Item(0).InnerText == true.ToString());

				comboBoxTimeStyle.SelectedIndex = int.Parse(elem.GetElementsByTagName("TimeStyle").Item(0).InnerText);

				int ExportStyle = int.Parse(elem.GetElementsByTagName("ExportStyle").Item(0).InnerText);
				// Any other value leaves the two check marks as they were, that is the designer's
				// default of metafile checked.
				switch (ExportStyle) {
				case 0 :
					menuItemSetExportMF.Checked = true;
					menuItemSetExportBMP.Checked = false;
					break;
				case 1 :
					menuItemSetExportMF.Checked = false;
					menuItemSetExportBMP.Checked = true;
					break;
				}

				this.TopMost = (elem.GetElementsByTagName("TopMost").Item(0).InnerText == true.ToString());
				menuItemViewTopMost.Checked = this.TopMost;

				int x = int.Parse(elem.GetElementsByTagName("LocationX").Item(0).InnerText);
				int y = int.Parse(elem.GetElementsByTagName("LocationY").Item(0).InnerText);
				this.Location = new Point(x, y);
			}
			catch (Exception) {
				// The defaults are assigned before SelectedIndex because setting SelectedIndex can
				// raise SelectedIndexChanged, whose ReDraw needs the diameter, ratio, colour and
				// font.
				StampDiameter = DEFAULT_DIAMETER;
				StampRatio = DEFAULT_RATIO;
				StampColor = Color.Red;
				StampFont = new Font(DEFAULT_STAMP_FONT_NAME, 9);
				// Any missing or unparsable element lands here. The diameter, ratio, colour, font and
				// date format then take these defaults. AutoTime, ExportStyle, TopMost and Location
				// keep the value read, or their current value when the failure came before them.
				comboBoxTimeStyle.SelectedIndex = 0;
			}
		}

		/***********************************************************
		 * 再描画
		 ***********************************************************/
		private void ReDraw()
		{
			// All three fonts start as the shared StampFont. Each text section replaces its own
			// font with a scaled copy and disposes only that copy.
			Font Ft = StampFont;
			Font Fc = StampFont;   // フォント
			Font Fb = StampFont;

			double D = StampDiameter;  // 大きさ

			/* 変数 */
			double r;  // 地模様半径
			double l;  // 地模様半弦長
			double h;  // 文字の高さ
			double w;  // 文字の幅
			double z;  // 換算長さ
			double s;  // 文字の倍率
			double k;  // 変数
			double m;  // 変数

			/* メタファイル作成用 */
			Graphics grf;
			IntPtr hdc;

			//-------------------------------------------------------------------------------
			// フォームのGraphicsオブジェクトを取得
			grf = this.CreateGraphics();
			hdc = grf.GetHdc();

			// 前のメタファイルを消す
			if (mf != null) {
				mf.Dispose();
			}

			// The metafile records into memory with the form's device context as reference,
			// bounded to D × D pixels. The context must be released before drawing into the
			// metafile.
			mf = new Metafile(new MemoryStream(),
					  hdc,
					  new Rectangle(0, 0, (int)StampDiameter, (int)StampDiameter),
					  MetafileFrameUnit.Pixel);

			// bmpを作っておかないとGraphics.FromImageが失敗する
			bmp = new Bitmap ((int)StampDiameter, (int)StampDiameter);
			grf.ReleaseHdc(hdc);
			grf.Dispose();
			// From here on, all drawing is recorded into mf rather than into the bitmap.
			grf = Graphics.FromImage(mf);

			grf.SmoothingMode = SmoothingMode.AntiAlias;
			grf.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

			Pen Pr = new Pen(StampColor, LINE_WIDTH);      // ペン
			Brush br = new SolidBrush(StampColor);  // ブラシ

			/* フォーマットの設定 */
			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			sf.Alignment = StringAlignment.Center;

			/* 背景を塗りつぶす */
			grf.Clear(Color.White);

			/*-----------------------------------------------------------------------*/
			/* 縁の２重丸と中の線 */
			/*-----------------------------------------------------------------------*/
			r = (float)(D * StampRatio);
			z = (float)Math.Sqrt((D - LINE_WIDTH) * (D - LINE_WIDTH) - r * r);

			// The circle starts at (1,1) and is 77 pixels wide, so the 2-pixel pen stays within
			// the 80-pixel image.
			grf.DrawEllipse(Pr,
					1,
					1,
					(float)(D - LINE_WIDTH - 1),
					(float)(D - LINE_WIDTH -1));

			grf.DrawLine(Pr,
					 (float)(D - z) / 2,
					 (float)(D - r) / 2,
					 (float)(D + z) / 2 - 1,
					 (float)(D - r) / 2);

			grf.DrawLine(Pr,
					 (float)(D - z) / 2,
					 (float)(D + r) / 2,
					 (float)(D + z) / 2 - 1,
					 (float)(D + r) / 2);

			/*-----------------------------------------------------------------------*/
			/* 真ん中の文字 */
			/*-----------------------------------------------------------------------*/
			if (Stamp[IndexStamp].Center != "")
			{
				h = grf.MeasureString(Stamp[IndexStamp].Center, StampFont).Height;
				w = grf.MeasureString(Stamp[IndexStamp].Center, StampFont).Width;

				// The height of a box with the text's width-to-height ratio whose diagonal equals
				// D, so that the box fits inside the circle. s takes the smaller of that height
				// and the band height r. For example, with w/h = 4, z = 80 / √17 ≈ 19.4, which is
				// below r = 20, so z sets the scale.
				z = D / Math.Sqrt(1 + w / h * (w / h));    // 文字の頭と地模様の頭が重ならない斜めの長さ
				if (z < r) {
					s = z / h;
				}
				else {
					s = r / h;
				}
				// Scaling the font size by s makes the text about z pixels tall, and the factor
				// 0.9 leaves a 10% margin. The text is centred in the full D × D square, which
				// puts it in the middle band.
				Fc = new Font(StampFont.Name, (float) (StampFont.Size * s * 0.9));
				RectangleF rectC = new RectangleF(0 , 0 , (float) D , (float) D);

				grf.DrawString(Stamp[IndexStamp].Center, Fc, br, rectC, sf);
				Fc.Dispose();
			}

			/*-----------------------------------------------------------------------*/
			/* 地模様の文字 top */
			/*-----------------------------------------------------------------------*/
			if (Stamp[IndexStamp].Top != "")
			{
				h = grf.MeasureString(Stamp[IndexStamp].Top, StampFont).Height;
				w = grf.MeasureString(Stamp[IndexStamp].Top, StampFont).Width;

				/* h^2 x^2 - w^2 (x^2-l^2) = 4 r^2 h^2 の解の公式から */
				k = w / (2 * h) * (w / (2 * h)) + 1;
				l = r;  // 地模様半弦長
				m = (r + D) * (r - D) / 4;
				z = (-l + Math.Sqrt(l * l - 4 * k * m)) / (2 * k);
				s = z / h;
				Ft = new Font(StampFont.Name, (float)(StampFont.Size * s * 0.9));
				// The box ends exactly at the upper line at y = (D − r)/2 and extends z pixels
				// upward; in the example that is from y ≈ 2.4 to 30.
				RectangleF rectT = new RectangleF(0, (float)((D - r) / 2 - z), (float)D , (float)z);

				grf.DrawString(Stamp[IndexStamp].Top , Ft , br , rectT , sf);
				Ft.Dispose();
			}

			/*-----------------------------------------------------------------------*/
			/* 地模様の文字 bottom */
			/*-----------------------------------------------------------------------*/
			if (Stamp[IndexStamp].Bottom != "")
			{
				h = grf.MeasureString(Stamp[IndexStamp].Bottom, StampFont).Height;
				w = grf.MeasureString(Stamp[IndexStamp].Bottom, StampFont).Width;

				/* h^2 x^2 - w^2 (x^2-l^2) = 4 r^2 h^2 の解の公式から */
				k = w / (2 * h) * (w / (2 * h)) + 1;
				l = r;  // 地模様半弦長
				m = (r + D) * (r - D) / 4;
				z = (-l + Math.Sqrt(l * l - 4 * k * m)) / (2 * k);
				s = z / h;
				Fb = new Font(StampFont.Name, (float) (StampFont.Size * s * 0.9));
				// Mirrors the top text: the box starts at the lower line at y = (D + r)/2 and
				// extends z pixels downward.
				RectangleF rectB = new RectangleF(0 , (float)((D + r) / 2), (float) D, (float) z);

				grf.DrawString(Stamp[IndexStamp].Bottom , Fb , br , rectB , sf);
				Fb.Dispose();

			}

			Pr.Dispose();
			br.Dispose();
			sf.Dispose();
			// Disposing the Graphics ends the recording. Only after that can mf be played back
			// into the bitmap.
			grf.Dispose();
			grf = Graphics.FromImage(bmp);
			grf.DrawImage(mf, 0, 0, (int)StampDiameter, (int)StampDiameter);
			grf.Dispose();
			// Refresh makes the picture box repaint at once with the new bitmap.
			pictureBoxStamp.Refresh();
		}

		private void menuItemViewRedraw_Click(object sender, System.EventArgs e)
		{
			// Stores the text boxes first, because ReDraw draws from the Stamp array and not from
			// the boxes. With the automatic date on, the centre box is refreshed to match the date
			// GetText has just stored.
			GetText(IndexStamp);

			if (checkBoxAutoTime.Checked) {
				textBoxCenter.Text = DateTime.Now.ToString(comboBoxTimeStyle.Text);
			}

			ReDraw();
		}

		/*=====================================================
		 * About 文字
		 *=====================================================*/
		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("ポン太 " +
					Application.ProductVersion +
					" Copyright (C) 2007 Sample Author",
					"ポン太 のバージョン情報",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
		}

		/*==========================================================
		 * セット／ゲット
		 *==========================================================*/
		/*  テキストボックスへセットする */
		private void SetText(int Index)
		{
			textBoxTop.Text = Stamp[Index].Top;

			if (checkBoxAutoTime.Checked) {
				textBoxCenter.Text = DateTime.Now.ToString(comboBoxTimeStyle.Text);
			}
			else {
				textBoxCenter.Text = Stamp[Index].Center;
			}

			textBoxBottom.Text = Stamp[Index].Bottom;
		}

		/* テキストボックスからゲットする */
		private void GetText(int Index)
		{
			Stamp[Index].Top = textBoxTop.Text;

			if (checkBoxAutoTime.Checked) {
				Stamp[Index].Center = DateTime.Now.ToString(comboBoxTimeStyle.Text);
			}
			else {
				Stamp[Index].Center = textBoxCenter.Text;
			}

			Stamp[Index].Bottom = textBoxBottom.Text;
		}

		private void menuItemFileAdd_Click(object sender, System.EventArgs e)
		{
			// Saves the current edits, then appends an empty entry at the end and makes it
			// current.
			if (StampMax < MAX_STAMP) {
				GetText(IndexStamp);
				StampMax++;
				IndexStamp = StampMax - 1;
				Stamp[IndexStamp].Top = "";
				Stamp[IndexStamp].Center = "";
				Stamp[IndexStamp].Bottom = "";
				SetText(IndexStamp);
				ReDraw();
			}
			else {
				MessageBox.Show("これ以上増やせません。",
						"Error",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
			}
		}

		private void menuItemFileDel_Click(object sender, System.EventArgs e)
		{
			// Removes the current entry by shifting every later entry down one place. The text
			// boxes are not stored first, since the entry is being discarded. With only one stamp,
			// that stamp is blanked instead and the count stays at 1.
			if (StampMax > 1) {
				StampMax--;
				for (int i = IndexStamp ; i < StampMax ; i++){
					Stamp[i].Top = Stamp[i + 1].Top;
					Stamp[i].Center = Stamp[i + 1].Center;
					Stamp[i].Bottom = Stamp[i + 1].Bottom;
				}
			}
			else {
				Stamp[0].Top = "";
				Stamp[0].Center = "";
				Stamp[0].Bottom = "";
			}

			// Wraps when the last entry was deleted: deleting index 2 of 3 leaves 2 stamps, and 2
			// % 2 = 0 goes back to the first.
			IndexStamp %= StampMax;
			SetText(IndexStamp);
			ReDraw();
		}

		private void menuItemViewFront_Click(object sender, System.EventArgs e)
		{
			GetText(IndexStamp);
			// StampMax is added before subtracting so the left operand of % never goes negative.
			// From index 0 of 3 stamps, (0 + 3 − 1) % 3 = 2, the last entry.
			IndexStamp = (IndexStamp + StampMax - 1) % StampMax;
			SetText(IndexStamp);
			ReDraw();
		}

		private void menuItemViewBack_Click(object sender, System.EventArgs e)
		{
			GetText(IndexStamp);
			// From the last index 2 of 3 stamps, (2 + 3 + 1) % 3 = 0 wraps to the first.
			IndexStamp = (IndexStamp + StampMax + 1) % StampMax;
			SetText(IndexStamp);
			ReDraw();
		}

		/// <summary>
		/// Swaps the current entry with the one before it, wrapping from the first to the last, and
		/// moves IndexStamp with it. The text boxes still describe the same stamp, so no store,
		/// reload or redraw is needed. With a single stamp, a equals b and nothing changes.
		/// </summary>
		private void menuItemFileFront_Click(object sender, System.EventArgs e)
		{
			string Swap;

			int a = IndexStamp;
			int b = (IndexStamp + StampMax - 1) % StampMax;

			Swap = Stamp[a].Top;
			Stamp[a].Top = Stamp[b].Top;
			Stamp[b].Top = Swap;

			Swap = Stamp[a].Center;
			Stamp[a].Center = Stamp[b].Center;
			Stamp[b].Center = Swap;

			Swap = Stamp[a].Bottom;
			Stamp[a].Bottom = Stamp[b].Bottom;
			Stamp[b].Bottom = Swap;

			IndexStamp = b;
		}

		/// <summary>
		/// Same as moving forward, but swaps with the next entry and wraps from the last to the
		/// first.
		/// </summary>
		private void menuItemFileBack_Click(object sender, System.EventArgs e)
		{
			string Swap;

			int a = IndexStamp;
			int b = (IndexStamp + StampMax + 1) % StampMax;

			Swap = Stamp[a].Top;
			Stamp[a].Top = Stamp[b].Top;
			Stamp[b].Top = Swap;

			Swap = Stamp[a].Center;
			Stamp[a].Center = Stamp[b].Center;
			Stamp[b].Center = Swap;

			Swap = Stamp[a].Bottom;
			Stamp[a].Bottom = Stamp[b].Bottom;
			Stamp[b].Bottom = Swap;

			IndexStamp = b;
		}

		/*======================================================
		 * FONT Change
		 *======================================================*/
		private void menuItemSetFont_Click(object sender, System.EventArgs e)
		{
			if (fontDialog1.ShowDialog() == DialogResult.OK )
			{
				// Only the font name is taken from the dialog; the size and style of the current
				// font are kept.
				StampFont = new Font(fontDialog1.Font.Name,
							 StampFont.Size,
							 StampFont.Style);
				ReDraw();
			}
		}

		/*======================================================
		 * ForeColor Change
		 *======================================================*/
		private void menuItemSetColor_Click(object sender, System.EventArgs e)
		{
			if (colorDialog1.ShowDialog() == DialogResult.OK )
			{
				StampColor = colorDialog1.Color;
				ReDraw();
			}
		}

		private void menuItemSetSize_Click(object sender, System.EventArgs e)
		{
			FormSetSize f = new FormSetSize();
			f.TopMost = this.TopMost;
			f.Diameter = (int)StampDiameter;

			DialogResult result = f.ShowDialog();
			// Non-positive diameters are ignored and the old size is kept.
			if ((result == DialogResult.OK) && (f.Diameter > 0)) {
				StampDiameter = f.Diameter;
				ReDraw();
			}
		}

		private void menuItemSetRatio_Click(object sender, System.EventArgs e)
		{
			FormSetRatio f = new FormSetRatio();
			f.TopMost = this.TopMost;
			f.Ratio = StampRatio;

			DialogResult result = f.ShowDialog();
			// The new ratio is applied only when it lies strictly between 0 and 1; otherwise the
			// old ratio stays.
			if ((result == DialogResult.OK) &&
				(f.Ratio > 0) && (f.Ratio < 1)) {
				StampRatio = f.Ratio;
				ReDraw();
			}
		}

		private void menuItemFileClip_Click(object sender, System.EventArgs e)
		{
			if (menuItemSetExportMF.Checked) {
				PutEnhMetafileOnClipboard(this.Handle, mf);
				// The clipboard routine deletes the handle obtained from mf, which leaves mf
				// unusable, so the seal is redrawn to build a new metafile.
				ReDraw();
			}
			else {
				// The true argument keeps the bitmap on the clipboard after the application exits.
				Clipboard.SetDataObject(bmp, true);
			}
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview lets the form see these keys even while a text box has focus. PageUp and
			// PageDown reuse the menu items, so they behave like F3 and F4.
			switch (e.KeyCode) {
			case Keys.PageUp:
				menuItemViewFront.PerformClick ();
				break;
			case Keys.PageDown:
				menuItemViewBack.PerformClick ();
				break;
			default:
				return;
			}
		}

		/**************************************************
		* メタファイルをクリップボードにおくルーチン
		**************************************************/
		public bool PutEnhMetafileOnClipboard (IntPtr hWnd, Metafile mf)
		{
			bool bResult = false;

			// ハンドル取得
			IntPtr hEMF;
			IntPtr hEMF2;

			// Once this handle has been taken, the Metafile object can no longer be used for
			// drawing.
			hEMF  = mf.GetHenhmetafile();

			if (!hEMF.Equals(IntPtr.Zero)) {
				// コピーする
				hEMF2 = CopyEnhMetaFile(hEMF, IntPtr.Zero);
				if (!hEMF2.Equals(IntPtr.Zero)) {
					// クリップボードを開く
					if ( OpenClipboard (hWnd)) {
						//クリップボードを空にする
						if (EmptyClipboard()) {
							// クリップボードに貼る
							IntPtr hRes = SetClipboardData (14, hEMF2);
							bResult = hRes.Equals (hEMF2);
							// クリップボードを閉じる
							CloseClipboard ();
						}
					}
				}
				// The handle taken from mf is deleted whatever happened afterwards; only the copy
				// is handed to the clipboard.
				DeleteEnhMetaFile(hEMF);
			}
			return bResult;
		}

		private void Form1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Scrolling up shows the previous stamp, and scrolling down, or a zero delta, shows
			// the next one.
			if (e.Delta > 0) {
				menuItemViewFront.PerformClick ();
			}
			else {
				menuItemViewBack.PerformClick ();
			}
		}

		private void menuItemViewTopMost_Click(object sender, System.EventArgs e)
		{
			menuItemViewTopMost.Checked = !menuItemViewTopMost.Checked;
			this.TopMost = menuItemViewTopMost.Checked;
		}

		private void pictureBoxStamp_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Any mouse button on the seal copies it, using the export format currently checked.
			menuItemFileClip.PerformClick();
		}

		private void checkBoxAutoTime_CheckedChanged(object sender, System.EventArgs e)
		{
			// The format list is usable only while the automatic date is on. GetText runs after
			// the checkbox has changed, so turning it off stores the date already shown in the
			// centre box as that entry's centre text.
			comboBoxTimeStyle.Enabled = checkBoxAutoTime.Checked;

			GetText(IndexStamp);

			if (checkBoxAutoTime.Checked) {
				textBoxCenter.Text = DateTime.Now.ToString(comboBoxTimeStyle.Text);
			}

			ReDraw();
		}

		private void comboBoxTimeStyle_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Stores the current entry with the newly chosen format before refreshing the centre
			// box and redrawing.
			GetText(IndexStamp);

			if (checkBoxAutoTime.Checked) {
				textBoxCenter.Text = DateTime.Now.ToString(comboBoxTimeStyle.Text);
			}

			ReDraw();
		}

		private void buttonReDraw_Click(object sender, System.EventArgs e)
		{
			// This button is the form's AcceptButton, so pressing Enter in a text box takes the
			// same path as F2.
			menuItemViewRedraw.PerformClick();
		}

		private void menuItemSetExportMF_Click(object sender, System.EventArgs e)
		{
			// The two export items act as a pair of options. The choice only affects clipboard
			// copying and the ExportStyle value that is saved.
			menuItemSetExportMF.Checked = true;
			menuItemSetExportBMP.Checked = false;
		}

		private void menuItemSetExportBMP_Click(object sender, System.EventArgs e)
		{
			menuItemSetExportMF.Checked = false;
			menuItemSetExportBMP.Checked = true;
		}

		private void Form1_Closed(object sender, System.EventArgs e)
		{
			// Both files are rewritten on every close. Stamp.csv holds exactly StampMax lines.
			// The current stamp's edits are taken from the text boxes first.
			GetText(IndexStamp);
			WriteStamp();
			WriteParameter();
		}
	}
}
