/*
 * Defines a small topmost window with a fixed border and no control box whose one centred blue
 * label shows the score; the label is public so code outside the form can set its text.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GameSnake
{
    public class FormScore : Form
    {
        public Label Score;
        private IContainer components = null;

        public FormScore()
        {
            InitializeComponent();
            // Under Mono the caption that Text brings back after ControlBox=false is taken from the
            // client area, which leaves 17 pixels for Score; the designed client size is restored.
            ClientSize = new Size(157, 43);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Score = new System.Windows.Forms.Label();
            this.SuspendLayout();
            
            this.Score.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)| System.Windows.Forms.AnchorStyles.Left)| System.Windows.Forms.AnchorStyles.Right)));
            this.Score.BackColor = Color.Transparent;
            this.Score.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Score.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.Score.ForeColor = Color.Blue;
            this.Score.Location = new System.Drawing.Point(2, 9);
            this.Score.Name = "Score";
            this.Score.Size = new System.Drawing.Size(155, 35);
            this.Score.TabIndex = 1;
            this.Score.Text = "snake length";
            this.Score.TextAlign = System.Drawing.ContentAlignment.TopCenter;


            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(157, 43);
            this.ControlBox = false;
            this.Controls.Add(this.Score);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormScore";
            this.Text = "Счет";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
