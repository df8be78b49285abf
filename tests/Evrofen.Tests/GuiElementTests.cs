/*
 * Drives the UI diagram elements against real UnityEngine.UI components. Each test creates
 * components on new GameObjects, binds elements to them through an object variable and feeds in
 * values at start. It then acts on the components directly and checks both their state and the
 * values the elements report to probes. Start-time values come from Send elements fired by their
 * own StartElement, with an order argument wherever inputs must arrive in sequence. Clicks and
 * other pointer events are delivered with ExecuteEvents.
 */
using Evrofen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Evrofen.Tests
{
    public class GuiElementTests
    {
        /// <summary>Adds the element on the given scene object (a VariableVSObject linked to its UnityObject).</summary>
        private static string On(DiagramHost host, string type, Object target, object settings = null)
        {
            // The element reaches its component only through the UnityObject variable, which holds
            // the target wrapped by host.Object.
            var element = host.Add(type, settings);
            host.LinkVariable(element, "UnityObject", host.Add("VariableVSObject", new { _value = host.Object(target) }));
            return element;
        }

        /// <summary>At Start, sends the value of a Send* element into the target's input, in the given order.</summary>
        private static void AtStart(DiagramHost host, string sendType, object value, string target, string input, int order = 0)
        {
            var send = host.Add(sendType, new { Value = value });
            // Each call makes a new StartElement. order is passed to its DoStart link, and the
            // tests give increasing orders to inputs that must arrive one after another.
            host.Link(host.Add("StartElement"), "DoStart", send, "Input", order);
            host.Link(send, "Output", target, input);
        }

        private static void Click(Component control)
        {
            // Builds a left-button event on the current EventSystem and sends it straight to the
            // control's pointer click handler.
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            ExecuteEvents.Execute(control.gameObject, data, ExecuteEvents.pointerClickHandler);
        }

        [Fact]
        public void Button_ClickReachesOnClickOnlyWhileInteractable()
        {
            using (var host = new DiagramHost())
            {
                var play = new GameObject("Play").AddComponent<Button>();
                var locked = new GameObject("Locked").AddComponent<Button>();
                var playElement = On(host, "ButtonElement", play);
                var lockedElement = On(host, "ButtonElement", locked);
                // Interactable false disables the locked button before any click arrives.
                AtStart(host, "SendBool", false, lockedElement, "Interactable");
                host.Link(playElement, "OnClick", host.Probe(1), "EmptyMessage");
                host.Link(lockedElement, "OnClick", host.Probe(2), "EmptyMessage");
                // Update starts the button again, which keeps a single listener.
                host.Link(host.Add("StartElement"), "DoStart", playElement, "Update");

                host.Run();
                Click(play);
                Click(play);
                Click(locked);

                // Two clicks on play give a count of two, so each click fires OnClick once despite
                // the extra Update; the click on the locked button is dropped.
                Assert.Equal(2, host.Count(1));
                Assert.Equal(0, host.Count(2));
            }
        }

        [Fact]
        public void Controls_SetTheirValuesAndReportChanges()
        {
            using (var host = new DiagramHost())
            {
                var slider = new GameObject("Slider").AddComponent<Slider>();
                var toggle = new GameObject("Toggle").AddComponent<Toggle>();
                var dropdown = new GameObject("Dropdown").AddComponent<Dropdown>();
                var field = new GameObject("Field").AddComponent<InputField>();

                var sliderElement = On(host, "SliderElement", slider);
                // Order 0 before 1 matters here: a Slider clamps its value to maxValue, which
                // defaults to 1, so sending 4 first would leave the value at 1.
                AtStart(host, "SendFloat", 10f, sliderElement, "SetMaxValue", 0);
                AtStart(host, "SendFloat", 4f, sliderElement, "SetValue", 1);
                host.Link(sliderElement, "OnValueChanged", host.Probe(1), "DataMessage");

                var toggleElement = On(host, "ToggleElement", toggle);
                AtStart(host, "SendBool", true, toggleElement, "SetState");
                host.Link(toggleElement, "OnValueChanged", host.Probe(2), "DataMessage");

                var dropdownElement = On(host, "DropDownElement", dropdown);
                // The options are added after the element is bound but before the run; index 2 is
                // "blue".
                dropdown.AddOptions(new System.Collections.Generic.List<string> { "red", "green", "blue" });
                AtStart(host, "SendInt", 2, dropdownElement, "SetState");
                host.Link(dropdownElement, "OnValueChanged", host.Probe(4), "DataMessage");

                var fieldElement = On(host, "InputFieldElement", field);
                AtStart(host, "SendString", "Ann", fieldElement, "SetValue");
                host.Link(fieldElement, "OnEndEdit", host.Probe(5), "DataMessage");
                foreach (var element in new[] { sliderElement, toggleElement, dropdownElement, fieldElement })
                {
                    host.Link(host.Add("StartElement"), "DoStart", element, "Update");
                }

                host.Run();
                Assert.Equal(4f, slider.value);
                Assert.True(toggle.isOn);
                Assert.Equal("blue", dropdown.options[dropdown.value].text);
                Assert.Equal("Ann", field.text);
                // Clearing the received values drops everything produced at start-up, so the
                // asserts below see only the changes made by hand.
                host.Received.Clear();

                // 25 is past the maxValue of 10, so the slider clamps it and the element reports
                // 10.
                slider.value = 25f;
                // Clicking a toggle flips it, here from the true set at start to false.
                Click(toggle);
                dropdown.value = 0;
                field.SubmitText("Bob");

                Assert.Equal(new object[] { 10f }, host.Values(1));
                Assert.Equal(new object[] { false }, host.Values(2));
                Assert.Equal(new object[] { 0 }, host.Values(4));
                Assert.Equal(new object[] { "Bob" }, host.Values(5));
            }
        }

        [Fact]
        public void ToggleGroup_ReportsTheToggleTurnedOnAndAllOff()
        {
            using (var host = new DiagramHost())
            {
                var group = new GameObject("Group").AddComponent<ToggleGroup>();
                // Without allowSwitchOff a ToggleGroup keeps one toggle on, so SwitchAllOff could
                // not leave both toggles off.
                group.allowSwitchOff = true;
                var first = new GameObject("First").AddComponent<Toggle>();
                var second = new GameObject("Second").AddComponent<Toggle>();
                first.group = group;
                second.group = group;
                var groupElement = On(host, "ToggleGroupElement", group);
                host.Link(groupElement, "ToogleOn", host.Probe(1), "DataMessage");
                host.Link(groupElement, "AllToggleOff", host.Probe(2), "EmptyMessage");
                // The delay sends SwitchAllOff 0.5 s after start, which falls within the
                // one-second run after the clicks. That turns second off and fires AllToggleOff
                // once.
                var switchOff = host.Add("DelayElement", new { Delay = 0.5f });
                host.Link(host.Add("StartElement"), "DoStart", switchOff, "Start");
                host.Link(switchOff, "Complete", groupElement, "SwitchAllOff");

                host.Run();
                Click(first);
                EngineLoop.Frame();
                Click(second);
                EngineLoop.Run(1f);

                // Each ToogleOn value is a VSObject whose Obj is the toggle just turned on, in
                // click order.
                Assert.Equal(new Object[] { first, second }, System.Array.ConvertAll(host.Values(1), v => ((VSObject)v).Obj));
                Assert.Equal(1, host.Count(2));
                Assert.False(second.isOn);
            }
        }

        [Fact]
        public void Graphics_SetTheirValuesAndReport()
        {
            using (var host = new DiagramHost())
            {
                var text = new GameObject("Text").AddComponent<Text>();
                var image = new GameObject("Image").AddComponent<Image>();
                var raw = new GameObject("Raw").AddComponent<RawImage>();
                var group = new GameObject("Group").AddComponent<CanvasGroup>();
                var grid = new GameObject("Grid").AddComponent<GridLayoutGroup>();
                var scroll = new GameObject("Scroll").AddComponent<ScrollRect>();
                scroll.verticalScrollbar = new GameObject("Bar").AddComponent<Scrollbar>();
                var texture = new Texture2D(4, 4);
                var sprite = Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero);

                // ColorValue is the color applied by SetColorInternal, while SetTextExternal takes
                // its text from the linked input.
                var textElement = On(host, "TextElement", text, new { ColorValue = new { r = 1f, g = 0f, b = 0f, a = 1f } });
                AtStart(host, "SendString", "Hello", textElement, "SetTextExternal", 0);
                // Order 1 puts the color after the text. The test expects each of the two sets to
                // fire Complete, so probe 1 counts two.
                host.Link(host.Add("StartElement"), "DoStart", textElement, "SetColorInternal", 1);
                host.Link(textElement, "Complete", host.Probe(1), "EmptyMessage");

                var imageElement = On(host, "ImageElement", image);
                AtStart(host, "SendFloat", 0.25f, imageElement, "SetFillAmount");
                AtStart(host, "SendVSObject", host.Object(sprite), imageElement, "SetSprite");
                var rawElement = On(host, "RawImageElement", raw);
                AtStart(host, "SendVSObject", host.Object(texture), rawElement, "SetTexture");

                var groupElement = On(host, "CanvasGroupElement", group);
                // Orders 0, 1 and 2 set the alpha, turn off interaction and only then read the
                // alpha back, so Alpha reports the 0.3 just set.
                AtStart(host, "SendFloat", 0.3f, groupElement, "SetAlpha", 0);
                AtStart(host, "SendBool", false, groupElement, "Interactable", 1);
                host.Link(host.Add("StartElement"), "DoStart", groupElement, "GetAlpha", 2);
                host.Link(groupElement, "Alpha", host.Probe(3), "DataMessage");

                // Sends UpdateGrid to the grid element; the test expects the GridLayoutGroup to
                // still be enabled afterwards.
                host.Link(host.Add("StartElement"), "DoStart", On(host, "GridLayoutGroupElement", grid), "UpdateGrid");

                var scrollElement = On(host, "ScrollViewElement", scroll);
                AtStart(host, "SendFloat", 0.25f, scrollElement, "SetVertical");
                // The test expects the 0.25 set at start to be reported twice on VerticalChanged,
                // while HorizontalChanged reports 0 and then the 0.75 set by hand.
                host.Link(scrollElement, "VerticalChanged", host.Probe(4), "DataMessage");
                host.Link(scrollElement, "HorizontalChanged", host.Probe(5), "DataMessage");

                host.Run();
                scroll.horizontalNormalizedPosition = 0.75f;
                // The frame after the manual change is when the 0.75 is expected on
                // HorizontalChanged.
                EngineLoop.Frame();

                Assert.Equal("Hello", text.text);
                Assert.Equal(new Color(1f, 0f, 0f, 1f), text.color);
                Assert.Equal(2, host.Count(1));
                Assert.Equal(0.25f, image.fillAmount);
                Assert.Same(sprite, image.sprite);
                Assert.Same(texture, raw.texture);
                Assert.Equal(new object[] { 0.3f }, host.Values(3));
                Assert.False(group.interactable);
                Assert.True(grid.enabled);
                Assert.Equal(new object[] { 0.25f, 0.25f }, host.Values(4));
                Assert.Equal(new object[] { 0f, 0.75f }, host.Values(5));
            }
        }

        [Fact]
        public void EventTrigger_FiresItsOutputsForPointerEventsAndInputStateTurnsRaycastersOff()
        {
            using (var host = new DiagramHost())
            {
                var card = new GameObject("Card");
                var badge = new GameObject("Badge");
                var raycaster = new GameObject("Canvas").AddComponent<GraphicRaycaster>();
                // Each element listens only to the event types in its Events list: card to
                // PointerDown and PointerClick, badge to PointerEnter.
                var cardElement = On(host, "EventTriggerElement", card, new { Events = new[] { EventTriggerType.PointerDown, EventTriggerType.PointerClick } });
                var badgeElement = On(host, "EventTriggerElement", badge, new { Events = new[] { EventTriggerType.PointerEnter } });
                host.Link(cardElement, "PointerDown", host.Probe(1), "EmptyMessage");
                host.Link(cardElement, "PointerClick", host.Probe(2), "EmptyMessage");
                host.Link(badgeElement, "PointerEnter", host.Probe(3), "EmptyMessage");
                var inputState = host.Add("EventSystemInputState");
                // SetExternal with false on the input state is expected to disable the scene's
                // GraphicRaycaster and fire Complete.
                AtStart(host, "SendBool", false, inputState, "SetExternal");
                host.Link(inputState, "Complete", host.Probe(5), "EmptyMessage");

                host.Run();
                var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
                ExecuteEvents.Execute(card, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(card, data, ExecuteEvents.pointerClickHandler);
                // This enter on card, and the click on badge below, use types their targets did
                // not list, so neither may fire a probe.
                ExecuteEvents.Execute(card, data, ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.Execute(badge, data, ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.Execute(badge, data, ExecuteEvents.pointerClickHandler);

                Assert.Equal(1, host.Count(1));
                Assert.Equal(1, host.Count(2));
                Assert.Equal(1, host.Count(3));
                Assert.Equal(1, host.Count(5));
                Assert.False(raycaster.enabled);
            }
        }
    }
}
