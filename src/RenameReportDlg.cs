using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dundas.Olap.Manager;

namespace Dundas.Olap.WinUIControls
{
    /// <summary>
    /// A dialog to rename a report.
    /// </summary>
    public class RenameReportDlg : Form
    {
        /// <summary>
        /// Constructs a new instance of a <see cref="RenameReportDlg"/>.
        /// </summary>
        public RenameReportDlg()
        {
            InitializeComponent();
        }

        #region IDisposable Members


        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Form"></see> and optionally releases the managed resources. 
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources. </param>
        protected override void Dispose(bool disposing)
        {
            // components is never created in InitializeComponent, so it may be null here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private IContainer components;

        /// <summary>
        /// Used to edit the report name.
        /// </summary>
        private TextBox renameReportTextBox;

        /// <summary>
        /// The OK button.
        /// </summary>
        private Button okBtn;

        /// <summary>
        /// The cancel button.
        /// </summary>
        private Button cancelBtn;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.renameReportTextBox = new System.Windows.Forms.TextBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // renameReportTextBox
            // 
            this.renameReportTextBox.Location = new System.Drawing.Point(13, 13);
            this.renameReportTextBox.Name = StringDecoder.Decode("ᓝᓎᓡᓝᒫᓘᓡᒻᓎᓙᓘᓛᓝᒷᓊᓖᓎ");
            this.renameReportTextBox.Size = new System.Drawing.Size(374, 20);
            this.renameReportTextBox.TabIndex = 0;
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(227, 44);
            this.okBtn.Name = StringDecoder.Decode("ᓋᓞᓝᓝᓘᓗᒸᒴ");
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.TabIndex = 1;
            this.okBtn.Text = StringDecoder.Decode("ᒏᒸᒴ");
            this.okBtn.UseVisualStyleBackColor = true;
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(309, 44);
            this.cancelBtn.Name = StringDecoder.Decode("ᓋᓞᓝᓝᓘᓗᒬᓊᓗᓌᓎᓕ");
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 2;
            this.cancelBtn.Text = StringDecoder.Decode("ᒏᒬᓊᓗᓌᓎᓕ");
            this.cancelBtn.UseVisualStyleBackColor = true;
            // 
            // RenameReportDlg
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(399, 75);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.renameReportTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringDecoder.Decode("ᒻᓎᓗᓊᓖᓎᒻᓎᓙᓘᓛᓝᒭᓕᓐ");
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = StringDecoder.Decode("ᒻᓎᓗᓊᓖᓎᒉᒸᓕᓊᓙᒉᒻᓎᓙᓘᓛᓝ");
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Rename the given report
        /// </summary>
        /// <param name="report">The report to rename.</param>
        /// <returns><c>true</c> if the <paramref name="report"/> was renamed; <c>false</c> otherwise.</returns>
        static internal bool RenameReport(OlapReport report)
        {
            // A form shown with ShowDialog is not disposed when it closes; the using block
            // disposes it.
            using (RenameReportDlg dlg = new RenameReportDlg())
            {
                dlg.renameReportTextBox.Text = report.Name;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The name changes only on OK, and the text is taken exactly as typed.
                    report.Name = dlg.renameReportTextBox.Text;
                    return true;
                }
            }
            // Cancel or closing the window leaves the report's name unchanged.
            return false;
        }
    }
}
