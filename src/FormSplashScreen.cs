/*
 * Defines a borderless, topmost splash window, centred on screen and absent from the taskbar,
 * whose only content is a picture filling its 457 by 338 client area.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GameSnake.Properties;

namespace GameSnake
{
    public class FormSplashScreen : Form
    {
        PictureBox SnakeImage;
        private IContainer components = null;

        public FormSplashScreen() { InitializeComponent(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SnakeImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.SnakeImage)).BeginInit();
            this.SuspendLayout();
            // SnakeImage
            this.SnakeImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SnakeImage.Image = Resources.a_snake;
            this.SnakeImage.InitialImage = null;
            this.SnakeImage.Location = new System.Drawing.Point(0, 0);
            this.SnakeImage.Name = "SnakeImage";
            this.SnakeImage.Size = new System.Drawing.Size(457, 338);
            this.SnakeImage.TabIndex = 0;
            this.SnakeImage.TabStop = false;
            
            // FormSplashScreen
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(457, 338);
            this.ControlBox = false;
            this.Controls.Add(this.SnakeImage);
            this.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSplashScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Вас приветствует Змейка";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.SnakeImage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
