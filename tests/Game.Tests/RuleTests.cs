/*
 * Unit tests of two helpers that need no scene. One checks EventWrapper's handler order by
 * priority and its detaching; the other checks CountDown's counting to ready, its restart after
 * ready, its hold while paused and its rejection of bad ranges.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class RuleTests
{
    [Fact]
    public void EventWrapperCallsEarlyThenNormalThenLateAndDetaches()
    {
        var calls = new List<string>();
        var wrapper = new EventWrapper<EventArgs>();
        EventHandler<EventArgs> late = (s, e) => calls.Add("late");
        EventHandler<EventArgs> normal = (s, e) => calls.Add("normal");
        EventHandler<EventArgs> early = (s, e) => calls.Add("early");
        // Handlers are attached in reverse of the expected order, so the call order must come from
        // the priorities, not from attachment order.
        wrapper.AttachHandler(late, HandlerPriority.Late);
        wrapper.AttachHandler(normal);
        wrapper.AttachHandler(early, HandlerPriority.Early);

        wrapper.Raise(this, EventArgs.Empty);
        Assert.Equal(new[] { "early", "normal", "late" }, calls);

        calls.Clear();
        wrapper.DetachHandler(normal);
        wrapper.Raise(this, EventArgs.Empty);
        Assert.Equal(new[] { "early", "late" }, calls);
    }

    [Fact]
    public void CountDownRestartsAfterReadyAndHoldsWhilePaused()
    {
        // A count of 2 takes two steps to become ready.
        var countDown = new CountDown(2);
        countDown.UpdateCount();
        Assert.False(countDown.IsReady);
        countDown.UpdateCount();
        Assert.True(countDown.IsReady);

        // The next step restarts at 2 before counting, so it is one away again.
        countDown.UpdateCount();
        Assert.False(countDown.IsReady);

        countDown.IsPaused = true;
        // A step taken while paused does not count, so one more step is still needed afterwards.
        countDown.UpdateCount();
        countDown.IsPaused = false;
        Assert.False(countDown.IsReady);
        countDown.UpdateCount();
        Assert.True(countDown.IsReady);
    }

    [Fact]
    public void CountDownRejectsABadRange()
    {
        var countDown = new CountDown(1);
        // Set throws when its first value is above its second and when the first is negative.
        Assert.Throws<ArgumentException>(() => countDown.Set(3, 1));
        Assert.Throws<ArgumentException>(() => countDown.Set(-1, 1));
    }
}
