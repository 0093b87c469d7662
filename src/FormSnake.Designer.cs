using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms; 
namespace GameSnake
{
    public class FormSnake : Form
    {
        public Label GameIsOver;
        private IContainer components = null;

        public FormSnake() { InitializeComponent(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSnake));
            this.GameIsOver = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // GameIsOver
            // 
            this.GameIsOver.BackColor = System.Drawing.Color.Yellow;
            this.GameIsOver.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.GameIsOver.Enabled = false;
            this.GameIsOver.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.GameIsOver.ForeColor = System.Drawing.Color.Red;
            this.GameIsOver.Location = new System.Drawing.Point(0, 583);
            this.GameIsOver.Name = "GameIsOver";
            this.GameIsOver.Size = new System.Drawing.Size(813, 35);
            this.GameIsOver.TabIndex = 1;
            this.GameIsOver.Text = "Игра окончена!";
            this.GameIsOver.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.GameIsOver.Visible = false;
            // 
            // FormSnake
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(813, 618);
            this.Controls.Add(this.GameIsOver);
            this.Cursor = System.Windows.Forms.Cursors.No;
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormSnake";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Змейка (<- налево; -> направо; пробел - старт/стоп; PageUp/Down - ускорение)";
            this.ResumeLayout(false);
    }
    }
}
