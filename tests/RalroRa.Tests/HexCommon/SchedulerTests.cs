/*
 * Tests Scheduler by adding Schedule objects and waiting for ScheduleElapsed with a ten-second
 * limit, so a broken timer fails a test instead of hanging it. Removal is polled with SpinWait
 * until Count reaches zero, since it need not have happened when the handler runs. The last test
 * calls CalculateNextInvokeTime directly, without a Scheduler.
 */
using System;
using System.Threading;
using Hex.Common;
using Xunit;

namespace RalroRa.Tests.HexCommon
{
    public class SchedulerTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        /// <summary>
        /// A one-shot schedule due inMs from now, with no interval and no end time.
        /// </summary>
        static Schedule Once(string name, int inMs)
        {
            return new Schedule(name, ScheduleType.Once, DateTime.Now.AddMilliseconds(inMs), TimeSpan.Zero, DateTime.MaxValue);
        }

        [Fact]
        public void OnceScheduleRaisesElapsedWithItsNameAndIsRemoved()
        {
            using (Scheduler scheduler = new Scheduler())
            using (ManualResetEventSlim fired = new ManualResetEventSlim())
            {
                string name = null;
                scheduler.ScheduleElapsed += (s, e) => { name = e.ScheduleName; fired.Set(); };
                scheduler.AddSchedule(Once("once", 100));

                Assert.True(fired.Wait(Wait));
                Assert.Equal("once", name);
                Assert.True(SpinWait.SpinUntil(() => scheduler.Count() == 0, Wait));
            }
        }

        [Fact]
        public void RepeatingScheduleFiresAgain()
        {
            using (Scheduler scheduler = new Scheduler())
            using (CountdownEvent fired = new CountdownEvent(3))
            {
                // CurrentCount is checked before Signal because CountdownEvent throws when
                // signalled at zero, and the schedule keeps firing after the third time.
                scheduler.ScheduleElapsed += (s, e) => { if (fired.CurrentCount > 0) fired.Signal(); };
                scheduler.AddSchedule(new Schedule("repeat", ScheduleType.Interval, DateTime.Now.AddMilliseconds(50),
                    TimeSpan.FromMilliseconds(100), DateTime.MaxValue));

                Assert.True(fired.Wait(Wait));
                // An Interval schedule stays registered after it fires.
                Assert.NotNull(scheduler.GetSchedule("repeat"));
            }
        }

        [Fact]
        public void RepeatingSchedulePastItsEndTimeIsRemoved()
        {
            using (Scheduler scheduler = new Scheduler())
            using (ManualResetEventSlim fired = new ManualResetEventSlim())
            {
                scheduler.ScheduleElapsed += (s, e) => fired.Set();
                DateTime start = DateTime.Now.AddMilliseconds(100);
                // With a one-minute interval, the next run would fall after the end time 30 s past
                // start, so the schedule must be removed after its first firing.
                scheduler.AddSchedule(new Schedule("ending", ScheduleType.Interval, start,
                    TimeSpan.FromMinutes(1), start.AddSeconds(30)));

                Assert.True(fired.Wait(Wait));
                Assert.True(SpinWait.SpinUntil(() => scheduler.Count() == 0, Wait));
            }
        }

        [Fact]
        public void SecondScheduleWithSameNameIsRefused()
        {
            using (Scheduler scheduler = new Scheduler())
            {
                scheduler.AddSchedule(Once("report", 60000));
                // Names compare without case: REPORT clashes with report, the add throws exactly
                // Exception, and Count stays 1.
                Assert.Throws<Exception>(() => scheduler.AddSchedule(Once("REPORT", 120000)));
                Assert.Equal(1, scheduler.Count());
            }
        }

        [Fact]
        public void ScheduleMoreThanFortyNineDaysAheadIsAddedAndWaits()
        {
            using (Scheduler scheduler = new Scheduler())
            {
                bool fired = false;
                scheduler.ScheduleElapsed += (s, e) => fired = true;

                // Sixty days ahead is past the 49-day mark in the test name. The add must succeed,
                // and nothing may fire within 200 ms.
                scheduler.AddSchedule(new Schedule("far", ScheduleType.Once, DateTime.Now.AddDays(60), TimeSpan.Zero, DateTime.MaxValue));

                Assert.Equal(1, scheduler.Count());
                Thread.Sleep(200);
                Assert.False(fired);
            }
        }

        [Fact]
        public void PassedRepeatingScheduleMovesToItsNextRunInTheFuture()
        {
            DateTime before = DateTime.Now;
            // Start is 10.5 s in the past with a 1 s interval, so the next run should be start +
            // 11 s, about 0.5 s from now.
            DateTime start = before.AddSeconds(-10.5);
            Schedule schedule = new Schedule("late", ScheduleType.Interval, start, TimeSpan.FromSeconds(1), DateTime.MaxValue);

            schedule.CalculateNextInvokeTime();

            Assert.InRange(schedule.NextTime, before, DateTime.Now.AddSeconds(1));
            // A zero tick remainder shows NextTime stays on the start's one-second grid instead of
            // being set to the current time.
            Assert.Equal(0, (schedule.NextTime - start).Ticks % TimeSpan.TicksPerSecond);
        }
    }
}
