/*
 * Exercises a diagram's data elements (variables, lists, arrays, hashtables, random generators and
 * casts) by building each diagram through DiagramHost, queuing inputs through Steps and reading
 * what the probes received after one Run. Steps links every input to a single Start element's
 * DoStart output with a rising call order, so inputs reach the elements in the order the test
 * writes them. Probe ids group the outputs, and the asserts compare each group's values or counts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    /// <summary>
    /// Drives a diagram from one Start element: each step is a link of DoStart, in call order, either straight to an
    /// input (Signal) or through a Send element of the value's type (Send).
    /// </summary>
    internal sealed class Steps
    {
        private readonly DiagramHost _host;
        private readonly string _start;
        /// <summary>
        /// Call order for the next DoStart link; it rises by one on each Signal, including the
        /// Signal that each Send makes, so the Start element fires its links in the order the test
        /// wrote them.
        /// </summary>
        private int _order;

        public Steps(DiagramHost host)
        {
            _host = host;
            // Each Steps adds its own Start element, and all of its links hang off that one
            // element's DoStart output.
            _start = host.Add("StartElement");
        }

        public void Signal(string target, string input)
        {
            _host.Link(_start, "DoStart", target, input, _order++);
        }

        /// <summary>
        /// Adds a Send element named after the value's runtime type, stores the value as its Value
        /// setting, triggers it from DoStart in turn and links its Output to the target input. For
        /// example, Send(5, x, "Get") sees an Int32, so "SendInt32", renamed below to "SendInt".
        /// </summary>
        public void Send(object value, string target, string input)
        {
            string type;
            object json;
            switch (value)
            {
                // Unity vectors and colors are written as anonymous objects of their components,
                // so their settings JSON holds only x, y, z, w or r, g, b, a.
                case Vector2 v: type = "SendVector2"; json = new { v.x, v.y }; break;
                case Vector3 v: type = "SendVector3"; json = new { v.x, v.y, v.z }; break;
                case Vector4 v: type = "SendVector4"; json = new { v.x, v.y, v.z, v.w }; break;
                case Color c: type = "SendColor"; json = new { c.r, c.g, c.b, c.a }; break;
                // Other values use their CLR type name with the first letter upper-cased: a string
                // gives "SendString" and a float gives "SendSingle".
                default: type = "Send" + char.ToUpper(value.GetType().Name[0]) + value.GetType().Name.Substring(1); json = value; break;
            }
            // These three renames map the CLR names of int, float and bool to the element names
            // the diagram uses.
            if (type == "SendInt32") type = "SendInt";
            if (type == "SendSingle") type = "SendFloat";
            if (type == "SendBoolean") type = "SendBool";
            var send = _host.Add(type, new { Value = json });
            Signal(send, "Input");
            // The Output link gets no call order; only the DoStart links are ordered.
            _host.Link(send, "Output", target, input);
        }
    }

    public class DataElementTests
    {
        [Fact]
        public void SetGetVariable_SetsAndGetsAndTheSubscriberFiresOnChange()
        {
            using (var host = new DiagramHost())
            {
                // The variable starts at 1 and the SetGet element holds 5 as its own Value
                // setting, so both set inputs write 5.
                var variable = host.Add("VariableInt", new { _value = 1 });
                var setGet = host.Add("SetGetVariableInt", new { Value = 5 });
                var subscriber = host.Add("SubscriberVariableInt");
                host.LinkVariable(setGet, "Variable", variable);
                host.LinkVariable(subscriber, "Variable", variable);
                var steps = new Steps(host);
                // Get before any set returns the initial 1. SetExternal writes the sent 5,
                // SetInternal writes its own 5 again, and the last Get returns 5.
                steps.Signal(setGet, "Get");
                steps.Send(5, setGet, "SetExternal");
                steps.Signal(setGet, "SetInternal");
                steps.Signal(setGet, "Get");
                host.Link(setGet, "ReturnValue", host.Probe(1), "DataMessage");
                host.Link(setGet, "CompleteSet", host.Probe(2), "EmptyMessage");
                host.Link(subscriber, "OnChanged", host.Probe(3), "EmptyMessage");
                host.Link(subscriber, "OnSet", host.Probe(4), "DataMessage");

                host.Run();

                // OnChanged fires once because only the first set moves the value from 1 to 5.
                // OnSet and CompleteSet fire for both sets.
                Assert.Equal(new object[] { 1, 5 }, host.Values(1));
                Assert.Equal(2, host.Count(2));
                Assert.Equal(1, host.Count(3));
                Assert.Equal(new object[] { 5, 5 }, host.Values(4));
            }
        }

        [Fact]
        public void List_AddsRemovesCountsFindsGetsAndSamples()
        {
            using (var host = new DiagramHost())
            {
                var list = host.Add("VariableList");
                var items = host.Add("ListItems");
                var count = host.Add("ListCount");
                var contains = host.Add("ListContains");
                var setGet = host.Add("ListSetGet");
                // Sampling 0 walks the list in order and Sampling 2 shuffles it; with Loop off,
                // both stop after one pass.
                var sequence = host.Add("ListSampling", new { Sampling = 0, Loop = false });
                var shuffle = host.Add("ListSampling", new { Sampling = 2, Loop = false });
                foreach (var element in new[] { items, count, contains, setGet, sequence, shuffle })
                {
                    host.LinkVariable(element, "Variable", list);
                }
                var steps = new Steps(host);
                // After adding 3, "b" and 9 and removing 3, the list is ["b", 9]. Contains gives
                // true for "b" and false for 3, the count is 2, index 1 is 9 and index 2 is out of
                // range.
                steps.Send(3, items, "Add");
                steps.Send("b", items, "Add");
                steps.Send(9, items, "Add");
                steps.Send(3, items, "Remove");
                steps.Send("b", contains, "Contains");
                steps.Send(3, contains, "Contains");
                steps.Signal(count, "GetCount");
                steps.Send(1, setGet, "Get");
                steps.Send(2, setGet, "Get");
                // Three steps over two items: each sampler gives both items and then one Complete
                // on the third step.
                for (int i = 0; i < 3; i++)
                {
                    steps.Signal(sequence, "DoStep");
                    steps.Signal(shuffle, "DoStep");
                }
                host.Link(items, "Complete", host.Probe(1), "EmptyMessage");
                host.Link(contains, "Result", host.Probe(2), "DataMessage");
                host.Link(count, "Result", host.Probe(3), "DataMessage");
                host.Link(setGet, "ReturnValue", host.Probe(4), "DataMessage");
                host.Link(sequence, "ItemValue", host.Probe(5), "DataMessage");
                host.Link(sequence, "Complete", host.Probe(6), "EmptyMessage");
                host.Link(shuffle, "ItemValue", host.Probe(7), "DataMessage");
                host.Link(shuffle, "Complete", host.Probe(8), "EmptyMessage");

                host.Run();

                // Four Completes: three Adds and one Remove.
                Assert.Equal(4, host.Count(1));
                Assert.Equal(new object[] { true, false }, host.Values(2));
                Assert.Equal(new object[] { 2 }, host.Values(3));
                Assert.Equal(new object[] { 9 }, host.Values(4));
                Assert.Contains(host.Log, l => l.Contains("index out of range"));
                Assert.Equal(new object[] { "b", 9 }, host.Values(5));
                Assert.Equal(1, host.Count(6));
                // Shuffle order is random, so its two values are sorted by text before comparing.
                Assert.Equal(new object[] { 9, "b" }, host.Values(7).OrderBy(v => v.ToString()).ToArray());
                Assert.Equal(1, host.Count(8));
            }
        }

        [Fact]
        public void Array_GetsFindsAndSamplesInEachMode()
        {
            using (var host = new DiagramHost())
            {
                // For the array [4, 5, 6], index 1 is 5 and index 3 is out of range. 6 is found at
                // index 2, and 7 is not found, which is reported as -1.
                var array = host.Add("VariableArrayInt", new { _value = new[] { 4, 5, 6 } });
                var items = host.Add("ArrayIntItems");
                var sequence = host.Add("ArrayIntSampling", new { Sampling = 0, Loop = false });
                var looped = host.Add("ArrayIntSampling", new { Sampling = 0, Loop = true });
                var random = host.Add("ArrayIntSampling", new { Sampling = 1 });
                var shuffle = host.Add("ArrayIntSampling", new { Sampling = 2, Loop = true });
                // From 0 To 6 fires ReturnValue seven times, as the looped sampler's seven values
                // show, so each sampler gets seven DoSteps.
                var loop = host.Add("ForLoop", new { From = 0, To = 6, Step = 1 });
                foreach (var element in new[] { items, sequence, looped, random, shuffle })
                {
                    host.LinkVariable(element, "Variable", array);
                }
                var steps = new Steps(host);
                steps.Send(1, items, "Get");
                steps.Send(3, items, "Get");
                steps.Send(6, items, "Contains");
                steps.Send(7, items, "Contains");
                steps.Signal(loop, "Do");
                host.Link(loop, "ReturnValue", sequence, "DoStep");
                host.Link(loop, "ReturnValue", looped, "DoStep");
                host.Link(loop, "ReturnValue", random, "DoStep");
                host.Link(loop, "ReturnValue", shuffle, "DoStep");
                // When the loop ends, the in-order sampler is reset (call order 0) before one more
                // step (call order 1), so that step starts again at 4.
                host.Link(loop, "Complete", sequence, "Reset", 0);
                host.Link(loop, "Complete", sequence, "DoStep", 1);
                host.Link(items, "ReturnValue", host.Probe(1), "DataMessage");
                host.Link(items, "Result", host.Probe(2), "DataMessage");
                host.Link(items, "Index", host.Probe(3), "DataMessage");
                host.Link(sequence, "ItemValue", host.Probe(4), "DataMessage");
                host.Link(sequence, "Complete", host.Probe(5), "EmptyMessage");
                host.Link(looped, "ItemValue", host.Probe(6), "DataMessage");
                host.Link(random, "ItemValue", host.Probe(7), "DataMessage");
                host.Link(shuffle, "ItemValue", host.Probe(8), "DataMessage");

                host.Run();

                Assert.Equal(new object[] { 5 }, host.Values(1));
                Assert.Contains(host.Log, l => l.Contains("index out of range"));
                Assert.Equal(new object[] { true, false }, host.Values(2));
                Assert.Equal(new object[] { 2, -1 }, host.Values(3));
                // The non-looped sampler gives 4, 5 and 6, then only one Complete for its four
                // spare steps, then 4 after the reset.
                Assert.Equal(new object[] { 4, 5, 6, 4 }, host.Values(4));
                Assert.Equal(1, host.Count(5));
                // The looped sampler wraps after 6, and the random sampler's picks stay within the
                // array's values.
                Assert.Equal(new object[] { 4, 5, 6, 4, 5, 6, 4 }, host.Values(6));
                Assert.Equal(7, host.Count(7));
                Assert.All(host.Values(7), v => Assert.InRange((int)v, 4, 6));
                var shuffled = host.Values(8).Cast<int>().ToArray();
                // With Loop on, shuffle yields each item once per pass, so the first and the
                // second run of three are each a permutation of 4, 5, 6. The seventh value is not
                // checked.
                Assert.Equal(new[] { 4, 5, 6 }, shuffled.Take(3).OrderBy(v => v));
                Assert.Equal(new[] { 4, 5, 6 }, shuffled.Skip(3).Take(3).OrderBy(v => v));
            }
        }

        [Fact]
        public void Hashtable_AddsGetsSetsFindsRemovesAndClears()
        {
            using (var host = new DiagramHost())
            {
                var table = host.Add("VariableHashtable");
                // The pair element's Pair output feeds items.Add, so the keys and values sent to
                // the pair become table entries.
                var pair = host.Add("HashtableCreatePair");
                var items = host.Add("HashtableItems");
                var setGet = host.Add("HashtableSetGet");
                var contains = host.Add("HashtableContains");
                foreach (var element in new[] { items, setGet, contains })
                {
                    host.LinkVariable(element, "Variable", table);
                }
                host.Link(pair, "Pair", items, "Add");
                var steps = new Steps(host);
                steps.Send("a", pair, "Key");
                steps.Send(1, pair, "Value");
                steps.Send("b", pair, "Key");
                // Get of "a" returns 1. SetValueToKey stores 7 under "b", which Get then returns.
                // After "a" is removed its Get yields no ReturnValue, so only 1 and 7 reach probe
                // 2.
                steps.Send("a", setGet, "Get");
                steps.Send("b", setGet, "Key");
                steps.Send(7, setGet, "SetValueToKey");
                steps.Send("b", setGet, "Get");
                steps.Send("a", items, "Remove");
                steps.Send("a", setGet, "Get");
                steps.Send("a", contains, "ContainsKey");
                steps.Send("b", contains, "ContainsKey");
                steps.Send(7, contains, "ContainsValue");
                steps.Signal(items, "Clear");
                host.Link(items, "Complete", host.Probe(1), "EmptyMessage");
                host.Link(setGet, "ReturnValue", host.Probe(2), "DataMessage");
                host.Link(setGet, "CompleteSet", host.Probe(3), "EmptyMessage");
                host.Link(contains, "Result", host.Probe(4), "DataMessage");

                host.Run();

                Assert.Equal(4, host.Count(1));
                Assert.Equal(new object[] { 1, 7 }, host.Values(2));
                Assert.Equal(1, host.Count(3));
                // After the removal "a" is no longer a key, while "b" and the value 7 are both
                // found.
                Assert.Equal(new object[] { false, true, true }, host.Values(4));
            }
        }

        [Fact]
        public void Random_ValuesStayInTheirRanges()
        {
            using (var host = new DiagramHost())
            {
                // DefaultMax 4 is exclusive for ints: all 40 results fall in 1 to 3.
                var ints = host.Add("RandomRangeInt", new { DefaultMin = 1, DefaultMax = 4 });
                var floats = host.Add("RandomRangeFloat", new { DefaultMin = -1f, DefaultMax = 1f });
                var color = host.Add("RandomColor", new { IncludeAlpha = false });
                // The border at 6 has weight 0, so all 40 throws give 5.
                var dice = host.Add("ThrowDice", new { Borders = new[] { new { Value = 5f, Propability = 3f }, new { Value = 6f, Propability = 0f } } });
                var indices = host.Add("RandomIndices", new { DefaultLengthValue = 4 });
                // From 0 To 39 gives 40 iterations, each driving the int, float, color and dice
                // elements once.
                var loop = host.Add("ForLoop", new { From = 0, To = 39, Step = 1 });
                var steps = new Steps(host);
                // SetMin 0.5 reaches the float element before the loop starts, raising its lower
                // bound from -1.
                steps.Send(0.5f, floats, "SetMin");
                steps.Signal(indices, "Do");
                steps.Signal(loop, "Do");
                foreach (var element in new[] { ints, floats })
                {
                    host.Link(loop, "ReturnValue", element, "Do");
                }
                host.Link(loop, "ReturnValue", color, "Random");
                host.Link(loop, "ReturnValue", dice, "Throw");
                host.Link(ints, "Result", host.Probe(1), "DataMessage");
                host.Link(floats, "Result", host.Probe(2), "DataMessage");
                host.Link(color, "Result", host.Probe(3), "DataMessage");
                host.Link(dice, "Value", host.Probe(4), "DataMessage");
                host.Link(indices, "Index", host.Probe(5), "DataMessage");

                host.Run();

                var intValues = host.Values(1).Cast<int>().ToArray();
                Assert.Equal(40, intValues.Length);
                Assert.All(intValues, v => Assert.InRange(v, 1, 3));
                // Requiring more than one distinct value catches a generator that keeps returning
                // the same number.
                Assert.True(intValues.Distinct().Count() > 1);
                Assert.All(host.Values(2), v => Assert.InRange((float)v, 0.5f, 1f));
                Assert.All(host.Values(3).Cast<Color>(), c =>
                {
                    Assert.InRange(c.r, 0f, 1f);
                    Assert.InRange(c.b, 0f, 1f);
                    // IncludeAlpha false leaves alpha at 1.
                    Assert.Equal(1f, c.a);
                });
                Assert.Equal(Enumerable.Repeat((object)5f, 40), host.Values(4));
                // Length 4 gives four indices, each of 0 to 3 once, in any order.
                Assert.Equal(new[] { 0, 1, 2, 3 }, host.Values(5).Cast<int>().OrderBy(v => v));
            }
        }

        [Fact]
        public void Casts_ConvertTheirValues()
        {
            using (var host = new DiagramHost())
            {
                var toInt = host.Add("FloatToInt");
                var toQuaternion = host.Add("EulerToQuaternion");
                var steps = new Steps(host);
                // FloatToInt truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
                steps.Send(2.7f, toInt, "Value");
                steps.Send(-2.7f, toInt, "Value");
                steps.Send(new Vector3(0f, 90f, 0f), toQuaternion, "Euler");
                host.Link(toInt, "ReturnValue", host.Probe(1), "DataMessage");
                host.Link(toQuaternion, "Quater", host.Probe(2), "DataMessage");

                host.Run();

                Assert.Equal(new object[] { 2, -2 }, host.Values(1));
                // A 90 degree turn about y maps forward to right. Vector3 == compares
                // approximately, so float error in the quaternion does not fail the check.
                var rotated = (Quaternion)host.Values(2)[0] * Vector3.forward;
                Assert.True(rotated == Vector3.right, rotated.ToString());
            }
        }
    }
}
