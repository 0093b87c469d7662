using System;
using System.Windows.Forms;

namespace GameSnake
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
#if NETCOREAPP3_0_OR_GREATER
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SplashScreen.Create(2000);
            var frmSnake = new FormSnake();
            SplashScreen.RemoveOnShow(frmSnake);
            // The model thread starts here and waits for Space. The using declarations dispose in
            // reverse order, and disposing the model sets Exit so its thread ends.
            using var model = new Model();
            using var view = new View(model, frmSnake);
            using var controller = new Controller(model, frmSnake);
            Application.Run(frmSnake);
        }
    }
}
