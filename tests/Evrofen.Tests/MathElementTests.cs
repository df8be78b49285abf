/*
 * Drives math, vector and color diagram elements through a DiagramHost. Each element is added with
 * its settings, inputs are sent through Steps, and outputs are linked to numbered probes. After
 * host.Run, each probe's recorded values are compared with results worked out by hand. The sends
 * are written before the output links, yet their results reach the probes, so the sends take
 * effect when host.Run runs the diagram. Several outputs may share one probe id; their values then
 * collect in one list in the order the asserts expect.
 */
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class MathElementTests
    {
        /// <summary>Adds the element, sends each value to its input and probes its output under the given id.</summary>
        private static string Apply(DiagramHost host, Steps steps, int probe, string type, object settings, string input, string output, params object[] values)
        {
            var element = host.Add(type, settings);
            // Each value is a separate send, in order, so the element gives one result per value
            // and the probe's list has as many entries.
            foreach (var value in values)
            {
                steps.Send(value, element, input);
            }
            host.Link(element, output, host.Probe(probe), "DataMessage");
            return element;
        }

        [Fact]
        public void SingleOperations_TransformEachOperand()
        {
            using (var host = new DiagramHost())
            {
                var steps = new Steps(host);
                // The int variant (OperandType 0) turns -3 into 3, and the float variant (1) turns
                // -2.5 into 2.5.
                Apply(host, steps, 1, "MathAbs", new { OperandType = 0 }, "Operand", "Result", -3);
                Apply(host, steps, 2, "MathAbs", new { OperandType = 1 }, "Operand", "Result", -2.5f);
                // 2.5 → 2 and 3.5 → 4: halves round to the even neighbour, as Mathf.Round does.
                Apply(host, steps, 4, "MathRound", null, "Operand", "Result", 2.5f, 3.5f);
                // Keys (0, 0) and (1, 2) with tangent 2 at both ends give a Hermite segment whose
                // tangents match the straight line of slope 2. At t = 0.5 this is 0·0.5 + 2·0.125
                // + 2·0.5 − 2·0.125 = 1, checked to four decimals.
                var curve = host.Add("VariableAnimationCurve", new { _value = new { keys = new[] { new { time = 0f, value = 0f, inTangent = 2f, outTangent = 2f }, new { time = 1f, value = 2f, inTangent = 2f, outTangent = 2f } } } });
                var mathCurve = Apply(host, steps, 11, "MathCurve", null, "Tt", "ReturnValue", 0.5f);
                host.LinkVariable(mathCurve, "Curve", curve);

                host.Run();

                Assert.Equal(new object[] { 3 }, host.Values(1));
                Assert.Equal(new object[] { 2.5f }, host.Values(2));
                Assert.Equal(new object[] { 2f, 4f }, host.Values(4));
                Assert.Equal(1f, (float)host.Values(11)[0], 4);
            }
        }

        [Fact]
        public void Operations_UseTheirInternalAndExternalOperands()
        {
            using (var host = new DiagramHost())
            {
                var steps = new Steps(host);
                // The internal operand 10 is added to both external ones. The test expects one
                // result per full set: 3 and 4 give 10+3+4 = 17, and the lone later 1 on Operand 2
                // adds nothing to probe 1.
                var add = host.Add("MathAdditionInt", new { NumberOfOperands = 2, InternalOperand = 10 });
                // The operands arrive in reverse order and still give one result: 2 × 1.5 × 3 = 9.
                var multiply = host.Add("MathMultiplificationFloat", new { NumberOfOperands = 2, InternalOperand = 2f });
                steps.Send(3, add, "Operand 1");
                steps.Send(4, add, "Operand 2");
                steps.Send(1, add, "Operand 2");
                steps.Send(1.5f, multiply, "Operand 2");
                steps.Send(3f, multiply, "Operand 1");
                host.Link(add, "Result", host.Probe(1), "DataMessage");
                host.Link(multiply, "Result", host.Probe(2), "DataMessage");
                // With the range 0..10, 15 gives 10. After SetMax 5, 15 gives 5 and −3 gives 0.
                // SetMax itself gives no result, so probe 3 holds three values.
                var clamp = host.Add("MathClampInt", new { DefaultMin = 0, DefaultMax = 10 });
                steps.Send(15, clamp, "Operand");
                steps.Send(5, clamp, "SetMax");
                steps.Send(15, clamp, "Operand");
                steps.Send(-3, clamp, "Operand");
                host.Link(clamp, "Result", host.Probe(3), "DataMessage");
                // 5 out of a maximum of 20 gives 0.25; after SetMax 10, the same 5 gives 0.5.
                var normalize = Apply(host, steps, 4, "MathNormalize", new { DefaultMax = 20f }, "Operand", "Result", 5f);
                steps.Send(10f, normalize, "SetMax");
                steps.Send(5f, normalize, "Operand");
                // From 0 to 10 at t = 0.25 gives 2.5; after SetTo 20, t = 0.5 gives 10.
                var lerp = Apply(host, steps, 5, "MathLerp", new { DefaultFrom = 0f, DefaultTo = 10f }, "Tt", "Result", 0.25f);
                steps.Send(20f, lerp, "SetTo");
                steps.Send(0.5f, lerp, "Tt");

                host.Run();

                Assert.Equal(new object[] { 17 }, host.Values(1));
                Assert.Equal(new object[] { 9f }, host.Values(2));
                Assert.Equal(new object[] { 10, 5, 0 }, host.Values(3));
                Assert.Equal(new object[] { 0.25f, 0.5f }, host.Values(4));
                Assert.Equal(new object[] { 2.5f, 10f }, host.Values(5));
            }
        }

        [Fact]
        public void VectorOperations_WorkForEachVectorSize()
        {
            using (var host = new DiagramHost())
            {
                var steps = new Steps(host);
                int probe = 0;
                // Adds a two-input element of the given size, sends First and Second, links Result
                // to the next probe id and returns that id. The ten calls below therefore use
                // probes 1 to 10, which is why magnitude and normalize get 11 and 12.
                System.Func<string, int, object, object, int> two = (type, size, first, second) =>
                {
                    // Size 0 takes Vector2, 1 takes Vector3 and 2 takes Vector4, matching the
                    // inputs sent to each.
                    var element = host.Add(type, new { Vector = size });
                    steps.Send(first, element, "First");
                    steps.Send(second, element, "Second");
                    host.Link(element, "Result", host.Probe(++probe), "DataMessage");
                    return probe;
                };
                var add2 = two("VectorAddition", 0, new Vector2(1, 2), new Vector2(3, 4));
                var add3 = two("VectorAddition", 1, new Vector3(1, 2, 3), new Vector3(3, 4, 5));
                var add4 = two("VectorAddition", 2, new Vector4(1, 2, 3, 4), new Vector4(1, 1, 1, 1));
                var subtract = two("VectorSubtraction", 1, new Vector3(3, 1, 0), new Vector3(1, 1, 1));
                var cross3 = two("VectorCross", 1, Vector3.right, Vector3.up);
                // For the 2- and 4-sized cross products the test expects Vector3.zero, while the
                // 3-sized right × up gives forward.
                var cross2 = two("VectorCross", 0, Vector2.right, Vector2.up);
                var cross4 = two("VectorCross", 2, new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0));
                // 1·2 + 2·0 + 3·1 + 4·1 = 9.
                var dot = two("VectorDot", 2, new Vector4(1, 2, 3, 4), new Vector4(2, 0, 1, 1));
                var distance = two("VectorDistance", 0, new Vector2(0, 0), new Vector2(3, 4));
                var angle = two("VectorAngle", 1, Vector3.right, Vector3.up);
                // √(1 + 4 + 4 + 16) = √25 = 5, recorded on probe 11.
                var magnitude = Apply(host, steps, ++probe, "VectorMagnitude", new { Vector = 2 }, "Vector4In", "Magnitude", new Vector4(1, 2, 2, 4));
                // (3, 4) divided by its length 5 gives (0.6, 0.8). The assert uses Vector2's ==,
                // which allows small float error, instead of Assert.Equal.
                Apply(host, steps, ++probe, "VectorNormalize", new { Vector = 0 }, "Vector2In", "Vector2Out", new Vector2(3, 4));
                var coordinates = host.Add("VectorGetCoordinate", new { Vector = 1 });
                steps.Send(new Vector3(7, 8, 9), coordinates, "Vector3In");
                foreach (var axis in new[] { "X", "Y", "Z" })
                {
                    // X, Y and Z all feed probe 20, and the assert expects their values in that
                    // order.
                    host.Link(coordinates, axis, host.Probe(20), "DataMessage");
                }
                // The default is (0, 0, 0, 1). After X = 5 and Z = 6 and one Set, the unsent Y and
                // W keep their defaults, giving (5, 0, 6, 1).
                var build = host.Add("VectorSetCoordinate", new { Vector = 2, DefaultValue = new { x = 0f, y = 0f, z = 0f, w = 1f } });
                steps.Send(5f, build, "X");
                steps.Send(6f, build, "Z");
                steps.Signal(build, "Set");
                host.Link(build, "Vector4", host.Probe(21), "DataMessage");
                Apply(host, steps, 22, "VectorMultiplification", new { Vector = 1, InternalOperand = 2f }, "Vector3In", "Result", new Vector3(1, 2, 3));
                // The expected (1, 2, 3) is half of DefaultTo (2, 4, 6), which means the unset
                // From starts at zero.
                Apply(host, steps, 24, "Vector3Lerp", new { DefaultTo = new { x = 2f, y = 4f, z = 6f } }, "Tt", "Result", 0.5f);
                var direction = host.Add("VectorDirection", new { Vector = 1, DirectionType = (int)Elements.DirectionTypeEnum.Back });
                // The Get signal is sent before the Back output is linked, and its result still
                // reaches probe 27.
                steps.Signal(direction, "Get");
                host.Link(direction, "Back", host.Probe(27), "DataMessage");

                host.Run();

                Assert.Equal(new object[] { new Vector2(4, 6) }, host.Values(add2));
                Assert.Equal(new object[] { new Vector3(4, 6, 8) }, host.Values(add3));
                Assert.Equal(new object[] { new Vector4(2, 3, 4, 5) }, host.Values(add4));
                Assert.Equal(new object[] { new Vector3(2, 0, -1) }, host.Values(subtract));
                Assert.Equal(new object[] { Vector3.forward }, host.Values(cross3));
                Assert.Equal(new object[] { Vector3.zero }, host.Values(cross2));
                Assert.Equal(new object[] { Vector3.zero }, host.Values(cross4));
                Assert.Equal(new object[] { 9f }, host.Values(dot));
                Assert.Equal(new object[] { 5f }, host.Values(distance));
                Assert.Equal(90f, (float)host.Values(angle)[0], 3);
                Assert.Equal(new object[] { 5f }, host.Values(11));
                Assert.True((Vector2)host.Values(12)[0] == new Vector2(0.6f, 0.8f));
                Assert.Equal(new object[] { 7f, 8f, 9f }, host.Values(20));
                Assert.Equal(new object[] { new Vector4(5, 0, 6, 1) }, host.Values(21));
                Assert.Equal(new object[] { new Vector3(2, 4, 6) }, host.Values(22));
                Assert.Equal(new object[] { new Vector3(1, 2, 3) }, host.Values(24));
                Assert.Equal(new object[] { Vector3.back }, host.Values(27));
            }
        }

        [Fact]
        public void Colors_SplitBuildLerpAndFormatAsHtml()
        {
            using (var host = new DiagramHost())
            {
                var steps = new Steps(host);
                var orange = new Color(1f, 0.5f, 0f, 1f);
                var split = host.Add("ColorGetRGBA");
                // Orange goes to Get, and all four channels feed probe 1 in R, G, B, A order.
                steps.Send(orange, split, "Get");
                foreach (var channel in new[] { "R", "G", "B", "A" })
                {
                    host.Link(split, channel, host.Probe(1), "DataMessage");
                }
                // R = 1, G = 0.5 and then two Sets: the test expects orange from the first Set and
                // the default black from the second. The sent channels therefore count for one Set
                // only.
                var build = host.Add("ColorSetRGBA", new { DataForSet = 1, DefaultValue = new { r = 0f, g = 0f, b = 0f, a = 1f } });
                steps.Send(1f, build, "R");
                steps.Send(0.5f, build, "G");
                steps.Signal(build, "Set");
                steps.Signal(build, "Set");
                host.Link(build, "ColorOut", host.Probe(2), "DataMessage");
                // Black to white at t = 0.5 gives mid grey; after SetTo orange, t = 1 gives orange
                // exactly.
                var lerp = Apply(host, steps, 3, "ColorLerp", new { DefaultFrom = new { r = 0f, g = 0f, b = 0f, a = 1f }, DefaultTo = new { r = 1f, g = 1f, b = 1f, a = 1f } }, "Tt", "Result", 0.5f);
                steps.Send(orange, lerp, "SetTo");
                steps.Send(1f, lerp, "Tt");
                // 0.5 of 255 is 127.5, shown as 80 hex, so orange is "FF8000". Both conversions
                // feed probe 4: with alpha first, then without.
                Apply(host, steps, 4, "ColorToHtml", new { WithAlpha = true }, "Color", "Html", orange);
                Apply(host, steps, 4, "ColorToHtml", new { WithAlpha = false }, "Color", "Html", orange);

                host.Run();

                Assert.Equal(new object[] { 1f, 0.5f, 0f, 1f }, host.Values(1));
                Assert.Equal(new object[] { orange, new Color(0f, 0f, 0f, 1f) }, host.Values(2));
                Assert.Equal(new object[] { new Color(0.5f, 0.5f, 0.5f, 1f), orange }, host.Values(3));
                Assert.Equal(new object[] { "FF8000FF", "FF8000" }, host.Values(4));
            }
        }
    }
}
