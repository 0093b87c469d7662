/*
 * Draws the model on the game form and keeps the score window beside it. Paint redraws everything
 * from model state; between paints, model events raised on the model thread post small drawings to
 * the UI thread with BeginInvoke: the new head and neck, the erased tail, and swapped food. The
 * constructor sizes the form so one model unit is scale pixels, and formClosed stops posting once
 * the form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace GameSnake
{
    class View : IDisposable
    {
        private readonly Model model;
        private readonly FormSnake form;
        private readonly int scale;
        private readonly Brush hideBrush;
        private readonly Bitmap foodImage;
        private readonly FormScore formScore = new();
        private readonly int halfSize = 4;
        private readonly Brush snakeBrush = Brushes.Blue;
        private readonly Brush headBrush = Brushes.Yellow;
        private bool formClosed = false;

        public View(Model m, FormSnake f)
        {
            model = m; form = f;
            // Pixels per model unit: a 618-pixel client height over a height of 1 gives 618.
            scale = (int)(form.ClientSize.Height / model.Height);
            // подгоняем размер формы под параметры модели
            int borderSize = form.Width - form.ClientSize.Width;
            // Equal minimum, maximum and size fix the window, sized to hold about scale × Width by
            // scale × Height client pixels.
            form.MinimumSize = form.MaximumSize = form.Size = new Size((int)(scale * model.Width) + borderSize, (int)(scale * model.Height) + SystemInformation.CaptionHeight + borderSize);
            hideBrush = new SolidBrush(form.BackColor);
            int s = halfSize << 2;
            foodImage = new Bitmap(Properties.Resources.apple, new Size(s, s));
            model.Movement += modelMovementHandler;
            model.DinnerIsServed += modelDinnerIsServedHandler;
            model.GameIsOver += modelGameOverHandler;
            form.Load += formLoadHandler;
            form.Paint += formPaintHandler;
            form.FormClosed += formDisposedHandler;
            form.Disposed += formDisposedHandler;
        }
        private void formLoadHandler(object? sender, EventArgs e) => ShowScore();
        private void ShowScore()
        {
            formScore.Show();
            // b and b1 are half of each window's border width, rounded up; the windows share a top
            // and the score window starts at the game window's right edge less b and b1.
            int b = (form.Width - form.ClientSize.Width + 1) / 2, b1 = (formScore.Width - formScore.ClientSize.Width + 1) / 2;
            formScore.Top = form.Top; formScore.Left = form.Left + form.Width - b - b1;
        }
        private void formDisposedHandler(object? sender, EventArgs e) => formClosed = true;
        private void DrawSnakeBody(Graphics g, Brush b, Point p, int hs = 0)
        {
            // Circle of diameter 2 × hs centred on the scaled point; hs 0 means the default 4, an
            // 8-pixel dot.
            if (hs == 0) hs = halfSize; var s = hs << 1; g.FillEllipse(b, p.ScaleX(scale) - hs, p.ScaleY(scale) - hs, s, s);
        }
        private void DrawSnakeHead(Graphics g, Brush b, Brush bh, Point p)
        {
            // A body dot with an inner dot in bh of radius 2 (4 × 0.7 truncated).
            DrawSnakeBody(g, b, p); if (b != bh) DrawSnakeBody(g, bh, p, (int)(halfSize * 0.7));
        }
        private void DrawFood(Graphics g, Point p, bool show = true)
        {
            if (p == null) return;
            // 16 × 16 square centred on the food: top-left 8 pixels up and left of the scaled
            // point.
            int s = halfSize << 1, s1 = s << 1, x = p.ScaleX(scale) - s, y = p.ScaleY(scale) - s;
            if (show) g.DrawImage(foodImage, x, y); else g.FillRectangle(hideBrush, x, y, s1, s1);
        }
        private void formPaintHandler(object? sender, PaintEventArgs e)
        {
            // The mutex is held for the whole loop, so the model thread waits until the body is
            // drawn.
            foreach (var point in model.EnumerateSnakePoints()) DrawSnakeBody(e.Graphics, snakeBrush, point);
            DrawSnakeHead(e.Graphics, snakeBrush, headBrush, model.SnakeHeadPoint);
            DrawFood(e.Graphics, model.FoodPoint!);
            UpdateScore();
        }
        private void modelDinnerIsServedHandler(Point? oldFoodPoint)
        {
            if (formClosed) return;
            // Read now on the model thread, so the posted drawing uses this tick's food.
            Point? newFoodPoint = model.FoodPoint;
            // DinnerIsServed is raised while the model holds its lock. A synchronous Invoke would
            // deadlock if Paint were waiting on that lock. BeginInvoke throws once the form's
            // handle is gone; that is treated as closed.
            try
            {
                form?.BeginInvoke(new Action(() =>
                {
                    if (formClosed) return;
                    using var g = form.CreateGraphics();
                    DrawFood(g, oldFoodPoint!, false);
                    DrawFood(g, newFoodPoint!);
                }));
            }
            catch { formClosed = true; }
        }
        private void modelMovementHandler(Point? remPoint)
        {
            if (formClosed) return;
            var (head, headNext, tail) = model.Snake3Point;
            try
            {
                form?.BeginInvoke(new Action(() =>
                {
                    if (formClosed) return;
                    using var g = form.CreateGraphics();
                    // Repainting the neck in body colour covers the previous head's inner dot.
                    DrawSnakeBody(g, snakeBrush, headNext);
                    DrawSnakeHead(g, snakeBrush, headBrush, head);
                    if (remPoint != null)
                    {
                        // Erasing the old tail dot can clip the new tail, so it is redrawn.
                        DrawSnakeBody(g, hideBrush, remPoint); DrawSnakeBody(g, snakeBrush, tail);
                    }
                }));
            }
            catch { formClosed = true; }
            if (remPoint == null) UpdateScore();
        }
        private void UpdateScore()
        {
            var str = model.SnakeLength.ToString();
            // Text is formatted on the calling thread, which may be either, and set on the score
            // window's thread.
            try { formScore?.BeginInvoke(new Action(()=> formScore.Score.Text = str)); }
            catch { formClosed = true; }
        }

        private void modelGameOverHandler()
        {
            if (formClosed) return;
            // Shows the banner, writes the final score and re-places the score window.
            form.BeginInvoke(new Action(() => { form.GameIsOver.Visible = true; }));
            UpdateScore();
            formScore.BeginInvoke(new Action(ShowScore));
        }

        /// <summary>
        /// Detaching stops the model thread from posting to the form; the brush, the apple image
        /// and the score window are released.
        /// </summary>
        public void Dispose() {
            form.Load -= formLoadHandler;
            form.Paint -= formPaintHandler;
            form.FormClosed -= formDisposedHandler;
            form.Disposed -= formDisposedHandler;
            model.Movement -= modelMovementHandler;
            model.GameIsOver -= modelGameOverHandler;
            model.DinnerIsServed -= modelDinnerIsServedHandler;
            hideBrush.Dispose(); foodImage.Dispose(); formScore.Dispose();
            GC.SuppressFinalize(this); 
        }
        ~View() { Dispose(); }
    }
}
