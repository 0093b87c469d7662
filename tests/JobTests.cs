/*
 * Runs the whole game end to end through its real forms. Game starts FormSnake with Model, View
 * and Controller on an STA thread of its own, blocks until the form is shown, and injects keys by
 * running the form's protected key handlers on that thread. Tests then poll model state with Until
 * rather than trusting fixed sleeps, since the model moves on its own thread. Dispose closes the
 * form and joins the UI thread, which ends the using scopes that own the model, view and
 * controller. Tests run one at a time because Application.OpenForms is shared by the whole
 * process.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameSnake.Tests
{
    /// <summary>
    /// The game joined as Program.Main joins it, on a UI thread of its own; keys go through the
    /// form's KeyDown and KeyUp, which Controller handles.
    /// </summary>
    sealed class Game : IDisposable
    {
        /// <summary>
        /// Both fields are assigned on the UI thread; the constructor returns only after Shown, so
        /// callers see them set.
        /// </summary>
        public FormSnake Form = null!;
        public Model Model = null!;
        public readonly Thread Ui;

        public Game()
        {
            // Blocking on Shown ensures the form has a window handle before any test calls
            // Form.Invoke.
            using var shown = new ManualResetEventSlim(false);
            Ui = new Thread(() =>
            {
                Form = new FormSnake();
                // Application.Run returns when the form closes, and the using scopes then dispose
                // the controller, view and model in that order.
                using var model = Model = new Model();
                using var view = new View(model, Form);
                using var controller = new Controller(model, Form);
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            Ui.SetApartmentState(ApartmentState.STA);
            Ui.Start();
            // The ten-second limit makes a form that never shows fail the test instead of hanging
            // it.
            Assert.True(shown.Wait(10000));
        }

        /// <summary>
        /// OnKeyDown and OnKeyUp are protected, so reflection reaches them; running them through
        /// Invoke raises KeyDown or KeyUp on the UI thread as a real key would, and Key returns
        /// only after the handlers finish.
        /// </summary>
        public void Key(Keys key, bool down = true) => Form.Invoke(new Action(() =>
            typeof(Control).GetMethod(down ? "OnKeyDown" : "OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(Form, new object[] { new KeyEventArgs(key) })));

        /// <summary>
        /// Read from the test thread while the model thread moves it, so tests poll it rather than
        /// expect exact timing.
        /// </summary>
        public Point Head => Model.SnakeHeadPoint;

        /// <summary>
        /// The heading counterclockwise on screen, from the last step (y points down).
        /// </summary>
        public double Heading
        {
            get
            {
                var (head, next, _) = Model.Snake3Point;
                // For a head at (0.501, 0.5) after (0.5, 0.5) this gives Atan2(0, 0.001) = 0; for
                // (0.5, 0.501) after (0.5, 0.5) it gives Atan2(-0.001, 0) = -π/2, i.e. moving
                // down.
                return Math.Atan2(next.y - head.y, head.x - next.x);
            }
        }

        /// <summary>
        /// Takes the last FormScore listed in Application.OpenForms.
        /// </summary>
        public string Score => Application.OpenForms.OfType<FormScore>().Last().Score.Text;

        /// <summary>
        /// Checks done before the deadline, so a condition that becomes true on the final poll
        /// still passes; callers wrap the false result in Assert.True.
        /// </summary>
        public static bool Until(Func<bool> done, int ms = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!done()) { if (watch.ElapsedMilliseconds > ms) return false; Thread.Sleep(10); }
            return true;
        }

        /// <summary>
        /// IEEERemainder folds the difference into [-π, π], so turning from 3 to -3 radians gives
        /// about 0.28, not -6; positive means counterclockwise.
        /// </summary>
        public static double Turn(double from, double to) => Math.IEEERemainder(to - from, 2 * Math.PI);

        public void Dispose()
        {
            // Closing is requested only while the UI thread runs; the join then confirms the
            // scopes on it have ended.
            if (Ui.IsAlive) Form.Invoke(new Action(Form.Close));
            Assert.True(Ui.Join(10000));
        }
    }

    public class JobTests
    {
        [Fact]
        public void Start_ShowsSplashForTwoSecondsThenGameWithScoreBeside()
        {
            // Main is non-public and static, so it is found by reflection and run on an STA
            // thread, exercising the real start-up.
            var main = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            // Only visible forms count.
            T? Open<T>() where T : Form => Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
            Assert.True(Game.Until(() => Open<FormSplashScreen>() != null, 10000));
            // The watch starts when the splash is first seen, so it measures slightly less than
            // the full show.
            var watch = Stopwatch.StartNew();
            Assert.True(Game.Until(() => Open<FormSplashScreen>() == null, 10000));
            Assert.InRange(watch.ElapsedMilliseconds, 1500, 5000);

            var form = Open<FormSnake>()!;
            var score = Open<FormScore>()!;
            Assert.True(Game.Until(() => score.Score.Text == "0"));
            // The score window touches the game window's right edge, within ten pixels, at the
            // same top.
            Assert.InRange(score.Left, form.Right - 10, form.Right);
            Assert.Equal(form.Top, score.Top);
            // The score label must fit fully inside the score window's client area.
            Assert.InRange(score.Score.Top + score.Score.Font.Height, 0, score.ClientSize.Height);
            var screen = Screen.FromControl(form).WorkingArea;
            // The game window is centred horizontally on its screen's working area, allowing two
            // pixels for integer halving.
            Assert.InRange(form.Left + form.Width / 2 - (screen.Left + screen.Width / 2), -2, 2);

            form.Invoke(new Action(form.Close));
            // Closing the game window must also end Main.
            Assert.True(main.Join(10000));
        }

        [Fact]
        public void StartPause_SpaceStartsPausesAndResumes()
        {
            using var game = new Game();
            Assert.Equal(10, game.Model.EnumerateSnakePoints().Count());
            Assert.Equal((0.5, 0.5), (game.Head.x, game.Head.y));
            Thread.Sleep(100);
            Assert.Equal((0.5, 0.5), (game.Head.x, game.Head.y));

            game.Key(Keys.Space);
            Assert.True(Game.Until(() => game.Head.x != 0.5 || game.Head.y != 0.5));
            // The first move goes right (0) or down (-π/2); rounding absorbs floating error from
            // Atan2.
            Assert.Contains(Math.Round(game.Heading, 6), new[] { 0, Math.Round(-Math.PI / 2, 6) });

            game.Key(Keys.Space);
            // Lets a step already under way finish before the position is sampled.
            Thread.Sleep(150);
            var (x, y) = (game.Head.x, game.Head.y);
            Thread.Sleep(200);
            Assert.Equal((x, y), (game.Head.x, game.Head.y));

            game.Key(Keys.Space);
            Assert.True(Game.Until(() => game.Head.x != x || game.Head.y != y));
        }

        [Fact]
        public void Steer_HeldArrowTurnsAboutNinetyDegreesAndReleaseStops()
        {
            using var game = new Game();
            game.Key(Keys.Space);
            Assert.True(Game.Until(() => game.Head.x != 0.5 || game.Head.y != 0.5));
            var start = game.Heading;

            game.Key(Keys.Left);
            // Left turns counterclockwise, so the turn grows positive toward about ninety degrees.
            Assert.True(Game.Until(() => Game.Turn(start, game.Heading) >= Math.PI / 2));
            Thread.Sleep(200);
            // Holding the key longer must not turn further than π/2 plus at most one step of π/8.
            Assert.InRange(Game.Turn(start, game.Heading), Math.PI / 2, Math.PI / 2 + Math.PI / 8);
            game.Key(Keys.Left, false);

            var left = game.Heading;
            game.Key(Keys.Right);
            Assert.True(Game.Until(() => Game.Turn(left, game.Heading) < 0));
            game.Key(Keys.Right, false);
            var right = game.Heading;
            // Released early, the right turn is clockwise but not past ninety degrees.
            Assert.InRange(Game.Turn(left, right), -Math.PI / 2, 0);
            Thread.Sleep(200);
            // After release the heading must stay fixed to nine digits.
            Assert.Equal(right, game.Heading, 9);
        }

        [Fact]
        public void Speed_PageUpHalvesThePauseDownToTwoAndPageDownDoublesItUpTo1280()
        {
            using var game = new Game();
            Assert.Equal(40, game.Model.DelayMS);
            // Select is lazy, so each press happens while ToArray enumerates, and each reading
            // follows its own press.
            var delays = Enumerable.Range(0, 5).Select(_ => { game.Key(Keys.PageUp); return game.Model.DelayMS; });
            // 5 halves to 2, and 2 is the floor.
            Assert.Equal(new[] { 20, 10, 5, 2, 2 }, delays.ToArray());
            game.Key(Keys.PageDown);
            Assert.Equal(4, game.Model.DelayMS);
            // From 4, eight doublings give 1024; the ninth would give 2048, so the value must be
            // capped at 1280 and stay there.
            for (int i = 0; i < 26; i++) game.Key(Keys.PageDown);
            Assert.Equal(1280, game.Model.DelayMS);
        }

        [Fact]
        public void EatAndGrow_HeadOnTheFoodDoublesTheSnakeMovesTheFoodAndScores()
        {
            using var game = new Game();
            game.Key(Keys.Space);
            Assert.True(Game.Until(() => game.Model.FoodPoint != null));
            var food = (game.Model.FoodPoint!.x, game.Model.FoodPoint.y);
            // Overwrites the private food rectangle with Rctg(0, 1, 0, 1) before the head reaches
            // the food.
            typeof(Model).GetField("foodRectangular", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(game.Model, new Rctg(0, 1, 0, 1));

            Assert.True(Game.Until(() => game.Model.SnakeLength >= 10));
            Assert.NotEqual(food, (game.Model.FoodPoint!.x, game.Model.FoodPoint.y));
            // Eating doubles the snake from ten points to twenty.
            Assert.Equal(20, game.Model.EnumerateSnakePoints().Count());
            Assert.True(Game.Until(() => game.Score == "10"));
        }

        [Fact]
        public void GameOver_LeavingTheFieldShowsTheBarAndStopsTheSnake()
        {
            using var game = new Game();
            game.Key(Keys.Space);
            // Five presses take the delay to its 2 ms floor so the snake leaves the field quickly.
            for (int i = 0; i < 5; i++) game.Key(Keys.PageUp);
            Assert.True(Game.Until(() => game.Form.GameIsOver.Visible, 20000));

            var head = game.Head;
            // The first move is right or down, so leaving the field means x or y above 1.
            Assert.True(head.x > 1 || head.y > 1);
            Assert.True(game.Model.Exit);
            Assert.True(Game.Until(() => game.Score == game.Model.SnakeLength.ToString()));
            var (x, y) = (head.x, head.y);
            Thread.Sleep(100);
            // After game over the head must no longer move.
            Assert.Equal((x, y), (game.Head.x, game.Head.y));
        }

        [Fact]
        public void Repaint_DrawsTheSnakeItsHeadAndTheApple()
        {
            using var game = new Game();
            game.Key(Keys.Space);
            Assert.True(Game.Until(() => game.Model.FoodPoint != null));
            // A second Space pauses the game so the picture stays still while it is captured.
            game.Key(Keys.Space);
            Thread.Sleep(200);

            var size = game.Form.ClientSize;
            using var shot = new Bitmap(size.Width, size.Height);
            game.Form.Invoke(new Action(() => game.Form.DrawToBitmap(shot, new Rectangle(System.Drawing.Point.Empty, size))));
            // Field coordinates are scaled by the client height when mapped to pixels.
            int scale = size.Height;
            Color At(Point p) => shot.GetPixel(p.ScaleX(scale), p.ScaleY(scale));
            // The head is yellow, the last snake point blue and the food red.
            Assert.Equal(Color.Yellow.ToArgb(), At(game.Head).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), At(game.Model.EnumerateSnakePoints().Last()).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), At(game.Model.FoodPoint!).ToArgb());
        }

        [Fact]
        public void Quit_ClosingTheWindowStopsTheModelThread()
        {
            var game = new Game();
            game.Key(Keys.Space);
            // The private model thread is taken before closing so its end can be checked
            // afterwards.
            var thread = (Thread)typeof(Model).GetField("threadModel", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(game.Model);
            Assert.True(thread.IsAlive);
            game.Dispose();
            // Disposing closes the form and disposes the model, which must stop its thread within
            // five seconds.
            Assert.True(thread.Join(5000));
        }
    }
}
