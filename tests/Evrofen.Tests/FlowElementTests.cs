/*
 * Exercises the flow-control diagram elements end to end. Each test builds a diagram in a
 * DiagramHost, links element outputs to numbered probes, runs simulated time, and asserts how
 * often each probe fired or which values it received. The timing tests split the run between
 * host.Run and EngineLoop.Run, so one assert can check the state partway through and a second can
 * check it after more time has passed. The last test builds a second diagram by hand through the
 * scene's element and link tables, then runs it as an instance under the controller returned by
 * host.Run.
 */
using Evrofen.Elements;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class FlowElementTests
    {
        /// <summary>
        /// Each call adds its own StartElement, so every target gets a separate DoStart link. The
        /// input defaults to "Start", which the timer elements use; the loops and Send elements
        /// pass their own port name.
        /// </summary>
        private static void StartInto(DiagramHost host, string target, string input = "Start")
        {
            host.Link(host.Add("StartElement"), "DoStart", target, input);
        }

        [Fact]
        public void Delay_FiresCompleteAfterItsTimeAndNotAfterBreak()
        {
            using (var host = new DiagramHost())
            {
                // broken and delay both wait 1 s, but breaker completes at 0.5 s and breaks broken
                // first, so only delay should ever reach its probe.
                var delay = host.Add("DelayElement", new { Delay = 1f });
                var broken = host.Add("DelayElement", new { Delay = 1f });
                var breaker = host.Add("DelayElement", new { Delay = 0.5f });
                StartInto(host, delay);
                StartInto(host, broken);
                StartInto(host, breaker);
                host.Link(breaker, "Complete", broken, "Break");
                host.Link(delay, "Complete", host.Probe(1), "EmptyMessage");
                host.Link(broken, "Complete", host.Probe(2), "EmptyMessage");

                // At 0.9 s the 1 s delay has not fired yet. One more second of engine time, 1.9 s
                // in all, carries the run past its deadline.
                host.Run(0.9f);
                Assert.Equal(0, host.Count(1));
                EngineLoop.Run(1f);

                Assert.Equal(1, host.Count(1));
                // Probe 2 is still zero although broken's own 1 s has long passed, so the Break at
                // 0.5 s must also keep its Complete from firing.
                Assert.Equal(0, host.Count(2));
            }
        }

        [Fact]
        public void TickTimer_TicksItsCountThenCompletes()
        {
            using (var host = new DiagramHost())
            {
                // With TickTime 0.5 and TickCount 3, ticks fall at 0.5, 1.0 and 1.5 s. The first
                // 1.4 s sees two of them, and the further second adds the third tick and the
                // single Complete.
                var timer = host.Add("TickTimerElement", new { TickTime = 0.5f, TickCount = 3 });
                StartInto(host, timer);
                host.Link(timer, "Tick", host.Probe(1), "EmptyMessage");
                host.Link(timer, "Complete", host.Probe(2), "EmptyMessage");

                host.Run(1.4f);
                Assert.Equal(2, host.Count(1));
                EngineLoop.Run(1f);

                Assert.Equal(3, host.Count(1));
                Assert.Equal(1, host.Count(2));
            }
        }

        [Fact]
        public void Timers_BreakStopsThemWithoutComplete()
        {
            using (var host = new DiagramHost())
            {
                // breaker completes at 3 s and breaks only linear; change and instant run on
                // without any break.
                var linear = host.Add("LinearTimerElement", new { Time = 5f, TimeStep = 2 });
                var change = host.Add("ChangeValueTimer", new { From = 0f, To = 10f, Time = 2f });
                var instant = host.Add("ChangeValueTimer", new { From = 0f, To = 10f });
                var breaker = host.Add("DelayElement", new { Delay = 3f });
                StartInto(host, linear);
                StartInto(host, change);
                StartInto(host, instant);
                StartInto(host, breaker);
                host.Link(breaker, "Complete", linear, "Break");
                host.Link(linear, "Step", host.Probe(1), "EmptyMessage");
                host.Link(linear, "Complete", host.Probe(2), "EmptyMessage");
                host.Link(change, "Value", host.Probe(3), "DataMessage");
                host.Link(change, "Complete", host.Probe(4), "EmptyMessage");
                host.Link(instant, "Value", host.Probe(5), "DataMessage");

                // Eight seconds outlast every element here: linear's Time of 5 s, change's 2 s and
                // breaker's 3 s.
                host.Run(8f);

                // linear is expected to report exactly one Step before the break at 3 s and never
                // to complete, even though its own 5 s would end within the run.
                Assert.Equal(1, host.Count(1));
                Assert.Equal(0, host.Count(2));
                // Only the last value of change is pinned, as its To value of 10; the number and
                // size of the earlier values are left unchecked.
                var values = host.Values(3);
                Assert.Equal(10f, (float)values[values.Length - 1]);
                Assert.Equal(1, host.Count(4));
                // A time of zero gives To at once.
                Assert.Equal(new object[] { 10f }, host.Values(5));
            }
        }

        [Fact]
        public void Loops_EmitEachValueThenComplete()
        {
            using (var host = new DiagramHost())
            {
                // From 0 to 10 by 3 gives 0, 3, 6 and 9. The next value, 12, passes To, so the
                // test expects no more values after 9.
                var loop = host.Add("ForLoop", new { From = 0, To = 10, Step = 3 });
                // The array's contents are set through its _value field, and ForEachInt reads them
                // through its linked Variable rather than through an input port.
                var array = host.Add("VariableArrayInt", new { _value = new[] { 4, 5 } });
                var each = host.Add("ForEachInt");
                host.LinkVariable(each, "Variable", array);
                StartInto(host, loop, "Do");
                host.Link(loop, "ReturnValue", host.Probe(1), "DataMessage");
                // Chaining the loop's Complete into each's Do makes the shared probe 1 see the
                // ForLoop values before the array values, which is the order the assert checks.
                host.Link(loop, "Complete", each, "Do");
                host.Link(each, "ReturnValue", host.Probe(1), "DataMessage");
                host.Link(each, "Complete", host.Probe(2), "EmptyMessage");

                host.Run();

                Assert.Equal(new object[] { 0, 3, 6, 9, 4, 5 }, host.Values(1));
                Assert.Equal(1, host.Count(2));
            }
        }

        [Fact]
        public void Branches_TakeTheOutputOfTheirCondition()
        {
            using (var host = new DiagramHost())
            {
                // 3 is less than the ValueForCompare of 5, so less should take True. That output
                // fires a, b and probe 1.
                var less = host.Add("IfInt", new { HideFlag = 0, Condition = (int)BranchingConditionType.Less, ValueForCompare = 5 });
                var equal = host.Add("IfStringEqual", new { HideFlag = 0, ValueForCompare = "b" });
                var three = host.Add("SendInt", new { Value = 3 });
                var a = host.Add("SendString", new { Value = "a" });
                var b = host.Add("SendString", new { Value = "b" });
                StartInto(host, three, "Input");
                host.Link(three, "Output", less, "CompareWithInternal");
                host.Link(three, "Output", less, "FirstValue");
                // The True output is linked to a before b, so "a" goes to equal as FirstValue,
                // while "b" goes to both SecondValue and CompareWithInternal.
                host.Link(less, "True", a, "Input");
                host.Link(a, "Output", equal, "FirstValue");
                host.Link(less, "True", b, "Input");
                host.Link(b, "Output", equal, "SecondValue");
                host.Link(b, "Output", equal, "CompareWithInternal");
                host.Link(less, "True", host.Probe(1), "EmptyMessage");
                host.Link(less, "False", host.Probe(2), "EmptyMessage");
                host.Link(equal, "True", host.Probe(3), "EmptyMessage");
                host.Link(equal, "False", host.Probe(4), "EmptyMessage");

                host.Run();

                Assert.Equal(1, host.Count(1));
                Assert.Equal(0, host.Count(2));
                // The two checks that equal receives are expected to split into exactly one True
                // and one False.
                Assert.Equal(1, host.Count(3));
                Assert.Equal(1, host.Count(4));
            }
        }

        [Fact]
        public void PassThrough_FiresWhenAllInputsMeetTheCondition()
        {
            using (var host = new DiagramHost())
            {
                // Both inputs are fed from the same true SendBool, so under AllTrue the element
                // should fire ConditionDone once and ConditionFail never.
                var pass = host.Add("PassThrough", new { NumberOfInputPoints = 2, Сondition = (int)PassThroughConditionType.AllTrue });
                var yes = host.Add("SendBool", new { Value = true });
                StartInto(host, yes, "Input");
                host.Link(yes, "Output", pass, "Value 1");
                host.Link(yes, "Output", pass, "Value 2");
                host.Link(pass, "ConditionDone", host.Probe(1), "EmptyMessage");
                host.Link(pass, "ConditionFail", host.Probe(2), "EmptyMessage");

                host.Run();

                Assert.Equal(1, host.Count(1));
                Assert.Equal(0, host.Count(2));
            }
        }

        [Fact]
        public void Switch_TakesTheOutputOfTheMatchingCaseOrDefault()
        {
            using (var host = new DiagramHost())
            {
                var choose = host.Add("SwitchInt", new { Cases = new[] { 1, 2 } });
                var two = host.Add("SendInt", new { Value = 2 });
                var nine = host.Add("SendInt", new { Value = 9 });
                var start = host.Add("StartElement");
                // The last argument orders the two links of this one StartElement, so 2 is sent
                // before 9.
                host.Link(start, "DoStart", two, "Input", 0);
                host.Link(start, "DoStart", nine, "Input", 1);
                host.Link(two, "Output", choose, "Value");
                host.Link(nine, "Output", choose, "Value");
                host.Link(choose, "1", host.Probe(1), "EmptyMessage");
                host.Link(choose, "2", host.Probe(2), "EmptyMessage");
                host.Link(choose, "Default", host.Probe(3), "EmptyMessage");

                host.Run();

                // 2 matches the case "2", while 9 matches no case and should go to Default; case
                // "1" never fires.
                Assert.Equal(0, host.Count(1));
                Assert.Equal(1, host.Count(2));
                Assert.Equal(1, host.Count(3));
            }
        }

        [Fact]
        public void GoToDiagram_ReachesOnlyTheComeFromOfItsDiagrams()
        {
            using (var host = new DiagramHost())
            {
                // The receivers swap FromId and ToId. comeFrom, from B to A, answers the goTo from
                // A to B, while otherSender, from B to C, must not receive the 4.
                var goTo = host.Add("GoToDiagram", new { DiagramId = new { FromId = "A", ToId = "B" } });
                var comeFrom = host.Add("ComeFromDiagram", new { DiagramId = new { FromId = "B", ToId = "A" } });
                var otherSender = host.Add("ComeFromDiagram", new { DiagramId = new { FromId = "B", ToId = "C" } });
                var send = host.Add("SendInt", new { Value = 4 });
                StartInto(host, send, "Input");
                host.Link(send, "Output", goTo, "Data");
                host.Link(comeFrom, "Data", host.Probe(1), "DataMessage");
                host.Link(otherSender, "Data", host.Probe(2), "DataMessage");

                host.Run();

                Assert.Equal(new object[] { 4 }, host.Values(1));
                Assert.Equal(0, host.Count(2));
            }
        }

        [Fact]
        public void SentMessage_ReachesTheReceiveMessageOfItsId()
        {
            using (var host = new DiagramHost())
            {
                // A message with Id 10 should reach only the ReceiveMessageElement with the same
                // Id and carry the float 1.5 unchanged; the receiver with Id 11 stays silent.
                var send = host.Add("SendMessageElement", new { Message = new { Id = 10 } });
                var receive = host.Add("ReceiveMessageElement", new { Message = new { Id = 10 } });
                var other = host.Add("ReceiveMessageElement", new { Message = new { Id = 11 } });
                var value = host.Add("SendFloat", new { Value = 1.5f });
                StartInto(host, value, "Input");
                host.Link(value, "Output", send, "DataMessage");
                host.Link(receive, "DataMessage", host.Probe(1), "DataMessage");
                host.Link(other, "DataMessage", host.Probe(2), "DataMessage");

                host.Run();

                Assert.Equal(new object[] { 1.5f }, host.Values(1));
                Assert.Equal(0, host.Count(2));
            }
        }

        [Fact]
        public void StopDiagram_StopsTheInstanceAndCompletes()
        {
            using (var host = new DiagramHost())
            {
                // The host diagram has no elements; Run is called here to start the engine and
                // obtain the controller that will run the instance.
                var controller = host.Run();
                var instance = Player.FirstScene.NewDiagram("Instance");
                // Elements are added by full type name with JSON settings, and links refer to the
                // Id of each new element.
                var input = instance.Elements.AddElement(typeof(InstanceDiagram).FullName, Vector2.zero, "{}").Id;
                var stopper = instance.Elements.AddElement(typeof(StopDiagram).FullName, Vector2.zero, "{}").Id;
                var update = instance.Elements.AddElement(typeof(UpdateElement).FullName, Vector2.zero, "{}").Id;
                var updated = instance.Elements.AddElement(typeof(SendMessageElement).FullName, Vector2.zero, "{\"Message\":{\"Id\":1}}").Id;
                var done = instance.Elements.AddElement(typeof(SendMessageElement).FullName, Vector2.zero, "{\"Message\":{\"Id\":2}}").Id;
                // The instance element's InstanceId tells StopDiagram which instance to stop;
                // StopDiagram's Complete then sends the message with Id 2.
                instance.Links.AddLink(input, stopper, "InstanceId", "InstanceId");
                instance.Links.AddLink(stopper, done, "Complete", "EmptyMessage");
                // UpdateElement sends the message with Id 1 on each DoUpdate, so a zero count
                // shows the instance stopped before any update reached it.
                instance.Links.AddLink(update, updated, "DoUpdate", "EmptyMessage");

                controller.RunDiagramInstance(instance, null);
                EngineLoop.Run(0.1f);

                Assert.Equal(1, host.Count(2));
                Assert.Equal(0, host.Count(1));
                // Stopping the instance must also remove its UpdateElement from the scene within
                // the 0.1 s run.
                Assert.Empty(Object.FindObjectsOfType<UpdateElement>());
            }
        }
    }
}
