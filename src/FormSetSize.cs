/*
 * A fixed-size modal dialog with one text box for a stamp's diameter in pixels. OK and Cancel are
 * the accept and cancel buttons, so Enter and Esc close it with the matching DialogResult. The
 * caller sets Diameter before showing it and reads it back afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ponta
{
	/// <summary>
	/// スタンプの大きさ（直径）を設定するダイアログです。
	/// </summary>
	public class FormSetSize : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelDiameter;
		private System.Windows.Forms.TextBox textBoxDiameter;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public FormSetSize()
		{
			InitializeComponent();
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.labelDiameter = new System.Windows.Forms.Label();
			this.textBoxDiameter = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelDiameter
			// 
			this.labelDiameter.Location = new System.Drawing.Point(8, 8);
			this.labelDiameter.Name = "labelDiameter";
			this.labelDiameter.Size = new System.Drawing.Size(120, 16);
			this.labelDiameter.TabIndex = 0;
			this.labelDiameter.Text = "直径（ピクセル）";
			// 
			// textBoxDiameter
			// 
			this.textBoxDiameter.Location = new System.Drawing.Point(8, 32);
			this.textBoxDiameter.Name = "textBoxDiameter";
			this.textBoxDiameter.Size = new System.Drawing.Size(120, 19);
			this.textBoxDiameter.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(136, 8);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(136, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "キャンセル";
			// 
			// FormSetSize
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(218, 71);
			this.Controls.Add(this.labelDiameter);
			this.Controls.Add(this.textBoxDiameter);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSetSize";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "スタンプの大きさ";
			this.ResumeLayout(false);
		}
		#endregion

		/*==========================================================
		 * 直径のセット／ゲット
		 *==========================================================*/
		public int Diameter
		{
			get {
				int diameter;
				// 数値でなければ 0 になり、Form1 の確認 (> 0) ではねられる
				int.TryParse(textBoxDiameter.Text, out diameter);
				return diameter;
			}
			set {
				// The getter parses only whole numbers, so text such as "12.5" fails to parse and
				// reads back as 0.
				textBoxDiameter.Text = value.ToString();
			}
		}
	}
}
