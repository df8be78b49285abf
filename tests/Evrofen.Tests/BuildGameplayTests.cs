/*
 * Tests that drive the game's level logic through the engine loop: each test builds a small scene
 * of GameObjects by hand, adds diagram elements to a DiagramHost by type name, wires their outputs
 * to numbered probes, then steps frames and asserts on object state, probe counts, saved data and
 * analytics events. Common sets up what every level shares (setting DB, camera, GUI, gameplay
 * events, progress controller), and BuildLevel and IntroLevel add their phase on top of it. Press,
 * Drag and Release send pointer events through ExecuteEvents as the EventSystem would. A second
 * host made with DiagramHost.Start.Restart, without CleanSave, checks what the level does with the
 * state the first block left saved.
 */
using System.IO;
using System.Linq;
using DorvoRix;
using Evrofen.Localization;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

namespace Evrofen.Tests
{
    /// <summary>
    /// Each test builds its own host in a using block, so the elements and objects of one host do
    /// not carry into the next block's scene.
    /// </summary>
    public class BuildGameplayTests
    {
        /// <summary>
        /// The key for the per-level save data and the suffix of the analytics event ids the tests
        /// look up ("BuildingFinished:Truck", "BuildingClosedProblem:Truck:Wheel").
        /// </summary>
        private const string LevelName = "Truck";

        /// <summary>What the level's scene holds: the camera, the GUI, the build phase with the model's root and its parts, the intro's skip.</summary>
        private sealed class Level
        {
            /// <summary>
            /// Filled partly by Common (Camera, Gui, ReturnButton, Progress, Finger, Voice) and
            /// partly by BuildLevel or IntroLevel; fields a test's level does not build stay null.
            /// </summary>
            public Camera Camera;
            public GameObject Phase, Root, Wheel, Cabin, WheelPlace, CabinPlace, Model, Animated, Effect, Finger, Progress, ReturnButton, Voice, Gui, Skip;
            public PhysicsRaycaster Raycaster;
        }

        /// <summary>The saved state of a new program start has the given flags; the level is the current one.</summary>
        private static void CleanSave(bool tutorialWasShowed, bool introWasShowed)
        {
            // The tutorial flag is one for the whole game, while the intro flag lives in the
            // level's own data, fetched by LevelName.
            var app = Singleton<GameApp>.Instance;
            app.GameInternal.CurrentLevelName = LevelName;
            // Set to false so that the return test's later check that it became true shows the
            // Return click set it.
            app.GameInternal.NeedOpenLevelScreen = false;
            app.GameSave.TutorialWasShowed = tutorialWasShowed;
            app.GameSave.GetLevelData(LevelName).IntroWasShowed = introWasShowed;
        }

        /// <summary>
        /// The parent is set before the position, and transform.position is in world space, so the
        /// given position is the world position whatever the parent's transform; a null parent
        /// makes a scene root.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, Vector3 position, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent == null ? null : parent.transform);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// Named "TruckSetting", the name BuildLevel and IntroLevel pass as LocalSettingName and
        /// SettingName; values are given as strings with their type.
        /// </summary>
        private static Setting LevelSetting()
        {
            // IntroPauseTime 2 is the 2 s at which the intro test expects the timeline to pause.
            var setting = ScriptableObject.CreateInstance<Setting>();
            setting.name = "TruckSetting";
            setting.Parameters = new[]
            {
                new Setting.ParameterData { Name = "ZoomCameraValue", ParameterType = Setting.ParameterTypeEnum.Float, DefaultValue = "0.5" },
                new Setting.ParameterData { Name = "IntroPauseTime", ParameterType = Setting.ParameterTypeEnum.Float, DefaultValue = "2" },
            };
            return setting;
        }

        /// <summary>
        /// The level's settings, camera, GUI (GameplayGUILogic, probe 4: Return) and gameplay events (CommonGameplayEvents,
        /// progress); returns the events element.
        /// </summary>
        private static string Common(DiagramHost host, Level level, out string progress)
        {
            // The DB gets the two settings loaded from the game's assets followed by the level's
            // own setting.
            host.Add("MelriRa.SettingDB", new
            {
                Settings = new[] { "GameplaySetting", "GameLocalSetting" }.Select(name => host.Object(Player.GameAssets.LoadSetting(name)))
                    .Concat(new[] { host.Object(LevelSetting()) }).ToArray()
            });
            // The orthographic camera at z = -10 looking down +z is the one OnScreen projects
            // through, so every screen point a test drags to depends on it.
            level.Camera = Child(null, "Main Camera", new Vector3(0f, 0f, -10f), typeof(Camera)).GetComponent<Camera>();
            // The tag lets Camera.main find this camera.
            level.Camera.tag = "MainCamera";
            level.Camera.orthographic = true;

            var canvas = level.Gui = Child(null, "GUI", Vector3.zero);
            level.ReturnButton = Child(canvas, "Return", Vector3.zero);
            Child(level.ReturnButton, "Button", Vector3.zero, typeof(Button));
            level.Progress = Child(canvas, "Progress", Vector3.zero);
            // Three stars, each with an Animator; the level-end test reads their "Shown" bools
            // against a maximum score of 3.
            for (var i = 0; i < 3; i++)
            {
                var star = Child(level.Progress, "Star" + i, Vector3.zero, typeof(Animator));
                Child(star, "Fill", Vector3.zero, typeof(Image));
            }
            // Finger and Voice start inactive, so a test seeing them active shows the tutorial or
            // the model's info turned them on.
            level.Finger = Child(canvas, "Finger", Vector3.zero, typeof(RectTransform), typeof(CanvasGroup));
            level.Finger.SetActive(false);
            level.Voice = Child(canvas, "Voice", Vector3.zero);
            level.Voice.SetActive(false);
            var gui = host.Add("MelriRa.GameplayGUILogic", new
            {
                GUICanvas = host.Object(canvas),
                FadeCanvas = host.Object(Child(null, "Fade", Vector3.zero, typeof(CanvasGroup))),
                ReturnButton = host.Object(level.ReturnButton),
                Progress = host.Object(level.Progress),
                VoiceActive = host.Object(level.Voice),
                FingerTutorial = host.Object(level.Finger),
            });
            // The Return output goes to probe 4, which the tutorial test counts after clicking
            // Return.
            host.Link(gui, "Return", host.Probe(4), "EmptyMessage");
            // The level hides the star bar at its start (the GUI finds the stars while they are active).
            var hide = host.Add("GameObjectActive", new { Value = false });
            host.LinkVariable(hide, "UnityObject", host.Add("VariableVSObject", new { _value = host.Object(level.Progress) }));
            host.Link(host.Add("StartElement"), "DoStart", hide, "SetInternal");
            // Only the level-end test uses the progress controller; BuildLevel and IntroLevel
            // discard it.
            progress = host.Add("MelriRa.GameplayProgressController");
            return host.Add("MelriRa.CommonGameplayEvents");
        }

        /// <summary>
        /// The build level: a wheel that goes on the root, a cabin that goes on the wheel, their places on the root, the
        /// BuildingObjectData that names them, and the BuildController started at the end of the first frame.
        /// Probes: 1 Complete, 2 BuildPlacePart, 3 BuildComplete (the event).
        /// </summary>
        private static Level BuildLevel(DiagramHost host)
        {
            var level = new Level();
            var events = Common(host, level, out _);
            // Its name and mixer group name match PartNameSound's Name and Channel given to the
            // BuildController below.
            var voice = new GameObject("PartName").AddComponent<AudioSource>();
            voice.outputAudioMixerGroup = new AudioMixerGroup { name = "Voice" };
            // Both tags are audio tags; their clips last 1 s for the wheel and 3 s for the cabin,
            // and the cabin's 3 s is what the build test's completion waits on.
            GameLocalization.Instance.SetLocalizationTags(new[]
            {
                new LocalizationTagParameter { Name = "WheelName", ResourceType = LocalizationResourceType.Audio },
                new LocalizationTagParameter { Name = "CabinName", ResourceType = LocalizationResourceType.Audio },
            });
            // Clearing first leaves only the two clips below as resources.
            GameLocalization.Instance.ClearResources();
            GameLocalization.Instance.AddResources(new[]
            {
                new LocalizationResource { Tag = "WheelName", AudioData = Player.GameAssets.BlankClip("Wheel", 1f) },
                new LocalizationResource { Tag = "CabinName", AudioData = Player.GameAssets.BlankClip("Cabin", 3f) },
            });

            level.Phase = Child(null, "BuildPhase", Vector3.zero);
            level.Root = Child(level.Phase, "Root", Vector3.zero, typeof(BoxCollider));
            // Both places are turned 180 degrees about up; a snapped part takes its place's
            // position, which the build test checks.
            level.WheelPlace = Child(level.Root, "WheelPlace", new Vector3(1f, 0f, 0f));
            level.WheelPlace.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);
            level.CabinPlace = Child(level.Root, "CabinPlace", new Vector3(0f, 1f, 0f));
            level.CabinPlace.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);
            Child(level.Phase, "RootPlace", Vector3.zero);
            // CompleteView sits at (0, -1, 0) turned 30 degrees; the build test expects the root
            // to reach (0, -1, 0) after the last part.
            Child(level.Phase, "CompleteView", new Vector3(0f, -1f, 0f)).transform.rotation = Quaternion.AngleAxis(30f, Vector3.up);
            // These are the parts' home positions, where the build test expects a part dropped
            // away from its place to return: (-5, -3, 0) and (5, -3, 0).
            level.Wheel = Child(level.Phase, "Wheel", new Vector3(-5f, -3f, 0f), typeof(BoxCollider));
            level.Cabin = Child(level.Phase, "Cabin", new Vector3(5f, -3f, 0f), typeof(BoxCollider));
            // The phase starts inactive and the build test expects it inactive again once the
            // build completes.
            level.Phase.SetActive(false);
            level.Model = Child(null, "Truck", Vector3.zero);
            level.Animated = Child(null, "TruckAnimated", Vector3.zero, typeof(Animator));
            level.Animated.SetActive(false);
            level.Effect = Child(null, "Fireworks", Vector3.zero);
            level.Effect.SetActive(false);
            // The raycaster starts disabled; the tests expect it enabled after 0.6 s without the
            // tutorial and kept disabled while the tutorial plays.
            level.Raycaster = Child(null, "BuildRaycaster", Vector3.zero, typeof(PhysicsRaycaster)).GetComponent<PhysicsRaycaster>();
            level.Raycaster.enabled = false;

            var data = ScriptableObject.CreateInstance<BuildingObjectData>();
            // RootPart, RootPlacePosition and CompleteViewPosition are object names under the
            // phase, and TargetPosition is a path through the root ("Root/WheelPlace").
            data.RootPart = "Root";
            data.RootPlacePosition = "RootPlace";
            data.CompleteViewPosition = "CompleteView";
            data.AwakeDuration = 1f;
            data.BuildingParts = new[]
            {
                new BuildingObjectData.BuildingPartData
                {
                    // The wheel has no targets and is the tutorial's part; the cabin lists "Wheel"
                    // as its target, and the build test shows the cabin does not snap onto its
                    // place while the wheel is unplaced.
                    Source = "Wheel", Targets = new string[0], TargetPosition = "Root/WheelPlace", RootOrientation = "", UseForTutorial = true,
                    PartNameTag = new LocalizationTagDefinition { Tag = "WheelName", ResourceType = LocalizationResourceType.Audio },
                },
                new BuildingObjectData.BuildingPartData
                {
                    Source = "Cabin", Targets = new[] { "Wheel" }, TargetPosition = "Root/CabinPlace", RootOrientation = "",
                    PartNameTag = new LocalizationTagDefinition { Tag = "CabinName", ResourceType = LocalizationResourceType.Audio },
                },
            };

            var build = host.Add("MelriRa.BuildController", new
            {
                BuildingObject = host.Object(level.Model),
                BuildingAnimatedObject = host.Object(level.Animated),
                BuildRaycaster = host.Object(level.Raycaster),
                BuildCompleteEffect = host.Object(level.Effect),
                WrongMaterial = host.Object(new Material((Shader)null) { name = "Wrong" }),
                PartNameSound = new { Name = "PartName", Channel = "Voice" },
                FingerTutorial = host.Object(level.Finger),
            });
            // The phase, the building data and the setting's name reach the controller as linked
            // variables, not as fields.
            host.LinkVariable(build, "BuildPhaseObject", host.Add("VariableVSObject", new { _value = host.Object(level.Phase) }));
            host.LinkVariable(build, "BuildingData", host.Add("VariableVSObject", new { _value = host.Object(data) }));
            host.LinkVariable(build, "LocalSettingName", host.Add("VariableString", new { _value = "TruckSetting" }));
            // StartEnumerator's DoStart calls StartBuild, which the summary above places at the
            // end of the first frame.
            host.Link(host.Add("MelriRa.StartEnumerator"), "DoStart", build, "StartBuild");
            host.Link(events, "BuildStarted", host.Add("MelriRa.BuildPrefixComplete"), "Send");
            // Probe 1 counts the controller's Complete, probe 2 each BuildPlacePart event and
            // probe 3 the BuildComplete event.
            host.Link(build, "Complete", host.Probe(1), "EmptyMessage");
            host.Link(events, "BuildPlacePart", host.Probe(2), "EmptyMessage");
            host.Link(events, "BuildComplete", host.Probe(3), "EmptyMessage");
            // Initializing the analytics wrapper lets the IngameAnalyticsEventHandler record the
            // events the tests read back from GameAnalytics.Events.
            Singleton<GameApp>.Instance.AnalyticsWrapper.Initialize("key", false, false, 10, false, false, true);
            host.Add("MelriRa.IngameAnalyticsEventHandler");
            return level;
        }

        private static void Click(GameObject container)
        {
            // The container holds no Button itself; Child puts it on a child named "Button", which
            // GetComponentInChildren finds, and the click goes to that child's GameObject.
            ExecuteEvents.Execute(container.GetComponentInChildren<Button>().gameObject, new PointerEventData(EventSystem.current),
                ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// The level's intro: a 5 s timeline that pauses at 2 s (the level setting) for the model's info, whose voice
        /// takes 1 s, and the skip button on the intro's GUI. Probes: 10 Complete, 11 IntroStarted, 12 BuildObjectInfo,
        /// 13 IntroSkipped.
        /// </summary>
        private static PlayableDirector IntroLevel(DiagramHost host, Level level, out CanvasGroup ui)
        {
            var events = Common(host, level, out _);
            var director = Child(null, "Intro", Vector3.zero, typeof(PlayableDirector)).GetComponent<PlayableDirector>();
            // A 5 s timeline; the pause for the model's info at 2 s and the 1 s voice add to the
            // run time before Complete.
            director.duration = 5.0;
            ui = Child(null, "IntroGUI", Vector3.zero, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            // The intro GUI starts hidden and not interactable; the intro test expects it
            // interactable 2.7 s into a first showing and by 0.6 s once the intro was seen.
            ui.alpha = 0f;
            ui.interactable = false;
            level.Skip = Child(ui.gameObject, "Skip", Vector3.zero);
            Child(level.Skip, "Button", Vector3.zero, typeof(Button));

            var intro = host.Add("MelriRa.IntroController");
            host.LinkVariable(intro, "SettingName", host.Add("VariableString", new { _value = "TruckSetting" }));
            host.LinkVariable(intro, "IntroObject", host.Add("VariableVSObject", new { _value = host.Object(director.gameObject) }));
            var gui = host.Add("MelriRa.IntroGUILogic", new { UI = host.Object(ui), SkipButton = host.Object(level.Skip) });
            // The delay stands for the model info's voice: BuildObjectInfo starts it, and 1 s
            // later its Complete sends BuildObjectInfoComplete, after which the test expects the
            // timeline to play again.
            var voice = host.Add("DelayElement", new { Delay = 1f });
            host.Link(host.Add("MelriRa.StartEnumerator"), "DoStart", intro, "StartIntro");
            // The GUI's skip click calls SkipIntro, which the restart block of the intro test
            // drives through Click.
            host.Link(gui, "SkipClick", intro, "SkipIntro");
            host.Link(events, "BuildObjectInfo", voice, "Start");
            host.Link(voice, "Complete", host.Add("MelriRa.BuildObjectInfoComplete"), "Send");
            host.Link(intro, "Complete", host.Probe(10), "EmptyMessage");
            host.Link(events, "IntroStarted", host.Probe(11), "EmptyMessage");
            host.Link(events, "BuildObjectInfo", host.Probe(12), "EmptyMessage");
            host.Link(events, "IntroSkipped", host.Probe(13), "EmptyMessage");
            return director;
        }

        private static Vector2 OnScreen(Level level, GameObject target)
        {
            // WorldToScreenPoint returns a Vector3 whose z is the depth; the conversion to Vector2
            // drops it.
            return level.Camera.WorldToScreenPoint(target.transform.position);
        }

        /// <summary>Presses the finger on the object where it shows and starts a drag, as the EventSystem would.</summary>
        private static PointerEventData Press(Level level, GameObject part)
        {
            // The same event data goes through pointer down, begin drag, every drag and release,
            // so its position and delta carry across the gesture.
            var data = new PointerEventData(EventSystem.current) { position = OnScreen(level, part) };
            ExecuteEvents.Execute(part, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(part, data, ExecuteEvents.beginDragHandler);
            return data;
        }

        /// <summary>Moves the finger to the screen point in ten frames and holds it there for one more drag event.</summary>
        private static void Drag(GameObject part, PointerEventData data, Vector2 to)
        {
            var from = data.position;
            // Steps 1 to 10 move by a tenth of the way each; step 11 clamps to t = 1, so it lands
            // on the same point with a zero delta. From (0, 0) to (100, 0) the positions are 10,
            // 20 up to 100, then 100 again with delta (0, 0).
            for (var i = 1; i <= 11; i++)
            {
                var position = Vector2.Lerp(from, to, Mathf.Min(i, 10) / 10f);
                data.delta = position - data.position;
                data.position = position;
                ExecuteEvents.Execute(part, data, ExecuteEvents.dragHandler);
                // One engine frame per drag event, so ten moving events take ten frames; the turn
                // test's 10/60 factors assume that frame time.
                EngineLoop.Frame();
            }
        }

        private static void Release(GameObject part, PointerEventData data)
        {
            // Pointer up comes before end drag, the order the tests rely on for a drop.
            ExecuteEvents.Execute(part, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(part, data, ExecuteEvents.endDragHandler);
        }

        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // Passes when the two points are less than 0.01 apart.
            Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
        }

        private static void AssertTurned(Quaternion expected, Transform actual)
        {
            // Matching both the forward and the up direction fixes the whole rotation, and needs
            // no care for q and -q being the same turn.
            AssertNear(expected * Vector3.forward, actual.forward);
            AssertNear(expected * Vector3.up, actual.up);
        }

        /// <summary>
        /// Timeline from the start: raycaster on by 0.6 s, then each part's press waits 1.1 s
        /// before its drag, and each drop waits 1.1 s for the part to settle.
        /// </summary>
        [Fact]
        public void Build_APartSnapsNearItsPlaceGoesBackFromFarAndTheLastPartCompletesTheBuild()
        {
            using (var host = new DiagramHost())
            {
                CleanSave(true, true);
                var level = BuildLevel(host);
                host.Run(0.6f);
                // The build started without the tutorial, and the star bar is still hidden by
                // Common's start.
                Assert.True(level.Raycaster.enabled);
                Assert.False(level.Progress.activeSelf);

                // Dropped far from its place, the wheel goes back home.
                var finger = Press(level, level.Wheel);
                Drag(level.Wheel, finger, new Vector2(900f, 300f));
                // While held, the wheel follows the finger on screen to within a pixel.
                Assert.True(Vector2.Distance(new Vector2(900f, 300f), OnScreen(level, level.Wheel)) < 1f);
                Release(level.Wheel, finger);
                EngineLoop.Run(1.1f);
                AssertNear(new Vector3(-5f, -3f, 0f), level.Wheel.transform.position);

                // The cabin goes on the wheel: before the wheel is placed it never snaps, even on its place.
                finger = Press(level, level.Cabin);
                EngineLoop.Run(1.1f);
                Drag(level.Cabin, finger, OnScreen(level, level.CabinPlace));
                // Still a child of the phase, not the root: no snap happened over the cabin's
                // place.
                Assert.Same(level.Phase.transform, level.Cabin.transform.parent);
                Release(level.Cabin, finger);
                EngineLoop.Run(1.1f);
                AssertNear(new Vector3(5f, -3f, 0f), level.Cabin.transform.position);
                Assert.Equal(0, host.Count(2));

                finger = Press(level, level.Wheel);
                EngineLoop.Run(1.1f);
                Drag(level.Wheel, finger, OnScreen(level, level.WheelPlace));
                // The wheel snaps while still being dragged, before Release: parented to the root,
                // on its place, its collider off and one BuildPlacePart sent.
                Assert.Same(level.Root.transform, level.Wheel.transform.parent);
                AssertNear(level.WheelPlace.transform.position, level.Wheel.transform.position);
                Assert.False(level.Wheel.GetComponent<BoxCollider>().enabled);
                Assert.Equal(1, host.Count(2));
                Release(level.Wheel, finger);
                EngineLoop.Run(1.1f);

                // The last part: the model turns to its complete view and swaps to the animated one; the completion
                // waits for the part name's voice (3 s) to end.
                finger = Press(level, level.Cabin);
                EngineLoop.Run(1.1f);
                Drag(level.Cabin, finger, OnScreen(level, level.CabinPlace));
                Release(level.Cabin, finger);
                // The cabin's snap is the second BuildPlacePart; the root then has two trigger
                // BoxColliders.
                Assert.Equal(2, host.Count(2));
                Assert.Equal(2, level.Root.GetComponents<BoxCollider>().Count(c => c.isTrigger));
                EngineLoop.Run(1.2f);
                // 1.2 s after the last drop the root is at the complete view's position and the
                // animated model has replaced the static one, but BuildComplete has not fired yet.
                AssertNear(new Vector3(0f, -1f, 0f), level.Root.transform.position);
                Assert.False(level.Model.activeSelf);
                Assert.True(level.Animated.activeSelf);
                Assert.Equal(0, host.Count(3));
                Assert.False(level.Effect.activeSelf);

                EngineLoop.Run(1.2f);
                // By 2.4 s after the drop BuildComplete has fired, the effect is on and
                // BuildingFinished carries a value above zero, while the controller's Complete is
                // still pending.
                Assert.Equal(1, host.Count(3));
                Assert.True(level.Effect.activeSelf);
                var built = GameAnalytics.Events.Last(e => e.EventId == "BuildingFinished:" + LevelName);
                Assert.True(built.Value > 0f);
                Assert.Equal(0, host.Count(1));

                EngineLoop.Run(1f);
                // One more second brings Complete: the star bar shows again and the build phase is
                // off.
                Assert.Equal(1, host.Count(1));
                Assert.True(level.Progress.activeSelf);
                Assert.False(level.Phase.activeSelf);
            }
        }

        /// <summary>
        /// The root is pressed but given no begin-drag, and the drag events alone turn it.
        /// </summary>
        [Fact]
        public void Build_TheModelTurnsWhileHeldWithinItsPitchLimits()
        {
            using (var host = new DiagramHost())
            {
                CleanSave(true, true);
                var level = BuildLevel(host);
                host.Run(0.6f);
                var home = level.Root.transform.rotation;

                var finger = new PointerEventData(EventSystem.current) { position = OnScreen(level, level.Root) };
                ExecuteEvents.Execute(level.Root, finger, ExecuteEvents.pointerDownHandler);
                // Each moving drag event turns by the setting's speed (pitch 90 deg/s, yaw 180 deg/s) times the frame time.
                Drag(level.Root, finger, finger.position + new Vector2(0f, 400f));
                // The first ten moving events upward pitch it by 90 x 10 / 60 = 15 degrees about
                // the right axis.
                AssertTurned(Quaternion.AngleAxis(90f * 10f / 60f, Vector3.right) * home, level.Root.transform);
                for (var i = 0; i < 6; i++)
                {
                    Drag(level.Root, finger, finger.position + new Vector2(0f, 400f));
                }
                // Six more passes would add 90 degrees, reaching 105, but the pitch stops at 30.
                AssertTurned(Quaternion.AngleAxis(30f, Vector3.right) * home, level.Root.transform);
                for (var i = 0; i < 12; i++)
                {
                    Drag(level.Root, finger, finger.position - new Vector2(0f, 400f));
                }
                // Twelve passes down would take away 180 degrees, from 30 to -150, but the pitch
                // stops at -30.
                AssertTurned(Quaternion.AngleAxis(-30f, Vector3.right) * home, level.Root.transform);
                Drag(level.Root, finger, finger.position + new Vector2(400f, 0f));
                // A drag right yaws by -180 x 10 / 60 = -30 degrees about up, with the -30 pitch
                // still applied on top of it.
                var turned = Quaternion.AngleAxis(-30f, Vector3.right) * Quaternion.AngleAxis(-180f * 10f / 60f, Vector3.up) * home;
                AssertTurned(turned, level.Root.transform);

                // After pointer up, further drag events leave the rotation as it was.
                ExecuteEvents.Execute(level.Root, finger, ExecuteEvents.pointerUpHandler);
                Drag(level.Root, finger, finger.position + new Vector2(400f, 400f));
                AssertTurned(turned, level.Root.transform);
            }
        }

        [Fact]
        public void Build_TheTutorialPlacesTheFirstPartOnTheFirstBuildOnly()
        {
            using (var host = new DiagramHost())
            {
                // The tutorial has not been shown yet, while the intro counts as seen.
                CleanSave(false, true);
                var level = BuildLevel(host);
                host.Run(0.1f);
                // At 0.1 s the finger is showing and the player cannot pick parts, because the
                // raycaster is off.
                Assert.True(level.Finger.activeSelf);
                Assert.False(level.Raycaster.enabled);

                // DelayBeforeBuildTutorial 3 s, BuildTutorialDuration 2 s, then 0.3 s.
                EngineLoop.Run(5.2f);
                Assert.False(level.Raycaster.enabled);
                // At 5.3 s the wheel is on its place but the raycaster is still off; 0.2 s later
                // the finger is gone, picking is on and the wheel counts as placed once.
                AssertNear(level.WheelPlace.transform.position, level.Wheel.transform.position);
                EngineLoop.Run(0.2f);
                Assert.False(level.Finger.activeSelf);
                Assert.True(level.Raycaster.enabled);
                Assert.Same(level.Root.transform, level.Wheel.transform.parent);
                Assert.False(level.Wheel.GetComponent<BoxCollider>().enabled);
                Assert.Equal(1, host.Count(2));
                // The flag is read back from storage, so the tutorial's end was saved, not only
                // set in memory.
                Assert.True(Singleton<GameDataStorage>.Instance.Load<GameApp.GameSaveStorage>().TutorialWasShowed);
            }

            using (var host = new DiagramHost(DiagramHost.Start.Restart))
            {
                // Only the level is set and no CleanSave is made, so the tutorial flag the first
                // block saved is the one in force.
                Singleton<GameApp>.Instance.GameInternal.CurrentLevelName = LevelName;
                var level = BuildLevel(host);
                host.Run(0.55f);
                // With the tutorial seen, no finger shows, picking is on by 0.55 s and the wheel
                // is still at home.
                Assert.False(level.Finger.activeSelf);
                Assert.True(level.Raycaster.enabled);
                AssertNear(new Vector3(-5f, -3f, 0f), level.Wheel.transform.position);

                // Back to the menu mid-build: the build is reported closed with the part that failed most.
                var finger = Press(level, level.Wheel);
                Drag(level.Wheel, finger, new Vector2(900f, 300f));
                Release(level.Wheel, finger);
                Click(level.ReturnButton);
                // One failed drop of the wheel gives the closing report a value of 1 for that
                // part.
                Assert.Equal(1f, GameAnalytics.Events.Last(e => e.EventId == "BuildingClosedProblem:" + LevelName + ":Wheel").Value);
                EngineLoop.Run(0.9f);
                // Probe 4 counts Return's output, which comes between 0.9 s and 1.1 s after the
                // click.
                Assert.Equal(0, host.Count(4));
                EngineLoop.Run(0.2f);
                Assert.Equal(1, host.Count(4));
                Assert.True(Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen);
            }
        }

        [Fact]
        public void Intro_PausesForTheModelsInfoAndOffersItsSkipOnceSeen()
        {
            using (var host = new DiagramHost())
            {
                // The tutorial counts as seen, but the intro does not.
                CleanSave(true, false);
                var level = new Level();
                var director = IntroLevel(host, level, out var ui);
                host.Run(0.1f);
                // At 0.1 s IntroStarted has fired and the timeline plays.
                Assert.Equal(1, host.Count(11));
                Assert.Equal(PlayState.Playing, director.state);

                // At 2.1 s the timeline is paused for the model's info, the voice marker shows,
                // and the GUI is not yet interactable; by 2.7 s it is.
                EngineLoop.Run(2f);
                Assert.Equal(PlayState.Paused, director.state);
                Assert.Equal(1, host.Count(12));
                Assert.True(level.Voice.activeSelf);
                Assert.False(ui.interactable);
                EngineLoop.Run(0.6f);
                Assert.True(ui.interactable);

                // At 3.2 s the 1 s voice delay has ended: the timeline plays again and the voice
                // marker is off.
                EngineLoop.Run(0.5f);
                Assert.Equal(PlayState.Playing, director.state);
                Assert.False(level.Voice.activeSelf);
                // At 7.0 s the intro has not completed; by 7.2 s it has, its object is off, no
                // skip was counted, and the intro is saved as seen.
                EngineLoop.Run(3.8f);
                Assert.Equal(0, host.Count(10));
                EngineLoop.Run(0.2f);
                Assert.Equal(1, host.Count(10));
                Assert.False(director.gameObject.activeSelf);
                Assert.Equal(0, host.Count(13));
                Assert.True(Singleton<GameDataStorage>.Instance.Load<GameApp.GameSaveStorage>().GetLevelData(LevelName).IntroWasShowed);
            }

            using (var host = new DiagramHost(DiagramHost.Start.Restart))
            {
                Singleton<GameApp>.Instance.GameInternal.CurrentLevelName = LevelName;
                var level = new Level();
                var director = IntroLevel(host, level, out var ui);
                // The intro now counts as seen, so the GUI is interactable by 0.6 s.
                host.Run(0.6f);
                Assert.True(ui.interactable);
                Click(level.Skip);
                Assert.Equal(1, host.Count(13));
                // The click counts one IntroSkipped and hides the skip button.
                Assert.False(level.Skip.activeSelf);
                // The skip's fade waits for the intro's opening fade (1 s) to end, then takes 1 s to cover the screen.
                EngineLoop.Run(1.5f);
                Assert.Equal(1, host.Count(10));
                Assert.False(director.gameObject.activeSelf);
                // The skip came before the 2 s pause, and BuildObjectInfo never fired, even 4.1 s
                // after the start.
                EngineLoop.Run(2f);
                Assert.Equal(0, host.Count(12));
            }
        }

        private static Transform Placed(Transform parent)
        {
            var logo = new GameObject("Logo");
            // The logo stays inactive until its component's fields are filled, since Unity delays
            // Awake and OnEnable of a component on an inactive object until it is activated.
            logo.SetActive(false);
            logo.transform.SetParent(parent);
            // With the board at (10, 0, 0) this local position is the world point (19, 9, 9),
            // which the test expects where the logo is left as placed.
            logo.transform.localPosition = new Vector3(9f, 9f, 9f);
            // The scene's serialized fields: entries for 16:10 (local position) and 2:1 (world position), default 4:3.
            JsonUtility.FromJsonOverwrite("{\"DefaultAspect\":{\"x\":4,\"y\":3},\"Aspects\":[" +
                "{\"IsDefault\":false,\"_aspect\":{\"x\":16,\"y\":10},\"Position\":{\"x\":1,\"y\":2,\"z\":0},\"IsLocal\":true}," +
                "{\"IsDefault\":false,\"_aspect\":{\"x\":2,\"y\":1},\"Position\":{\"x\":5,\"y\":0,\"z\":0},\"IsLocal\":false}]}",
                logo.AddComponent<PositionSetupByResolution>());
            logo.SetActive(true);
            return logo.transform;
        }

        private static SpriteRenderer Backdrop(Sprite hd, Sprite standard, Sprite wide)
        {
            var backdrop = new GameObject("Backdrop").AddComponent<SpriteRenderer>();
            var setup = backdrop.gameObject.AddComponent<SpriteSetupByResolution>();
            // For 1280 x 1024, which matches no entry, the test expects the wide sprite, the entry
            // at index 2.
            setup.Default = 2;
            setup.SpriteByResolution.Add(new SpriteSetupByResolution.ResolutionData { Width = 1920, Height = 1080, SpriteLink = hd });
            // Only this entry matches by aspect ratio, so 1024 x 768 (4:3 like 2048 x 1536) gets
            // the standard sprite.
            setup.SpriteByResolution.Add(new SpriteSetupByResolution.ResolutionData { Width = 2048, Height = 1536, IncludeAspectRatio = true, SpriteLink = standard });
            setup.SpriteByResolution.Add(new SpriteSetupByResolution.ResolutionData { Width = 2340, Height = 1080, SpriteLink = wide });
            return backdrop;
        }

        [Fact]
        public void ResolutionSetups_PickTheNearestAspectTheMatchingSpriteAndTheCameraSize()
        {
            try
            {
                using (var host = new DiagramHost())
                {
                    Screen.SetResolution(1366, 768, true);
                    var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                    camera.orthographic = true;
                    host.Add("MelriRa.CameraSizeSetupByResolution");
                    host.Run();
                    // At 1366 x 768 the orthographic size comes out as 384, half the screen height
                    // in pixels.
                    Assert.Equal(384f, camera.orthographicSize);

                    var hd = Player.GameAssets.BlankSprite("HD");
                    var standard = Player.GameAssets.BlankSprite("4:3");
                    var wide = Player.GameAssets.BlankSprite("Wide");
                    var board = new GameObject("Board").transform;
                    board.position = new Vector3(10f, 0f, 0f);
                    // Aspect ratios: 1920 x 1080 is 1.78, nearer 16:10 (1.6) than 2:1 (2.0),
                    // giving local (1, 2, 0) + board = (11, 2, 0); 2340 x 1080 is 2.17, nearest
                    // 2:1, giving world (5, 0, 0); 1024 x 768 and 1280 x 1024 (1.25) are nearest
                    // the default 4:3 and keep (19, 9, 9).
                    var cases = new[]
                    {
                        (1920, 1080, new Vector3(11f, 2f, 0f), hd),
                        (2340, 1080, new Vector3(5f, 0f, 0f), wide),
                        (1024, 768, new Vector3(19f, 9f, 9f), standard),
                        (1280, 1024, new Vector3(19f, 9f, 9f), wide),
                    };
                    foreach (var (width, height, position, sprite) in cases)
                    {
                        Screen.SetResolution(width, height, true);
                        var logo = Placed(board);
                        var backdrop = Backdrop(hd, standard, wide);
                        // One frame lets the newly made setups run before their results are
                        // checked.
                        EngineLoop.Frame();
                        AssertNear(position, logo.position);
                        Assert.Same(sprite, backdrop.sprite);
                    }
                }
            }
            finally
            {
                // The screen resolution is shared by all tests, so it is set back even when an
                // assertion fails.
                Screen.SetResolution(1920, 1080, true);
            }
        }

        [Fact]
        public void LevelEnd_FullProgressOpensTheCompleteWindowWhoseContinueWaitsForItsCelebration()
        {
            using (var host = new DiagramHost())
            {
                CleanSave(true, true);
                var level = new Level();
                var events = Common(host, level, out var progress);
                var window = Child(null, "CompleteWindow", Vector3.zero, typeof(CanvasGroup));
                var shown = window.GetComponent<CanvasGroup>();
                shown.alpha = 0f;
                var next = Child(window, "Continue", Vector3.zero);
                Child(next, "Button", Vector3.zero, typeof(Button));
                var back = Child(window, "Return", Vector3.zero);
                Child(back, "Button", Vector3.zero, typeof(Button));
                var effect = Child(null, "Confetti", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                host.Add("MelriRa.CompleteWindow", new
                {
                    Window = host.Object(window),
                    Area = new { Id = "" },
                    LevelImage = host.Object(Child(window, "Level", Vector3.zero, typeof(Image))),
                    ContinueButton = host.Object(next),
                    ReturnButton = host.Object(back),
                    CompleteEffect = host.Object(effect),
                });
                // At start the maximum score of 3 goes into the progress controller's
                // Initialization.
                var maxScore = host.Add("SendInt", new { Value = 3 });
                host.Link(host.Add("StartElement"), "DoStart", maxScore, "Input");
                host.Link(maxScore, "Output", progress, "Initialization");
                host.Link(events, "BuildComplete", host.Probe(3), "EmptyMessage");
                host.Run();

                // Two of three points: the interactive's end leaves the level open.
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.AddScore>.Call();
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.AddScore>.Call();
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Complete>.Call();
                EngineLoop.Run(0.5f);
                Assert.Equal(0f, shown.alpha);
                var stars = level.Progress.GetComponentsInChildren<Animator>(true).Select(a => a.GetBool("Shown")).ToArray();
                Assert.Equal(new[] { true, true, false }, stars);

                // The third point makes the progress full, so this interactive's end hides the GUI
                // at once, shows the window within 0.3 s, plays the effect and fires BuildComplete
                // once.
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.AddScore>.Call();
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Complete>.Call();
                Assert.False(level.Gui.activeSelf);
                EngineLoop.Run(0.3f);
                Assert.Equal(1f, shown.alpha);
                Assert.True(effect.isPlaying);
                Assert.Equal(1, host.Count(3));

                // A Continue click right after the window opens does nothing: the window is still
                // up 1 s later.
                Click(next);
                EngineLoop.Run(1f);
                Assert.True(window.activeSelf);
                EngineLoop.Run(3.3f);
                // 4.3 s later the celebration is over; now the click closes the window within 0.3
                // s and the GUI comes back.
                Click(next);
                EngineLoop.Run(0.3f);
                Assert.False(window.activeSelf);
                Assert.True(level.Gui.activeSelf);
            }
        }
    }
}
