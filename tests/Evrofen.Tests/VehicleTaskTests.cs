/*
 * Builds whole interactive levels by hand and drives them frame by frame. InteractiveLevel makes
 * the camera, the vehicle, a road of three blocks, the buttons and every logic element, and links
 * them in a DiagramHost. Level adds what one vehicle's logic looks for inside the site prefab, and
 * it answers some logic outputs with a DelayElement that calls the logic back. The tests press and
 * release buttons, raise Movemenent events, send OnTriggerEnter and OnTriggerExit to the vehicle
 * and wait with Until. They then check the events that Run subscribes to, the action button, the
 * camera pose and the live sites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using GamePlay = GameApp.MessageInterface.GamePlay;

namespace Evrofen.Tests
{
    /// <summary>
    /// A level of the interactive phase made by hand: a road of three blocks (one is the current one), a vehicle,
    /// its logic, GUI logic and tutorial, the interactive controller, the progress controller and the gameplay GUI,
    /// joined in a diagram as a level scene joins them. Sites come from the vehicle's prefab, one on each prepared block.
    /// </summary>
    internal sealed class InteractiveLevel : IDisposable
    {
        /// <summary>
        /// Owns every element of the level; Dispose disposes it.
        /// </summary>
        public readonly DiagramHost Host = new DiagramHost();
        /// <summary>
        /// Forward and Action are the two GUI buttons; Prefab is the site that the logic makes its
        /// live sites from.
        /// </summary>
        public readonly GameObject Vehicle, Forward, Action, Prefab;
        /// <summary>
        /// Filled by the subscriptions made in Run, in the order the events arrive.
        /// </summary>
        public readonly List<object> Events = new List<object>();
        /// <summary>
        /// Host ids of the vehicle logic and the interactive controller, so more elements can be
        /// linked to them after construction.
        /// </summary>
        public string Logic, Controller;
        /// <summary>
        /// The cube container of each block, in block order; the garbage truck's setup puts its
        /// lane points into them.
        /// </summary>
        public readonly List<Transform> Containers = new List<Transform>();

        /// <summary>
        /// Name=value pairs that VehicleSetting turns into parameters of type 0.
        /// </summary>
        private static readonly string[] Floats = { "Speed=4", "TriggerMotionSpeedK=0.5", "LeftViewPortBoard=0.1", "WheelSpeedRotation=180",
            "SmoothRotation=5", "TimeRotateAfterParking=0.1", "ParkingMotionSpeedKoef=1", "CameraPlaceTime=0.1", "CameraReturnTime=0.1",
            "BuryTime=0.2", "BuryAnimationSpeed=0.5", "CaterpillarSpeed=1", "RobotMotionTime=0.2", "RobotMoveTime=0.2", "RobotRotationTime=0.1",
            "LevaRotationTime=0.1", "LevaMoveTime=0.2", "LevaDelayMoveTime=0.1", "ChangeHomeStateTime=0.2", "ConcreteFillTime=0.2",
            "GruzikMotionTime=0.2", "RolloutTime=0.2", "RolloutAnimationSpeed=0.5", "WaterDurationTime=0.2", "MotionBlendTime=0.1",
            "WaitBeforeMoveBox=0.1", "WaitBeforeReturn=0.1", "MinDistance=4", "MaxDistance=4", "ChangePlaceTime=0.2", "ObstaclePropability=0",
            "SpeedDownKoef=0.5", "ObjectMotionTime=0.2", "ObjectMotionHeight=1", "ObjectMotionDistance=1", "LevaMotionTime=0.2", "DelayBeforeJoy=0.1" };

        /// <summary>
        /// Name=value pairs that VehicleSetting turns into parameters of type 1.
        /// </summary>
        private static readonly string[] Ints = { "MinCubeDistance=1", "MaxCubeDistance=1", "MaxScoreForFullStar=2" };

        public static GameObject Go(string name, Transform parent = null, float x = 0f, params Type[] components)
        {
            // With no parent the object sits at the scene root. SetParent with false keeps the
            // local pose, and only x is set, so y and z are 0.
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, 0f, 0f);
            return go;
        }

        /// <summary>The vehicle's logic settings, as its Setting asset would hold them.</summary>
        public static Setting VehicleSetting(string name)
        {
            // Each entry is split at '=', so "Speed=4" gives Name Speed and DefaultValue "4", kept
            // as a string. The float entries come first and the ints after them.
            var parameters = Floats.Select(p => new { Name = p.Split('=')[0], ParameterType = 0, DefaultValue = p.Split('=')[1] })
                .Concat(Ints.Select(p => new { Name = p.Split('=')[0], ParameterType = 1, DefaultValue = p.Split('=')[1] }));
            var setting = ScriptableObject.CreateInstance<Setting>();
            // Serialises the parameter list with Json.NET, then JsonUtility writes it over the
            // matching Parameters field of the new asset.
            JsonUtility.FromJsonOverwrite(Newtonsoft.Json.JsonConvert.SerializeObject(new { Parameters = parameters }), setting);
            setting.name = name;
            return setting;
        }

        /// <summary>
        /// prefabField names the logic setting that receives the prefab, and enter and exit are the
        /// logic inputs the trigger calls. site adds the vehicle's pieces and settings, tutorial
        /// replaces the default tutorial type, and current marks the current block.
        /// </summary>
        public InteractiveLevel(string vehicle, string prefabField, string enter, string exit, Action<InteractiveLevel, Dictionary<string, object>> site, string tutorial = null, int current = 0)
        {
            var camera = Go("Camera", null, 0f, typeof(Camera));
            // The tag lets Camera.main find this camera, and the tests expect it back at y 1 and z
            // -10 after each task.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 1f, -10f);

            Vehicle = Go("Vehicle", null, 0f, typeof(Animator), typeof(BoxCollider));
            // Faces +x, the direction in which the blocks follow each other.
            Vehicle.transform.rotation = Quaternion.LookRotation(Vector3.right);
            Go("Body", Vehicle.transform, 0f, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
            var wheel = Go("Wheel", Vehicle.transform);

            var road = Go("Road");
            road.SetActive(false);
            var data = ScriptableObject.CreateInstance<BuildingObjectInteractiveData>();
            var blocks = new List<object>();
            data.LevelTranspositionBlocks = new BuildingObjectInteractiveData.LevelTranspositionBlockData[3];
            for (int i = 0; i < 3; i++)
            {
                // Blocks stand at x 0, 10 and 20. Each has a Next point at local x 10, where the
                // following block begins, and two cubes in its container at local x 0 and 5.
                var block = Go("Block" + i, road.transform, 10f * i);
                Go("Next", block.transform, 10f);
                var cubes = Go("Cubes", block.transform);
                Containers.Add(cubes.transform);
                Go("Cube0", cubes.transform, 0f);
                Go("Cube1", cubes.transform, 5f);
                // Points are named by their path under the block, such as "Block1/Next"; only the
                // block at index current is marked current.
                data.LevelTranspositionBlocks[i] = new BuildingObjectInteractiveData.LevelTranspositionBlockData { Block = "Block" + i, NextBlockPlacePoint = "Block" + i + "/Next", IsCurrent = i == current };
                // Each block goes to the logic together with its cube container as its gameplay
                // container.
                blocks.Add(new { Block = Host.Object(block), GameplayContainer = Host.Object(cubes) });
            }

            // The prefab stands in the scene out of sight: the logics read components of its copies before they show them.
            Prefab = Go(vehicle + "Site");
            Prefab.transform.position = new Vector3(0f, -100f, 0f);

            Forward = Go("Forward", null, 0f, typeof(Image), typeof(Button), typeof(EventTrigger));
            Action = Go("Action", null, 0f, typeof(Image), typeof(Button), typeof(EventTrigger));
            // The action button stays unusable until the vehicle enters a site.
            Action.GetComponent<Button>().interactable = false;
            var signal = Go("Signal", null, 0f, typeof(AudioSource)).GetComponent<AudioSource>();
            // 500 samples at 1000 a second give a half-second clip, and its object name Signal is
            // the one SignalSound refers to.
            signal.clip = AudioClip.Create("Signal", 500, 1, 1000, false);

            // The third setting is the one built here, under the name the logic's SettingName
            // variable gives at its link below.
            Host.Add("MelriRa.SettingDB", new { Settings = new[] { Host.Object(Player.GameAssets.LoadSetting("GameplaySetting")), Host.Object(Player.GameAssets.LoadSetting("GameLocalSetting")), Host.Object(VehicleSetting(vehicle + "InteractiveSetting")) } });
            // The garbage truck drives on by itself and changes lane on the two buttons (forward is up, action is down).
            var lanes = vehicle == "Garbagetruck";
            // Both the local and the Controller field hold the controller's id.
            var controller = Controller = Host.Add("MelriRa.InteractiveController", new { AlwaysMoveForward = lanes });
            Host.LinkVariable(controller, "InteractiveContent", Host.Add("VariableVSObject", new { _value = Host.Object(road) }));
            Host.LinkVariable(controller, "InteractiveData", Host.Add("VariableVSObject", new { _value = Host.Object(data) }));
            Host.Link(Host.Add("StartElement"), "DoStart", controller, "StartInteractive", 1);

            // Each effect is a ParticleSystem child of the vehicle, named after the effect.
            var effects = new[] { "VisualSound", "Dust", "GarbageGet", "OilSplat", "WaterSprayLeft", "WaterSprayRight", "DestructHouse", "PitDust", "LevaDust" }
                .Select(e => new { Name = e, Effect = Host.Object(Go(e, Vehicle.transform, 0f, typeof(ParticleSystem))) }).ToArray();
            var logicSettings = new Dictionary<string, object>
            {
                ["BlockGameplayObjects"] = blocks, [prefabField] = Host.Object(Prefab), ["Effects"] = effects,
                ["SignalSound"] = new { Name = "Signal", Channel = "Default" },
            };
            // The site callback runs before the logic is added, so the keys it puts into the
            // settings are in place when Host.Add reads them. It also builds the prefab's
            // children.
            site(this, logicSettings);
            // The logic's type name comes from the vehicle name, such as
            // MelriRa.BuldozerInteractiveLogic.
            Logic = Host.Add("MelriRa." + vehicle + "InteractiveLogic", logicSettings);
            Host.LinkVariable(Logic, "SettingName", Host.Add("VariableString", new { _value = vehicle + "InteractiveSetting" }));
            Host.LinkVariable(Logic, "Personage", Host.Add("VariableVSObject", new { _value = Host.Object(Vehicle) }));
            Host.LinkVariable(Logic, "Wheels", Host.Add("VariableArrayVSObject", new { _value = new[] { Host.Object(wheel) } }));
            // The controller's movement drives the logic, and each block the controller prepares
            // reaches the logic's PrepareBlock.
            Host.Link(controller, "Movement", Logic, "Movement");
            Host.Link(controller, "PrepareBlockGameplay", Logic, "PrepareBlock");

            if (lanes)
            {
                // The garbage truck's GUI and tutorial take up and down buttons and get no
                // MovementMode link.
                Host.Add("MelriRa.GarbagetruckInteractiveGUILogic", new { UpButton = Host.Object(Forward), DownButton = Host.Object(Action) });
                Host.Add("MelriRa.GarbagetruckInteractiveTutorial", new { UpButtonContainer = Host.Object(Forward), DownButtonContainer = Host.Object(Action) });
            }
            else
            {
                var gui = Host.Add("MelriRa." + vehicle + "InteractiveGUILogic", new { ForwardButton = Host.Object(Forward), InteractiveButton = Host.Object(Action) });
                Host.Link(Logic, "MovementMode", gui, "Movement");
                // Without a tutorial argument the tutorial's type follows the vehicle name; Kapa
                // passes KapuInteractiveTutorial.
                Host.Add("MelriRa." + (tutorial ?? vehicle + "InteractiveTutorial"), new { ForwardButtonContainer = Host.Object(Forward), InteractiveButtonContainer = Host.Object(Action) });
            }

            var progress = Host.Add("MelriRa.GameplayProgressController");
            // The logic initialises the progress controller through this link.
            Host.Link(Logic, "PrepareProgressController", progress, "Initialization");
            var stars = Go("Stars");
            for (int i = 0; i < 3; i++)
            {
                // Three stars, each an Animator with a Fill image below it.
                Go("Fill", Go("Star" + i, stars.transform, 0f, typeof(Animator)).transform, 0f, typeof(Image));
            }
            Host.Add("MelriRa.GameplayGUILogic", new
            {
                GUICanvas = Host.Object(Go("GUI")), FadeCanvas = Host.Object(Go("Fade", null, 0f, typeof(CanvasGroup))),
                ReturnButton = Host.Object(Go("Return", null, 0f, typeof(Image), typeof(Button))), Progress = Host.Object(stars),
                VoiceActive = Host.Object(Go("Voice")), InteractiveButtonPositions = new[] { Host.Object(Forward), Host.Object(Action) },
                FingerTutorial = Host.Object(Go("Finger", null, 0f, typeof(CanvasGroup))),
            });

            // The trigger element watches the vehicle; its Enter and Exit go to the logic inputs
            // named by enter and exit.
            var trigger = Host.Add("PhysicsTrigger", new { Events = new { } });
            Host.LinkVariable(trigger, "UnityObject", Host.Add("VariableVSObject", new { _value = Host.Object(Vehicle) }));
            Host.Link(trigger, "Enter", Logic, enter);
            Host.Link(trigger, "Exit", Logic, exit);
        }

        public void Run()
        {
            // The subscriptions are made only after Host.Run, so Events holds only what is raised
            // after that.
            Host.Run();
            Observe<GamePlay.AddScore>();
            Observe<GamePlay.Interactive.Complete>();
            Observe<GamePlay.Interactive.CutSceneMovement>();
            Observe<GamePlay.InteractiveTutorialPhase>();
            Observe<GameApp.MessageInterface.GUI.ShowCompleteWindow>();
        }

        private void Observe<T>() where T : GlobalEvent.BaseEvent<T>
        {
            // Every event of type T is appended as it is raised.
            GlobalEvent.Instance.Subscribe<T>(e => Events.Add(e));
        }

        public int Count<T>() => Events.OfType<T>().Count();

        public void Press(bool down, GameObject button = null)
        {
            var data = new PointerEventData(EventSystem.current);
            if (down)
            {
                // Without a button the press goes to Forward. Down and up are separate calls, so a
                // press lasts until the matching release.
                ExecuteEvents.Execute(button ?? Forward, data, ExecuteEvents.pointerDownHandler);
            }
            else
            {
                ExecuteEvents.Execute(button ?? Forward, data, ExecuteEvents.pointerUpHandler);
            }
        }

        public void Click()
        {
            // Clicks only the action button.
            ExecuteEvents.Execute(Action, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>The live sites made from the prefab, nearest first.</summary>
        public GameObject[] Sites()
        {
            // Copies are matched by the prefab's name, and the prefab itself and inactive copies
            // are left out. Ordering by x puts the nearest copy along the road first.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == Prefab.name && t.gameObject != Prefab && t.gameObject.activeInHierarchy)
                .Select(t => t.gameObject).OrderBy(s => s.transform.position.x).ToArray();
        }

        /// <summary>Runs frames until the condition holds or the time is up.</summary>
        public bool Until(Func<bool> condition, float seconds)
        {
            // Allows seconds * 60 frames, 600 for 10 s. The condition is tested before each frame
            // and once more after the last, so a condition that already holds costs no frame.
            for (int frame = 0; frame < seconds * 60f; frame++)
            {
                if (condition())
                {
                    return true;
                }
                EngineLoop.Frame();
            }
            return condition();
        }

        /// <summary>The tutorials save that they were shown; the next level starts with them unseen.</summary>
        public void Dispose()
        {
            // Both flags are cleared and saved before the host is disposed.
            Singleton<GameApp>.Instance.GameSave.InteractiveTutorialWasShowed = false;
            Singleton<GameApp>.Instance.GameSave.SpecialTutorialWasShowed = false;
            Singleton<GameApp>.Instance.GameSave.Save();
            Host.Dispose();
        }
    }

    public class VehicleTaskTests
    {
        /// <summary>
        /// Places every child at local x 1.
        /// </summary>
        private static GameObject Go(string name, Transform parent, params Type[] components)
        {
            return InteractiveLevel.Go(name, parent, 1f, components);
        }

        /// <summary>A child with an animator and a renderer that has a material of its own.</summary>
        private static GameObject Skinned(string name, Transform parent)
        {
            var go = Go(name, parent, typeof(Animator), typeof(SkinnedMeshRenderer));
            go.GetComponent<SkinnedMeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")) };
            return go;
        }

        private static void Points(Transform site, params string[] names)
        {
            // Apart from each other, one step further along the road each, off the road but for the way back to it; the
            // camera looks at the site from as far as it looks at the road.
            for (int i = 0; i < names.Length; i++)
            {
                // Points step along x by 1, and z alternates -1, -2, -1 while point_ReturnToRoad
                // keeps z 0. Four names ending in point_ReturnToRoad give (1, 0, -1), (2, 0, -2),
                // (3, 0, -1) and (4, 0, 0).
                Go(names[i], site).transform.localPosition = new Vector3(i + 1f, 0f, names[i] == "point_ReturnToRoad" ? 0f : -1f - i % 2);
            }
            // Every site gets this point at (0, 3, -8).
            Go("point_CameraOrientation", site).transform.localPosition = new Vector3(0f, 3f, -8f);
        }

        private static object Textures(InteractiveLevel level)
        {
            // A single blank texture for the texture lists that the robot and flowerbed logics
            // take.
            return new[] { level.Host.Object(Player.GameAssets.BlankTexture("Robot")) };
        }

        private static GameObject Lane(string name, Transform parent, float x, float z)
        {
            var go = InteractiveLevel.Go(name, parent, x);
            // Sets x again together with z, since Go sets only x.
            go.transform.localPosition = new Vector3(x, 0f, z);
            return go;
        }

        private static AudioSource Sound(string name, Transform parent)
        {
            var source = Go(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();
            // 300 samples at 1000 a second give a 0.3 s clip.
            source.clip = AudioClip.Create(name, 300, 1, 1000, false);
            return source;
        }

        /// <summary>At the logic's output the animation ends after a short while and calls the logic's inputs in turn.</summary>
        private static void Then(InteractiveLevel level, string output, params string[] inputs)
        {
            // 0.3 s, the same length as the clips that Sound makes.
            var delay = level.Host.Add("DelayElement", new { Delay = 0.3f });
            level.Host.Link(level.Logic, output, delay, "Start");
            for (int i = 0; i < inputs.Length; i++)
            {
                // The link order i makes the inputs fire in the order they are given.
                level.Host.Link(delay, "Complete", level.Logic, inputs[i], i);
            }
        }

        private static void Variable(InteractiveLevel level, string field, GameObject[] objects)
        {
            // Links an array variable of the given objects to the logic field.
            level.Host.LinkVariable(level.Logic, field, level.Host.Add("VariableArrayVSObject", new { _value = objects.Select(o => level.Host.Object(o)).ToArray() }));
        }

        /// <summary>The level of one vehicle, with its site prefab as the vehicle's logic looks into it.</summary>
        internal static InteractiveLevel Level(string vehicle, int current = 0)
        {
            InteractiveLevel level;
            // The site callback sets extra while the constructor runs, so the lines after a
            // constructor can use it: Kapa and Roller give it its wheels.
            GameObject extra = null;
            switch (vehicle)
            {
                case "Buldozer":
                    // Only this case passes current on; every other vehicle starts with block 0
                    // current.
                    return new InteractiveLevel(vehicle, "SandObject", "SandEnter", "SandExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        var robot = Skinned("Robot", site);
                        // The angry sound sits under a child of its own below the robot.
                        Sound("Angry", Go("RobotAngry", robot.transform).transform);
                        Sound("RobotEngine", robot.transform);
                        Go("States", site, typeof(Animator));
                        Points(site, "point_StartParking", "point_BuldozerPlace", "point_BuryComplete", "point_ReturnToRoad");
                        logic["RobotTextures"] = Textures(l);
                    }, null, current);
                case "Crane":
                    level = new InteractiveLevel(vehicle, "CatchObject", "CatchEnter", "CatchExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        var robot = Skinned("Robot", site);
                        Sound("Help", robot.transform);
                        Sound("Engine", robot.transform);
                        var leva = Go("Leva", site);
                        Sound("LevaEngine", leva.transform);
                        var pelvis = Go("LevaPelvis", leva.transform);
                        // Adds the bones LevaPelvisBone001 to LevaPelvisBone004.
                        for (int i = 1; i <= 4; i++)
                        {
                            Go("LevaPelvisBone00" + i, pelvis.transform);
                        }
                        Points(site, "point_StartParking", "point_PlaceCrane", "point_ReturnToRoad");
                        logic["RobotTextures"] = Textures(l);
                        // The magnet hangs from the vehicle, not from the site.
                        logic["Magnet"] = l.Host.Object(Go("Magnet", l.Vehicle.transform));
                    });
                    // One delay after CatchRobot calls HoldRobot and then ReleaseRobot.
                    Then(level, "CatchRobot", "HoldRobot", "ReleaseRobot");
                    return level;
                case "Destructor":
                    level = new InteractiveLevel(vehicle, "HouseObject", "HouseEnter", "HouseExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        Go("House", site, typeof(Animator));
                        Points(site, "point_StartParking", "point_EndParking", "DestructPoint", "EffectPoint", "point_ReturnToRoad");
                    });
                    // One delay after Destruction calls Destruct and then DestructComplete.
                    Then(level, "Destruction", "Destruct", "DestructComplete");
                    return level;
                case "Helicopter":
                    level = new InteractiveLevel(vehicle, "InteractiveObject", "InteractiveEnter", "InteractiveExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        Go("Robot_Start", site, typeof(Animator));
                        Go("Robot_End", site, typeof(Animator));
                        Sound("RobotHelp", site);
                        // The marker's particle system sits under the box.
                        Go("Marker", Go("Box", site, typeof(Animator)).transform, typeof(ParticleSystem));
                        Points(site, "point_PlaceCopterStart", "point_PlaceCopterEnd", "point_ReturnToRoad");
                        logic["HelicopterHook"] = l.Host.Object(Go("Hook", l.Vehicle.transform));
                    });
                    // TakeBox and PutBox each get a delay of their own, and both call HookPrepared
                    // and then HookComplete.
                    Then(level, "TakeBox", "HookPrepared", "HookComplete");
                    Then(level, "PutBox", "HookPrepared", "HookComplete");
                    return level;
                case "Kapa":
                    level = new InteractiveLevel(vehicle, "PitObject", "PitEnter", "PitExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        var states = Go("States", site);
                        Go("Pit", states.transform);
                        // Only the Pit state is active at the start.
                        Go("Dug", states.transform).SetActive(false);
                        Points(site, "point_StartParking", "point_PlaceKapa", "point_PlaceLeva", "point_ReturnToRoad");
                        // The leva stands at the scene root, apart from the site.
                        extra = Go("Leva", null, typeof(Animator));
                        Sound("LevaEngine", extra.transform);
                        logic["Leva"] = l.Host.Object(extra);
                        logic["KapuHill"] = l.Host.Object(Go("KapuHill", l.Vehicle.transform));
                        // Hands over LevaHills itself, the parent of its Hill child.
                        logic["LevaHills"] = l.Host.Object(Go("Hill", Go("LevaHills", extra.transform).transform).transform.parent.gameObject);
                    }, "KapuInteractiveTutorial");
                    // extra is the leva built in the callback above.
                    Variable(level, "LevaWheels", new[] { Go("LevaWheel", extra.transform) });
                    // One delay after DiggingSound calls the four inputs in order.
                    Then(level, "DiggingSound", "ChangePitState", "ShowHill", "HideHill", "CompleteCurrentDigging");
                    return level;
                case "Mixer":
                    level = new InteractiveLevel(vehicle, "FoundationObject", "FoundationEnter", "FoundationExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        Go("Concrete", site);
                        var states = Go("States", site);
                        Go("Dust", states.transform, typeof(ParticleSystem));
                        for (int i = 0; i < 4; i++)
                        {
                            // Only State0 is active at the start.
                            Go("State" + i, states.transform).SetActive(i == 0);
                        }
                        Points(site, "point_StartParking", "point_PlaceMixer", "point_Concrete_Complete", "point_ReturnToRoad");
                        logic["MixerEffect"] = l.Host.Object(Go("MixerEffect", l.Vehicle.transform, typeof(Animator)));
                    });
                    Then(level, "FillFoundation", "StartFill", "StopFill");
                    return level;
                case "Roller":
                    level = new InteractiveLevel(vehicle, "AsphalticObject", "AsphalticEnter", "AsphalticExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        Go("States", site, typeof(Animator));
                        Skinned("Cone", Go("Cones", site).transform);
                        Points(site, "point_StartParking", "point_PlaceRoller", "point_RolloutComplete", "point_PlaceGruzik", "point_ReturnToRoad");
                        extra = Go("Gruzik", null, typeof(Animator));
                        Sound("GruzikEngine", extra.transform);
                        logic["Gruzik"] = l.Host.Object(extra);
                    });
                    // extra is the Gruzik built in the callback; this level wires no Then.
                    Variable(level, "GruzikWheels", new[] { Go("GruzikWheel", extra.transform) });
                    return level;
                case "Garbagetruck":
                    level = new InteractiveLevel(vehicle, "Objects", "ObjectEnter", "ObjectExit", (l, logic) =>
                    {
                        // The garbage is the site prefab; lanes 1 to 3 lie at z -1, 0 and 1, as do the truck's places.
                        l.Prefab.AddComponent<BoxCollider>();
                        l.Prefab.tag = "Object";
                        var oil = Go("Oil", null, typeof(BoxCollider));
                        oil.tag = "Obstacle";
                        // The prefab is the only object and the oil the only obstacle the logic is
                        // given.
                        logic["Objects"] = new[] { l.Host.Object(l.Prefab) };
                        logic["Obstacles"] = new[] { l.Host.Object(oil) };
                        // Three truck places at z -1, 0 and 1, at the scene root.
                        logic["Places"] = new[] { -1f, 0f, 1f }.Select(z => l.Host.Object(Lane("Place", null, 0f, z))).ToArray();
                        foreach (var container in l.Containers)
                        {
                            for (int line = 1; line <= 3; line++)
                            {
                                Lane("point_Start_" + line, container, 0f, line - 2f);
                            }
                            Lane("point_End_1", container, 10f, -1f);
                        }
                    });
                    // A straight curve from 0 at time 0 to 1 at time 1.
                    level.Host.LinkVariable(level.Logic, "ObjectMotionCurve", level.Host.Add("VariableAnimationCurve", new { _value = new { keys = new[] { new { time = 0f, value = 0f }, new { time = 1f, value = 1f } } } }));
                    return level;
                case "WaterMachine":
                    return new InteractiveLevel(vehicle, "FlowerbedObject", "FlowerbedEnter", "FlowerbedExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        Skinned("Flowerbed", site);
                        // A single point, at (1, 0, -1).
                        Points(site, "point_Water");
                        logic["FlowerbedTextures"] = Textures(l);
                    });
                case "Wrecker":
                    return new InteractiveLevel(vehicle, "EvacuationObject", "EvacuationEnter", "EvacuationExit", (l, logic) =>
                    {
                        var site = l.Prefab.transform;
                        Go("TriggerOn", site, typeof(BoxCollider));
                        // The car starts inactive.
                        Go("Car", Go("States", site).transform, typeof(Animator)).SetActive(false);
                        Points(site, "point_StartParking", "point_EndParking", "point_PlaceWrecker");
                    });
            }
            // Any other name throws, with the name as the message.
            throw new ArgumentException(vehicle);
        }

        /// <summary>
        /// The vehicle drives on the forward button, stops on its release and backs on a back movement; at each site
        /// the action button becomes usable and its click plays the task to its end (a cut-scene movement, a score and
        /// the interactive Complete) and the camera back to its pose; the tutorial shows its two phases once, the level
        /// completes after the last site, and driving on, the sites come round again from the pool.
        /// </summary>
        [Theory]
        [InlineData("Buldozer")]
        [InlineData("Crane")]
        [InlineData("Destructor")]
        [InlineData("Helicopter")]
        [InlineData("Kapa")]
        [InlineData("Mixer")]
        [InlineData("Roller")]
        [InlineData("WaterMachine")]
        [InlineData("Wrecker")]
        public void Vehicle_DoesItsTaskAtEachStopAndCompletesTheLevel(string vehicle)
        {
            using (var level = Level(vehicle))
            {
                var action = level.Action.GetComponent<Button>();
                level.Run();
                // Two seconds in, only the first tutorial phase has been shown.
                EngineLoop.Run(2f);
                Assert.Equal(new[] { (0, true) }, level.Events.OfType<GamePlay.InteractiveTutorialPhase>().Select(p => (p.Phase, p.State)));

                // The driving and the endless road take the same path for every vehicle: checked on one.
                var shared = vehicle == "Buldozer";
                if (shared)
                {
                    var x = level.Vehicle.transform.position.x;
                    // Forward is held for 0.25 s; after the release, another 0.25 s must leave x
                    // exactly where it was.
                    level.Press(true);
                    EngineLoop.Run(0.25f);
                    level.Press(false);
                    var moved = level.Vehicle.transform.position.x;
                    EngineLoop.Run(0.25f);
                    Assert.True(moved > x && level.Vehicle.transform.position.x == moved, "forward and stop");
                    // A Movemenent of -1 backs the vehicle for 0.1 s, and 0 stops it.
                    GlobalEvent.BaseEvent<GamePlay.Movemenent>.Call(new GamePlay.Movemenent(-1));
                    EngineLoop.Run(0.1f);
                    GlobalEvent.BaseEvent<GamePlay.Movemenent>.Call(new GamePlay.Movemenent(0));
                    Assert.True(level.Vehicle.transform.position.x < moved, "back");
                }

                var sites = level.Sites();
                // Two sites must be live before any task starts.
                Assert.Equal(2, sites.Length);
                for (int i = 0; i < sites.Length; i++)
                {
                    var site = sites[i];
                    level.Press(true);
                    // Drives until the vehicle is within 0.5 of the site, for up to 10 s.
                    Assert.True(level.Until(() => level.Vehicle.transform.position.x >= site.transform.position.x - 0.5f, 10f), "reaches the site");
                    level.Press(false);
                    // The button becomes usable only on entering the site.
                    Assert.False(action.interactable);
                    // The TriggerOn box collider, the only collider in these site prefabs.
                    var collider = site.GetComponentInChildren<Collider>();
                    // The message goes to the vehicle as a physics contact would send it, and the
                    // button must be usable right after, with no frame run.
                    level.Vehicle.SendMessage("OnTriggerEnter", collider);
                    Assert.True(action.interactable);
                    level.Click();
                    // Completes add up across sites, so after site i there are i + 1 of them; the
                    // task gets up to 30 s.
                    Assert.True(level.Until(() => level.Count<GamePlay.Interactive.Complete>() == i + 1, 30f), "the task ends");
                    level.Vehicle.SendMessage("OnTriggerExit", collider);
                    Assert.Equal(i + 1, level.Count<GamePlay.AddScore>());
                    // The camera's y and z are back at their starting 1 and -10.
                    Assert.Equal((1f, -10f), (Camera.main.transform.position.y, Camera.main.transform.position.z));
                    Assert.Contains(level.Events.OfType<GamePlay.Interactive.CutSceneMovement>(), m => m.State);
                }
                // Half a second after the last site.
                EngineLoop.Run(0.5f);
                Assert.Equal(1, level.Count<GameApp.MessageInterface.GUI.ShowCompleteWindow>());
                // Each tutorial phase is shown and hidden once.
                Assert.Equal(new[] { (0, true), (0, false), (1, true), (1, false) }, level.Events.OfType<GamePlay.InteractiveTutorialPhase>().Select(p => (p.Phase, p.State)));
                if (!shared)
                {
                    return;
                }

                // On the endless road (a narrow view following the vehicle) the passed sites go back to the pool and the
                // blocks that come round again get sites from it.
                var camera = Camera.main;
                camera.fieldOfView = 10f;
                level.Press(true);
                var reused = level.Until(() =>
                {
                    // The camera is moved to the vehicle's x before every check, so the view keeps
                    // up with the vehicle.
                    camera.transform.position = new Vector3(level.Vehicle.transform.position.x, camera.transform.position.y, camera.transform.position.z);
                    // Reuse means that a site from the first list is live again ahead of the
                    // vehicle.
                    return level.Sites().Any(s => sites.Contains(s) && s.transform.position.x > level.Vehicle.transform.position.x);
                }, 20f);
                Assert.True(reused, "a site comes round again");
            }
        }

        /// <summary>
        /// The garbage truck drives on by itself and changes lane on the up and down buttons; catching the garbage in its
        /// lane scores and completes the task, the tutorial shows up and then down once, and the level completes after
        /// the last garbage (the first block after the current one is left empty).
        /// </summary>
        [Fact]
        public void Garbagetruck_ChangesLaneAndCatchesTheGarbage()
        {
            using (var level = Level("Garbagetruck"))
            {
                var truck = level.Vehicle.transform;
                level.Run();
                EngineLoop.Run(2f);
                // The truck has moved without any press.
                Assert.True(truck.position.x > 0f);
                Assert.Equal(new[] { (0, true) }, level.Events.OfType<GamePlay.InteractiveTutorialPhase>().Select(p => (p.Phase, p.State)));

                // The up lane takes z from 0 to 1 and the down lane brings it back to 0; only down
                // events are sent.
                level.Press(true, level.Forward);
                EngineLoop.Run(0.3f);
                Assert.Equal(1f, truck.position.z);
                level.Press(true, level.Action);
                EngineLoop.Run(0.3f);
                Assert.Equal(0f, truck.position.z);

                var garbage = level.Sites();
                // Two garbage pieces, at x 24 and 28.
                Assert.Equal(new[] { 24f, 28f }, garbage.Select(g => g.transform.position.x));
                for (int i = 0; i < garbage.Length; i++)
                {
                    var item = garbage[i].transform;
                    // Each press moves one lane in 0.3 s, toward the garbage's z.
                    while (truck.position.z != item.position.z)
                    {
                        level.Press(true, truck.position.z < item.position.z ? level.Forward : level.Action);
                        EngineLoop.Run(0.3f);
                    }
                    // Up to 10 s to reach the garbage's x.
                    Assert.True(level.Until(() => truck.position.x >= item.position.x, 10f), "reaches the garbage");
                    // The garbage's own box collider.
                    level.Vehicle.SendMessage("OnTriggerEnter", item.GetComponent<Collider>());
                    // Up to 5 s for the catch to complete the task.
                    Assert.True(level.Until(() => level.Count<GamePlay.Interactive.Complete>() == i + 1, 5f), "the garbage is caught");
                    Assert.Equal(i + 1, level.Count<GamePlay.AddScore>());
                }
                EngineLoop.Run(0.5f);
                Assert.Equal(1, level.Count<GameApp.MessageInterface.GUI.ShowCompleteWindow>());
                Assert.Equal(new[] { (0, true), (0, false), (1, true), (1, false) }, level.Events.OfType<GamePlay.InteractiveTutorialPhase>().Select(p => (p.Phase, p.State)));
            }
        }
    
        /// <summary>
        /// On an endless road (the camera follows the truck, passed blocks come round again) a caught garbage goes back to
        /// the pool once: a garbage on the road never jumps to another place before the truck gets to it.
        /// </summary>
        [Fact]
        public void Garbagetruck_CaughtGarbageIsNotHandedOutTwice()
        {
            using (var level = Level("Garbagetruck"))
            {
                var truck = level.Vehicle.transform;
                var camera = Camera.main.transform;
                // A narrow view, so that the passed blocks come round within a few seconds.
                Camera.main.fieldOfView = 10f;
                level.Run();
                var placed = new Dictionary<GameObject, float>();
                // 1200 frames, which Until would count as 20 s.
                for (int frame = 0; frame < 60 * 20; frame++)
                {
                    // The camera is kept at the truck's x every frame.
                    camera.position = new Vector3(truck.position.x, camera.position.y, camera.position.z);
                    // Garbage that went inactive or lost its collider counts as caught or taken
                    // back, so its recorded x is forgotten. ToList copies the keys before they are
                    // removed from the dictionary.
                    foreach (var gone in placed.Keys.Where(g => !g.activeInHierarchy || !g.GetComponent<Collider>().enabled).ToList())
                    {
                        placed.Remove(gone);
                    }
                    foreach (var garbage in level.Sites().Where(g => g.GetComponent<Collider>().enabled))
                    {
                        // A piece seen before must still be at the x recorded then.
                        if (placed.TryGetValue(garbage, out var x))
                        {
                            Assert.Equal(x, garbage.transform.position.x);
                        }
                        placed[garbage] = garbage.transform.position.x;
                        // Once a piece is level with or behind the truck, a trigger message
                        // catches it.
                        if (garbage.transform.position.x <= truck.position.x)
                        {
                            level.Vehicle.SendMessage("OnTriggerEnter", garbage.GetComponent<Collider>());
                        }
                    }
                    EngineLoop.Frame();
                }
                // At least six catches over the 1200 frames.
                Assert.True(level.Count<GamePlay.AddScore>() >= 6);
            }
        }
    }
}
