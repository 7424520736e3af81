/*
 * A small status display with a picture and a colored label. ShowStatus sets the image and color
 * from a pass/fail flag, then copies the message into the label and its tooltip. ResetStatus
 * clears the display.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Project.UserControls
{
    public class UserControl_CheckResult : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label resultLabel;
        private System.Windows.Forms.PictureBox resultPicture;
        private System.Windows.Forms.ToolTip resultToolTip;
        public UserControl_CheckResult()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears only the image and text; ForeColor keeps its last value until the next ShowStatus
        /// call sets it.
        /// </summary>
        internal void ResetStatus()
        {
            resultPicture.Image = null;
            resultLabel.Text = "";
        }

        /// <summary>
        /// Example: ShowStatus(false, "x") shows the "dialog_error1" bitmap with red text "x".
        /// </summary>
        internal void ShowStatus(bool isOk, string message)
        {
            if (isOk)
            {
                resultPicture.Image = Properties.Resources.CheckSucceededImage;
                resultLabel.ForeColor = Color.Green;
            }
            else
            {
                resultPicture.Image = Properties.Resources.CheckFailedImage;
                resultLabel.ForeColor = Color.Red;
            }
            resultLabel.Text = message;
            // The label uses AutoEllipsis, so the tooltip is where a truncated message can be read
            // in full.
            resultToolTip.SetToolTip(resultLabel, resultLabel.Text);
        }

        /// <summary>
        /// components owns the ToolTip, so disposing it releases the tooltip along with the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the layout stored in this control's own resources, under the keys set below,
        /// between SuspendLayout and ResumeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources;
            resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControl_CheckResult));
            this.resultLabel = new System.Windows.Forms.Label();
            this.resultPicture = new System.Windows.Forms.PictureBox();
            this.resultToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.resultPicture)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this.resultLabel, "ucCheckResult_lbl");
            this.resultLabel.AutoEllipsis = true;
            this.resultLabel.Name = "ucCheckResult_lbl";
            resources.ApplyResources(this.resultPicture, "ucCheckResult_pb");
            this.resultPicture.Name = "ucCheckResult_pb";
            this.resultPicture.TabStop = false;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.resultLabel);
            this.Controls.Add(this.resultPicture);
            this.Name = "ucCheckResult";
            ((System.ComponentModel.ISupportInitialize)(this.resultPicture)).EndInit();
            this.ResumeLayout(false);
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
