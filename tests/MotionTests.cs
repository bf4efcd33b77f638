/*
 * xUnit tests that poll motion steps and sequences through Execute with short sleeps, and check
 * their status and position changes. The controller keeps one shared position and moving state.
 * For that reason the assembly attribute turns off parallel test runs, so commands from two tests
 * never interleave. Refused commands are produced by passing a feed rate of 0.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALDANIX.Tests
{
    public class MotionTests
    {
        private const int AllAxes = (int)(HiCONDLL.AxisMask.X | HiCONDLL.AxisMask.Y | HiCONDLL.AxisMask.Z);

        /// <summary>
        /// Always targets Z = 0 with acceleration 10.0; only X, Y and the feed rate vary between
        /// tests.
        /// </summary>
        private static LinearMotion MoveTo(double x, double y, double feedrate)
        {
            return new LinearMotion(AllAxes, new double[] { x, y, 0.0 }, feedrate, 10.0, HiCONDLL.MoveType.ABSOLUTE);
        }

        /// <summary>
        /// Relies on the enum order Pending &lt; Executing &lt; Complete &lt; Aborted, so polling
        /// stops once the step reaches Complete or Aborted. The cap of 1000 rounds (about 10 s)
        /// lets a stuck step fail the next assertion instead of hanging the run.
        /// </summary>
        private static void Poll(IMotion motion)
        {
            for (int i = 0; i < 1000 && motion.Status <= MotionStatus.Executing; i++)
            {
                motion.Execute();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void LinearMotionRunsPendingExecutingComplete()
        {
            LinearMotion motion = MoveTo(1.0, 0.0, 100.0);
            Assert.Equal(MotionStatus.Pending, motion.Status);
            motion.Execute();
            Assert.Equal(MotionStatus.Executing, motion.Status);
            // The controller has stopped, but the 500 ms delay has not passed yet.
            Thread.Sleep(100);
            motion.Execute();
            Assert.Equal(MotionStatus.Executing, motion.Status);
            Poll(motion);
            Assert.Equal(MotionStatus.Complete, motion.Status);
        }

        [Fact]
        public void ArcStepsReachComplete()
        {
            // The arcs below are placed relative to the current position, which an earlier test
            // may have left anywhere, so the axes first go back to the origin.
            Poll(MoveTo(0.0, 0.0, 100.0));
            // The end points chain from the origin: out to (2,0), back to (0,0), then out to (2,0)
            // again.
            IMotion[] arcs =
            {
                new ArcMotionRadius(2, new double[] { 2.0, 0.0, 0.0 }, 1.0, 100.0, true),
                new ArcMotionAngle(2, new double[] { 0.0, 0.0, 0.0 }, 180.0, 100.0, true),
                new ArcMotionCenter(2, new double[] { 2.0, 0.0, 0.0 }, 1.0, 0.0, 100.0, false)
            };
            // All three arcs are built up front, but each is polled to its end before the next one
            // starts.
            foreach (IMotion arc in arcs)
            {
                Poll(arc);
                Assert.Equal(MotionStatus.Complete, arc.Status);
            }
        }

        [Fact]
        public void RefusedStartAbortsForGood()
        {
            // A zero feed rate makes the start refused; the second Execute checks that Aborted is
            // final.
            LinearMotion motion = MoveTo(1.0, 0.0, 0.0);
            motion.Execute();
            Assert.Equal(MotionStatus.Aborted, motion.Status);
            motion.Execute();
            Assert.Equal(MotionStatus.Aborted, motion.Status);
        }

        [Fact]
        public void CancelAbortsAMovingStepAndStopsTheController()
        {
            // A 100-unit move at feed rate 10 lasts long enough that the controller still reports
            // moving on the next line.
            LinearMotion motion = MoveTo(100.0, 0.0, 10.0);
            motion.Execute();
            Assert.True(HiCONDLL.jaldanixStatusIsMoving(-1));
            // Cancel is expected to stop the controller too, not only to mark the step Aborted.
            motion.Cancel();
            Assert.Equal(MotionStatus.Aborted, motion.Status);
            Assert.False(HiCONDLL.jaldanixStatusIsMoving(-1));
        }

        [Fact]
        public void SequenceRunsStepsInOrder()
        {
            LinearMotion first = MoveTo(1.0, 0.0, 100.0);
            LinearMotion second = MoveTo(0.0, 0.0, 100.0);
            MotionSequence sequence = new MotionSequence { first, second };
            // Enumerating the sequence must give the steps in the order they were added.
            Assert.Equal(new IMotion[] { first, second }, sequence);
            List<int> currents = new List<int>();
            // Stops on the sequence's Complete property rather than on Status; the 1000-round cap
            // guards against a sequence that never finishes.
            for (int i = 0; i < 1000 && !sequence.Complete; i++)
            {
                sequence.Execute();
                // While the first step is current, the second must not have been started.
                if (sequence.Current == 0)
                    Assert.Equal(MotionStatus.Pending, second.Status);
                if (!currents.Contains(sequence.Current))
                    currents.Add(sequence.Current);
                Thread.Sleep(10);
            }
            // Current is expected to pass through 0, 1 and then 2, one past the last index once
            // both steps have finished.
            Assert.Equal(new int[] { 0, 1, 2 }, currents);
            Assert.Equal(MotionStatus.Complete, sequence.Status);
        }

        [Fact]
        public void SequenceAbortsOnAStepAbortOrCancelAndAnEmptyOneIsComplete()
        {
            LinearMotion after = MoveTo(1.0, 0.0, 100.0);
            MotionSequence aborted = new MotionSequence { MoveTo(1.0, 0.0, 0.0), after };
            aborted.Execute();
            Assert.Equal(MotionStatus.Aborted, aborted.Status);
            // After the first step is refused, Current jumps to 2, past the last step. The next
            // Execute therefore leaves the following step Pending.
            Assert.Equal(2, aborted.Current);
            aborted.Execute();
            Assert.Equal(MotionStatus.Pending, after.Status);

            MotionSequence cancelled = new MotionSequence { MoveTo(1.0, 0.0, 100.0) };
            // Cancel before any Execute still makes the sequence Aborted and counts it as
            // Complete.
            cancelled.Cancel();
            Assert.Equal(MotionStatus.Aborted, cancelled.Status);
            Assert.True(cancelled.Complete);

            // An empty sequence counts as Complete, yet Execute leaves its Status at Pending.
            MotionSequence empty = new MotionSequence();
            Assert.True(empty.Complete);
            empty.Execute();
            Assert.Equal(MotionStatus.Pending, empty.Status);
        }

        [Fact]
        public async Task LinearMotionSequenceRunsTheSquareOrAbortsOnARefusedMove()
        {
            LinearMotionSequence square = new LinearMotionSequence(100.0, 10.0);
            await square.ExecuteAsync();
            Assert.Equal(MotionStatus.Complete, square.Status);

            // A zero feed rate makes the first move refused, so the whole square is expected to
            // end Aborted.
            LinearMotionSequence refused = new LinearMotionSequence(0.0, 10.0);
            await refused.ExecuteAsync();
            Assert.Equal(MotionStatus.Aborted, refused.Status);
        }

        [Fact]
        public async Task ArcMotionSequenceRunsItsOwnStepsThenTheArcs()
        {
            LinearMotion added = MoveTo(1.0, 1.0, 100.0);
            // The added step must run to Complete along with the sequence's own steps.
            ArcMotionSequence arcs = new ArcMotionSequence(100.0, 10.0) { added };
            await arcs.ExecuteAsync();
            Assert.Equal(MotionStatus.Complete, added.Status);
            Assert.Equal(MotionStatus.Complete, arcs.Status);
        }
    }
}
