/*
 * Checks Model's rules directly, without a window, by calling its private DoRotate and DoCheck
 * through reflection and placing points by hand. NewModel waits until the snake has ten points.
 */
using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace GameSnake.Tests
{
    public class RuleTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private static void Call(Model model, string method) => typeof(Model).GetMethod(method, Private)!.Invoke(model, null);

        private static Model NewModel()
        {
            var model = new Model();
            Assert.True(Game.Until(() => model.EnumerateSnakePoints().Count() == 10));
            return model;
        }

        [Fact]
        public void Turn_APressTurnsAboutNinetyDegreesInStepsOfAtMostPiOverEight()
        {
            using var model = NewModel();
            var step = (Point)typeof(Model).GetField("step", Private)!.GetValue(model);
            // y is negated because screen y points down, matching the counterclockwise sense of
            // Game.Turn.
            double Heading() => Math.Atan2(-step.y, step.x);
            double start = Heading(), last = start;

            model.Drive(Model.Direction.left);
            for (int i = 0; i < 30; i++)
            {
                Call(model, "DoRotate");
                // Each DoRotate call turns the step by between 0 and π/8.
                Assert.InRange(Game.Turn(last, Heading()), 0, Math.PI / 8 + 1E-9);
                last = Heading();
            }
            Assert.InRange(Game.Turn(start, last), Math.PI / 2, Math.PI / 2 + Math.PI / 8);
            // Turning keeps the step length at 1E-3.
            Assert.Equal(1E-3, step.Length, 12);

            // An auto-repeated key-down keeps the spent budget; a new press gets a fresh one.
            model.Drive(Model.Direction.left);
            Call(model, "DoRotate");
            Assert.Equal(last, Heading(), 12);
            model.Drive(Model.Direction.none);
            model.Drive(Model.Direction.left);
            Call(model, "DoRotate");
            Assert.True(Game.Turn(last, Heading()) > 0);
        }

        [Theory]
        [InlineData(1.0, 0.0, false)]
        [InlineData(1.0005, 0.5, true)]
        [InlineData(0.5, -0.0005, true)]
        public void Check_TheGameEndsOnlyWhenTheHeadLeavesTheField(double x, double y, bool over)
        {
            using var model = NewModel();
            // (1.0, 0.0) lies on the field edge and is still inside; 1.0005 and -0.0005 are just
            // past it.
            model.SnakeHeadPoint.Set(x, y);
            Call(model, "DoCheck");
            Assert.Equal(over, model.Exit);
        }

        [Fact]
        public void Check_TheHeadOnItsBodyEndsTheGameButNotOnTheFourPointsBehindIt()
        {
            using var model = NewModel();
            var points = model.EnumerateSnakePoints().ToList();
            // Overlapping point 4 does not end the game; point 5 does.
            points[4].Set(points[0]);
            Call(model, "DoCheck");
            Assert.False(model.Exit);
            points[5].Set(points[0]);
            Call(model, "DoCheck");
            Assert.True(model.Exit);
        }

        [Fact]
        public void FoodSquare_HasOpenBounds()
        {
            var square = new Point(0.5, 0.5).GetRectangularNear(0.25);
            // Points exactly 0.25 from the centre on either axis count as outside.
            Assert.True(new Point(0.7, 0.3).InRectangular(square));
            Assert.False(new Point(0.75, 0.5).InRectangular(square));
            Assert.False(new Point(0.5, 0.25).InRectangular(square));
        }
    }
}
