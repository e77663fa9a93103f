/*
 * A fixed-size modal dialog with one text box for a stamp's split ratio. OK and Cancel are the
 * accept and cancel buttons, so Enter and Esc close it with the matching DialogResult. The caller
 * sets Ratio before showing it and reads it back afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ponta
{
	/// <summary>
	/// スタンプの分割割合を設定するダイアログです。
	/// </summary>
	public class FormSetRatio : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelRatio;
		private System.Windows.Forms.TextBox textBoxRatio;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public FormSetRatio()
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
			this.labelRatio = new System.Windows.Forms.Label();
			this.textBoxRatio = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelRatio
			// 
			this.labelRatio.Location = new System.Drawing.Point(8, 8);
			this.labelRatio.Name = "labelRatio";
			this.labelRatio.Size = new System.Drawing.Size(120, 16);
			this.labelRatio.TabIndex = 0;
			this.labelRatio.Text = "分割割合（0～1）";
			// 
			// textBoxRatio
			// 
			this.textBoxRatio.Location = new System.Drawing.Point(8, 32);
			this.textBoxRatio.Name = "textBoxRatio";
			this.textBoxRatio.Size = new System.Drawing.Size(120, 19);
			this.textBoxRatio.TabIndex = 1;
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
			// FormSetRatio
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(218, 71);
			this.Controls.Add(this.labelRatio);
			this.Controls.Add(this.textBoxRatio);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSetRatio";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "スタンプの分割割合";
			this.ResumeLayout(false);
		}
		#endregion

		/*==========================================================
		 * 分割割合のセット／ゲット
		 *==========================================================*/
		public double Ratio
		{
			get {
				double ratio;
				// 数値でなければ 0 になり、Form1 の確認 (0 より大きく 1 より小さい) ではねられる
				double.TryParse(textBoxRatio.Text, out ratio);
				return ratio;
			}
			set {
				// Both ToString here and TryParse in the getter use the current culture, so the
				// decimal separator is the same in both directions.
				textBoxRatio.Text = value.ToString();
			}
		}
	}
}
