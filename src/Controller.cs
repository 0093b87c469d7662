/*
 * Turns key presses on the game form into model calls: Left or Right steers while held, releasing
 * either arrow stops steering, PageUp and PageDown change the tick delay, and Space pauses or
 * resumes. Handlers are attached in the constructor and detached by Dispose.
 */
using System;
using System.Windows.Forms;

namespace GameSnake
{
    class Controller : IDisposable
    {
        private readonly Model model;
        private readonly Form form;
        public Controller(Model m, Form f)
        {
            model = m; form = f;
            form.KeyDown += KeyDownHandler;
            form.KeyUp += KeyUpHandler;
        }
        public void KeyDownHandler(object? sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Held keys auto-repeat KeyDown with the same direction; Drive ignores an
                // unchanged direction, so the turn already under way isn't restarted.
                case Keys.Right: model.Drive(Model.Direction.right); break;
                case Keys.Left: model.Drive(Model.Direction.left); break;
                case Keys.PageUp: model.SpeedUp(); break;
                case Keys.PageDown: model.SpeedDown();break;
                case Keys.Space: model.StartStop(); break;
            }
        }
        public void KeyUpHandler(object? sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Right: model.Drive(Model.Direction.none); break;
            }
        }

        public void Dispose()
        {
            form.KeyDown -= KeyDownHandler;
            form.KeyUp -= KeyUpHandler;
            GC.SuppressFinalize(this);
        }
        ~Controller() { Dispose(); }
    }
}
