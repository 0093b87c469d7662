/*
 * Simulates the snake on its own thread in a unit square with y pointing down. Each tick, under a
 * mutex, the step vector turns, a head is added, the tail is dropped or kept while growing,
 * collisions are checked and food is eaten or placed; events then report the change. Public
 * getters take the same mutex, so other threads read a consistent snake. The loop waits on eRun,
 * toggled by StartStop, and ends when Exit is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GameSnake
{
    /// <summary>
    /// remPoint is the tail point removed this tick, or null when the snake grew.
    /// </summary>
    delegate void MovementEventHandler(Point? remPoint);

    class Model : IDisposable
    {
        private readonly Random rnd = new((int)System.Diagnostics.Stopwatch.GetTimestamp());

        public enum Direction : byte { none, left, right };

        private readonly Point Area = new(1, 1);//квадратная область в которой двигается змейка (Area.y - ось y направлена вниз)

        public double Width {
            get
            {
                Lock();
                try { return Area.x; }
                finally {UnLock(); };
            }
        }
        public double Height
        {
            get
            {
                Lock();
                try { return Area.y;}
                finally { UnLock(); };
            }
        }

        private readonly LinkedList<Point> snake = new();//список точек описывающих змейку, snake.First=>голова, snake.Last=>хвост
        /// <summary>
        /// Iterator: the mutex is held from the first MoveNext until enumeration ends or is
        /// disposed, so a foreach blocks the model thread throughout and must finish on the thread
        /// that started it.
        /// </summary>
        public IEnumerable<Point> EnumerateSnakePoints()
        {
            Lock();
            try
            {
                foreach (var point in snake) yield return point;
            }
            finally { UnLock(); }
        }
        public Point SnakeHeadPoint
        {
            get
            {
                Lock();
                try { return snake.First.Value; }
                finally { UnLock(); }
            }
        }
        /// <summary>
        /// Once created the snake keeps at least ten points, as DoStep adds a head before removing
        /// a tail, so First.Next exists.
        /// </summary>
        public (Point head, Point headNext, Point tail) Snake3Point
        {
            get
            {
                Lock();
                try { return (snake.First.Value, snake.First.Next.Value, snake.Last.Value); }
                finally { UnLock(); }
            }
        }
        /// <summary>
        /// Eating at 10 points keeps the tail for 10 ticks: 20 points, score 10.
        /// </summary>
        public long SnakeLength
        {
            get
            {

                Lock();
                try { return snake.Count - initialPointsCount; }
                finally { UnLock(); }
            }
        }

        private bool _exit = false;// true - выйти из потока threadModel
        public bool Exit
        {
            get
            {
                Lock();
                try { return _exit; }
                finally { UnLock(); }
            }
            set
            {
                Lock();
                try 
                {
                    if (_exit == value) return;
                    _exit = value;
                    // Clearing Stop sets eRun, waking a thread paused in Move so it sees Exit.
                    if (value) Stop = false;
                }
                finally { UnLock(); }
            }
        }
        private readonly ManualResetEventSlim eRun = new(false);//true - змейка двигается
        public bool Stop
        {
            get=> !eRun.IsSet;
            set
            {
                if (Stop != value)
                    if (value) eRun.Reset(); else eRun.Set();
            }
        }

        private readonly Thread threadModel;// нить в которой двигается змейка
        public Model()
        {
            step = rnd.NextDouble() < 0.5 ? new(stepSize, 0) : new(0, stepSize);
            // Foreground by default, so the process lives until Exit lets Move return.
            threadModel = new(Move);
            threadModel.Start();
        }
        private uint delayMS = 40;
        public int DelayMS
        {
            get
            {
                Lock();
                try { return (int)delayMS; }
                finally { UnLock(); }
            }
            set
            {
                Lock();
                try 
                {
                    if (value < minDelayMS) value = (int)minDelayMS;
                    delayMS = (uint)value;
                }
                finally { UnLock(); }
            }
        }

        /// <summary>
        /// The owning thread may re-enter a Mutex, which the tick needs: GameOver sets Exit, and a
        /// DinnerIsServed handler can read FoodPoint while Move holds the lock.
        /// </summary>
        private readonly Mutex mLock = new();
        private bool Lock() => mLock.WaitOne();
        private void UnLock() => mLock.ReleaseMutex();

        private const uint minDelayMS = 2;
        private const uint maxDelayMS = 1280;
        private readonly double stepSize = 1E-3;
        private readonly Point step;
        private readonly Point P0 = new(0.5, 0.5);
        private readonly uint initialPointsCount = 10;
        private const double rotateAngleInitial = 1E-3;
        /// <summary>
        /// rotateAngle starts at 0.001 rad and doubles each tick up to 22.5°; totalRotateAngle sums
        /// the turn since the last Drive and stops it at π/2.
        /// </summary>
        private double rotateAngle = 0, totalRotateAngle = 0;
        /// <summary>
        /// Ticks still to come that keep the tail, growing the snake one point each.
        /// </summary>
        private uint tailSaveCount = 0;
        /// <summary>
        /// Tail dropped on the last tick, reused as the next head object; null after a growing
        /// tick.
        /// </summary>
        private Point remPoint = null;
        
        // формировать начальную змейку
        private void CreateInitialSnake()
        {
            Lock();
            try
            {
                snake.Clear();
                var p = P0;
                // Ten points from P0 backwards against step, head first, one stepSize apart.
                for (uint i = 0; i < initialPointsCount; i++) { snake.AddLast(p); p -= step; }
            }
            finally { UnLock(); }
        }

        #region event MovementEventHandler Movement
        public event MovementEventHandler? Movement; //нужно для обновления графики (см. class View)
        #endregion

       #region event Action GameIsOver
        public event Action? GameIsOver;// нужно для вывода сообщения "Игра окончена!" (см. class View)       
        #endregion

       #region event Action<Point> DinnerIsServed
        public event Action<Point?>? DinnerIsServed;// нужно для вывода добавл., удаления еды на ~graphics (см. class View)
       #endregion

       #region Вычисления в потоке threadModel
        private void Move()
        {
            CreateInitialSnake();
            eRun.Wait();
            while (!Exit)
            {
                Lock();
                try
                {
                    DoRotate();
                    DoStep();
                    DoCheck();
                    DoEat();
                }
                finally { UnLock(); }
                // Raised outside the lock with this tick's dropped tail, or null if it grew.
                Movement?.Invoke(remPoint);
                eRun.Wait();
                if (!Exit) Thread.Sleep(DelayMS);
            }
        }
        /// <summary>
        /// Held turn: 0.001, 0.002, … 0.256 rad, then 22.5° (about 0.393) three times; after 12
        /// ticks the total is about 1.69 rad and turning stops, a bit over a quarter turn.
        /// </summary>
        private void DoRotate()
        {
            if (rotateAngle == 0 || totalRotateAngle >= Math.PI / 2.0) return;
            step.Rotate(rotateAngle, stepSize);
            var a = Math.Abs(rotateAngle); totalRotateAngle += a;
            if (a >= 22.5 * Math.PI / 180.0) return;
            rotateAngle += rotateAngle;
            if (Math.Abs(rotateAngle) > 22.5 * Math.PI / 180.0) rotateAngle = Math.Sign(rotateAngle) * 22.5 * Math.PI / 180.0;
        }
        private void DoStep()
        {
            var p = snake.First.Value;
            // Reuses the dropped tail object for the new head instead of allocating.
            snake.AddFirst(remPoint == null ? p + step : remPoint.SetAndMove(p, step));
            if (tailSaveCount != 0)
            {
                remPoint = null; tailSaveCount--;
            }
            else
            {
                remPoint = snake.Last.Value; snake.RemoveLast();
            }
        }
        private void DoCheck()
        {
            var head = snake.First.Value;
            Rctg r = head.GetRectangularNear(stepSize);
            // Leaving the square ends the game, as does any point from the sixth on lying strictly
            // inside the ±stepSize box around the head.
            if ((head.x < 0 || head.y < 0 || head.x > Area.x || head.y > Area.y) || snake.Skip(5).Any(o => o.InRectangular(r))) GameOver();
        }
        /// <summary>
        /// Exit is set mid-tick; DoEat and Movement still run once before the loop ends.
        /// </summary>
        private void GameOver() { Exit = true; GameIsOver?.Invoke(); }
        private readonly double eatSize = 1E-2;
        private Point? _foodPoint = null;
        private Point? _oldFoodPoint = null;
        private Rctg? foodRectangular = null;
        /// <summary>
        /// Two Point objects alternate: the swap makes the previous food the old one, passed to
        /// DinnerIsServed for erasing; on the first call both are null and the handler gets null.
        /// </summary>
        private void CreateNewFood()
        {
            var t = _foodPoint; _foodPoint = _oldFoodPoint; _oldFoodPoint = t;
            if (_foodPoint == null) _foodPoint = new Point(rnd.NextDouble() * Area.x, rnd.NextDouble() * Area.y);
            else _foodPoint.Set(rnd.NextDouble() * Area.x, rnd.NextDouble() * Area.y);
            foodRectangular = _foodPoint.GetRectangularNear(eatSize);
            // Raised on the model thread while the mutex is held.
            DinnerIsServed?.Invoke(_oldFoodPoint);
        }
        public Point? FoodPoint
        {
            get
            {
                Lock();
                try { return _foodPoint; }
                finally { UnLock(); }
            }
        }
        private void DoEat()
        {
            if (_foodPoint != null)
            {
                if (!snake.First.Value.InRectangular(foodRectangular)) return;
                // Adding the current length doubles the snake over the next ticks.
                tailSaveCount += (uint)snake.Count;
            }
            CreateNewFood();
        }
        #endregion
        
        #region Методы (можно вызывать извне)
        private Direction dir = Direction.none;
        public void Drive(Direction dir = Direction.none)
        {
            if (this.dir == dir) return;
            Lock();
            try
            {
                // A new direction gets a fresh quarter-turn budget; a positive angle turns left on
                // screen.
                totalRotateAngle = 0;
                switch (this.dir = dir)
                {
                    case Direction.none: rotateAngle = 0; break;
                    case Direction.left: rotateAngle = rotateAngleInitial; break;
                    case Direction.right: rotateAngle = -rotateAngleInitial; break;
                }
            }
            finally { UnLock(); }
        }
        public void SpeedUp()
        {
            Lock();
            try
            {
                // Halves with a 2 ms floor: 40 → 20 → 10 → 5 → 2, after which calls do nothing.
                if (delayMS < minDelayMS) delayMS = minDelayMS; if (delayMS == minDelayMS) return;
                if ((delayMS = delayMS >> 1) < minDelayMS) delayMS = minDelayMS;
            }
            finally { UnLock(); }
        }
        public void SpeedDown()
        {
            Lock();
            // Doubling stops at 1280 ms: 40 → 80 → … → 1280.
            try { if ((delayMS <<= 1) > maxDelayMS) delayMS = maxDelayMS; }
            finally { UnLock(); }
        }
        public bool StartStop() => Stop = !Stop;
        #endregion

        #region Освобождение ресурсов
        /// <summary>
        /// Only signals the thread to end; it does not wait for it.
        /// </summary>
        public void Dispose() { Exit = true; GC.SuppressFinalize(this); }
        ~Model() { Dispose(); }
        #endregion
    }
}
