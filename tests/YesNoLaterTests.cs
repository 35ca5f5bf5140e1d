/*
 * Checks AbstractYesNoLater through a minimal subclass whose OnExit runs the selected action.
 * Changes are announced only when a value really changes, and DoSelectedAction raises the event
 * that matches Choice.
 */
using System.Collections.Generic;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    [Collection("Library")]
    public class AbstractYesNoLaterTests
    {
        private class Reminder : AbstractYesNoLater
        {
            public override void OnClose() { }
            public override void OnExit() { DoSelectedAction(); }
        }

        [Fact]
        public void NotifiesOnRealChangesAndRaisesTheChosenEvent()
        {
            Reminder reminder = new Reminder();
            List<string> changed = new List<string>();
            List<string> raised = new List<string>();
            reminder.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            reminder.YesSelected += () => raised.Add("yes");
            reminder.NoSelected += () => raised.Add("no");
            reminder.LaterSelected += () => raised.Add("later");

            // With no choice made yet, nothing is raised.
            reminder.OnExit();
            Assert.Empty(raised);

            // Mode starts as OnExit, so only the switch to OnClose is announced, and Later
            // announces Choice once although it is set twice.
            reminder.Mode = DecisionMode.OnExit;
            reminder.Choice = ThreeWayDecision.Later;
            reminder.Choice = ThreeWayDecision.Later;
            reminder.Mode = DecisionMode.OnClose;
            Assert.Equal(new[] { "Choice", "Mode" }, changed);

            reminder.OnExit();
            reminder.Choice = ThreeWayDecision.No;
            reminder.DoSelectedAction();
            reminder.Choice = ThreeWayDecision.Yes;
            reminder.DoSelectedAction();
            Assert.Equal(new[] { "later", "no", "yes" }, raised);
        }
    }
}
