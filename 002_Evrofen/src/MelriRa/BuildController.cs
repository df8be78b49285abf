/*
 * Runs the interactive build phase, in which the player drags loose parts of a model onto their
 * slots on a root object. Starting the build reads tuning values from settings, shows the phase
 * object and waits for a PrefixComplete event. That event's handler fills a map from each source
 * GameObject to its part state and attaches drag logic whose start, check and finish callbacks
 * route back into this class. Every drag tweens the root and the camera, hides the other unplaced
 * parts and, on a wrong order, pulses a warning material. When every part is placed, a queued
 * sequence shows the animated building, raises completion events and ends the phase.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using static GameApp;
using static GameApp.MessageInterface.Analytics;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Build;
using static MelriRa.GameplayGUILogic.MessageInterface;
using Evrofen;
using Evrofen.Elements;
using Evrofen.Localization;
using DorvoRix;
using static MelriRa.TaskManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Task = MelriRa.TaskManager.Task;
using Debug = UnityEngine.Debug;

namespace MelriRa
{
  /// <summary>
  /// Graph element with one input point and two output points. The fields under it are tuning
  /// values, shared tween handles and the per-part state that the drag callbacks read and update.
  /// </summary>
  [Evrofen.ElementDefinition(Name = "Build Controller", Path = "_MelriRa/Build with Leo/GamePlay",
    Tooltip = "build object controller")]
  public class BuildController : Element {

    /// <summary>
    /// Per-part runtime state, keyed by the part's source GameObject. PartRenderers and
    /// SourceMaterials line up by index, so the material stored at index i is the one restored to
    /// renderer i.
    /// </summary>
    private class PartStateData {
      public string           Name;
      public bool             IsPlaced;
      public IBuildingPart    Logic;
      public bool             UseRootOrientation;
      public bool             DontUseColliderForRoot;
      public Quaternion       RootOrientation = Quaternion.identity;
      public AudioClip        PartNameVoice;
      public List<Renderer>   PartRenderers;
      public List<Material>   SourceMaterials;
      /// <summary>
      /// Count of drops that failed while isFailedPart was false. OnReturnToMenu uses it to find
      /// the part with the most errors.
      /// </summary>
      public int              ErrorCount;
    }
    public INPUT_POINT           StartBuild = new INPUT_POINT();
    public OUTPUT_POINT          Started    = new OUTPUT_POINT();
    public OUTPUT_POINT          Complete   = new OUTPUT_POINT();
    
    public VARIABLE_LINK<VSObject> BuildPhaseObject = new VARIABLE_LINK<VSObject>();
    public VARIABLE_LINK<VSObject> BuildingData     = new VARIABLE_LINK<VSObject>();
    public VARIABLE_LINK<string>   LocalSettingName = new VARIABLE_LINK<string>();
    public        VSObject         BuildingObject;
    public        VSObject         BuildingAnimatedObject;
    public        VSObject         BuildRaycaster;
    public        VSObject         BuildCompleteEffect;
    public        VSObject         WrongMaterial;
    public        SoundDefinition  PartNameSound;
    public        VSObject         FingerTutorial;

    /// <summary>
    /// These defaults are overwritten from GameplaySetting and the local setting when the build
    /// starts. _awakeDuration comes from the building data instead.
    /// </summary>
    private float _successPlaceDistance = 0.1f;
    private float _rootMotionTime       = 1f;
    private float _cameraMotionTime     = 0.5f;
    private float _zoomCameraValue      = 0.5f;
    private float _delayAfterPlacePart  = 0.5f;
    private float _awakeDuration        = 1f;
    private float _wrongAlphaTarget     = 0.5f;
    private float _wrongPulsationTime   = 0.35f;
    
    /// <summary>
    /// Filled in OnPrefixComplete. If two parts name the same source object, the first entry wins.
    /// </summary>
    private Dictionary<GameObject, PartStateData>  _partStateData       = new Dictionary<GameObject, PartStateData>();
    private TaskManager                            _taskManager         = new TaskManager();
    private BuildingObjectData                     _buildingData;
    private GameObject                             _buildingObjectRoot;
    private Vector3                                _rootPositionForPlacePart;
    private Transform                              _completeViewTransform;
    private Vector3                                _storeCameraPosition;
    private Quaternion                             _storeRootRotation;
    private Vector3                                _storeRootPosition;
    private Vector3                                _zoomCameraTarget;
    /// <summary>
    /// Holds the active root tween, or null once it has completed. CheckDragPart will not accept a
    /// placement while this is non-null.
    /// </summary>
    private Tweener                                _currentRootTweener;
    private Tweener                                _currentCameraTweener;
    private Task                                   _wrongPulsationTask;
    private AudioSource                            _partNameAudioSource;
    private bool                                   _partNamePlaying;
    private bool                                   _delayedFinishBuild;
    private Stopwatch                              _measureTime;
    
    /// <summary>
    /// -1 means not yet looked up. LayerMask.NameToLayer also returns -1 for an unknown name, so in
    /// that case the lookup runs again on every access.
    /// </summary>
    private static int _selectedStateLayer   = -1;
    public static  int SelectedStateLayer {
      get {
        if(_selectedStateLayer < 0) {
          _selectedStateLayer = LayerMask.NameToLayer("SelectedPart");
        }
        return _selectedStateLayer;
      }
    }
    
    private static int _unselectedStateLayer   = -1;
    public static  int UnselectedStateLayer {
      get {
        if(_unselectedStateLayer < 0) {
          _unselectedStateLayer = LayerMask.NameToLayer("Default");
        }
        return _unselectedStateLayer;
      }
    }

    public override void Constructor() {
      // With SkipBuild set, the tutorial-complete event fires and the phase ends at once, without
      // subscribing to events or reading the other settings. Otherwise the real setup is left to
      // OnPrefixComplete.
      StartBuild.Handler = () => {
        var gameplaySetting = (Setting)SettingDB.Instance["GameplaySetting"];
        var colorSetting    = SingletonElement<SettingDB>.Instance[LocalSettingName.Value] as Setting;
        
        var skipBuild = gameplaySetting.GetParamterValue<bool>("SkipBuild");
        if(skipBuild) {
          GlobalEvent.BaseEvent<BuildTutorialComplete>.Call();
          CompleteBuild();
        }
        else {
          // Only the part-name voice uses this source. PlayPartNameVoice assigns its clip before
          // each playback.
          _partNameAudioSource   = MonoBehaviourSingleton<SoundEngine>.Instance.GetSound(PartNameSound.Name, PartNameSound.Channel);
          _successPlaceDistance  = gameplaySetting.GetParamterValue<float>("SuccessPlaceDistance");
          _rootMotionTime        = gameplaySetting.GetParamterValue<float>("RootMotionTime");
          _cameraMotionTime      = gameplaySetting.GetParamterValue<float>("CameraMotionTime");
          // ZoomCameraValue is the only value read from the setting named by LocalSettingName. All
          // the others come from GameplaySetting.
          _zoomCameraValue       = colorSetting.GetParamterValue<float>("ZoomCameraValue");
          _delayAfterPlacePart   = gameplaySetting.GetParamterValue<float>("DelayAfterPlacePart");
          _wrongAlphaTarget      = gameplaySetting.GetParamterValue<float>("WrongAlphaTarget");
          _wrongPulsationTime    = gameplaySetting.GetParamterValue<float>("WrongPulsationTime");
          
          BuildPhaseObject.Value.Get<GameObject>().SetActive(true);
          
          // The ReturnToMenu subscription is removed only when the building is completed, in
          // FinishDragPart.
          MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe<ReturnToMenu>(OnReturnToMenu);
          MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe<PrefixComplete>(OnPrefixComplete);
          GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Build.Start>.Call();
        }
      };
    }

    private void OnPrefixComplete(PrefixComplete ev) {
      // Unsubscribes itself first, so the setup below runs once per build start.
      MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe<PrefixComplete>(OnPrefixComplete);
      // The stopwatch goes into the completion and cancel analytics events, so it measures the
      // time from setup to the end.
      _measureTime = Stopwatch.StartNew();
      
      var buildObject = BuildPhaseObject.Value.Get<GameObject>();
      
      var buildingData                        = BuildingData.Value.Get<BuildingObjectData>();
      _buildingObjectRoot                     = buildObject.transform.Find(buildingData.RootPart).gameObject;
      _rootPositionForPlacePart               = buildObject.transform.Find(buildingData.RootPlacePosition).position;
      _completeViewTransform                  = buildObject.transform.Find(buildingData.CompleteViewPosition);
      _awakeDuration                          = buildingData.AwakeDuration;
      
      var rootPart = _buildingObjectRoot.AddComponent<RootPartLogic>();
      rootPart.Initialize();
      // The middle callback stores the root's current rotation as the rest rotation, so
      // ReturnRootRotation brings the root back to whatever orientation it had when the root logic
      // last invoked it.
      rootPart.RegisterRotateCallback(null, () => {
        _storeRootRotation = _buildingObjectRoot.transform.rotation; 
      }, null);
      
      _storeCameraPosition  = Camera.main.transform.position;
      // Zoom target is fixed once. For example, a camera at (0,2,-5) facing (0,0,1) with
      // ZoomCameraValue 0.5 gives (0,2,-4.5).
      _zoomCameraTarget     = Camera.main.transform.position + Camera.main.transform.forward * _zoomCameraValue;
      _storeRootRotation    = _buildingObjectRoot.transform.rotation;
      _storeRootPosition    = _buildingObjectRoot.transform.position;
      
      // Clears state left from any earlier run before the parts are registered again.
      _partStateData.Clear();
      foreach (var part in buildingData.BuildingParts) {
        var source    = buildObject.transform.Find(part.Source);
        var targets   = new List<Transform>();
        // A part with no target names is parented to the root. StartDragPart treats that
        // single-root case as always allowed.
        if(part.Targets.Length == 0) {
          targets.Add(_buildingObjectRoot.transform);
        } else {
          for (int i = 0; i < part.Targets.Length; i++) {
            targets.Add(buildObject.transform.Find(part.Targets[i]));
          }
        }
        
        var position  = buildObject.transform.Find(part.TargetPosition);
        var buildPart = source.gameObject.AddComponent<BuildingPartLogic>();
        buildPart.Initialize(targets, position);
        // The drag logic calls back into StartDragPart, CheckDragPart and FinishDragPart, so each
        // part's behaviour is driven from this class.
        buildPart.RegisterCallback(StartDragPart, CheckDragPart, FinishDragPart);

        var  partInfo = new PartStateData {
          Name                   = part.Source,
          Logic                  = buildPart,
          UseRootOrientation     = !string.IsNullOrEmpty(part.RootOrientation),
          DontUseColliderForRoot = part.DontUseColliderForRoot,
          RootOrientation        = string.IsNullOrEmpty(part.RootOrientation) ? Quaternion.identity : buildObject.transform.Find(part.RootOrientation).rotation,
          PartNameVoice          = Singleton<GameLocalization>.Instance.GetResourceByTag(part.PartNameTag.Tag) as AudioClip,
          PartRenderers          = new List<Renderer>(source.GetComponentsInChildren<Renderer>()),
          SourceMaterials        = new List<Material>()
        };
        // Reading Renderer.material gives each renderer its own material instance. These are the
        // instances restored after the warning material.
        for (var i = 0; i < partInfo.PartRenderers.Count; i++) {
          partInfo.SourceMaterials.Add(partInfo.PartRenderers[i].material);
        }
        if(_partStateData.ContainsKey(source.gameObject) == false) {
          _partStateData.Add(source.gameObject, partInfo);
        }
        
        // Only parts flagged for the tutorial go on to enable the raycaster and raise
        // BuildTutorialComplete.
        if(part.UseForTutorial == false) {
          continue;
        }

        // On a first run the tutorial animates this part into place by itself. The completion
        // callback marks the part placed, saves the shown flag and returns the camera and root to
        // rest.
        if(Singleton<GameApp>.Instance.GameSave.TutorialWasShowed == false) {
          ShowTutorial(source.gameObject, targets[0], position,
            ()=> {
              MoveRootToCamera(source.gameObject, position, _rootMotionTime);
              ZoomInCamera(_cameraMotionTime, source.gameObject);
              VisiblePartsExcludeSelected(source.gameObject, false);
            },
            () => {
              Singleton<GameApp>.Instance.GameSave.TutorialWasShowed = true;
              Singleton<GameApp>.Instance.GameSave.Save();
              partInfo.IsPlaced = true;
              ZoomOutCamera(_cameraMotionTime);
              ReturnRootRotation(_rootMotionTime);
              VisiblePartsExcludeSelected(source.gameObject, true);
              BuildRaycaster.Get<BaseRaycaster>().enabled = true;
              GlobalEvent.BaseEvent<BuildTutorialComplete>.Call();
            });
        }
        else {
          // When the tutorial was already seen, input is enabled after a fixed half-second delay
          // instead.
          _taskManager.AddTask(new WaitForSeconds(0.5f), () => {
            BuildRaycaster.Get<BaseRaycaster>().enabled = true;
            GlobalEvent.BaseEvent<BuildTutorialComplete>.Call();
          });
        }
      }
      
      Started.Execute();
    }
    
    /// <summary>
    /// Reports cancellation with the part that failed most often. Because the comparison is strict,
    /// ties keep the first part found. With no errors the event gets an empty name and a count of
    /// 0.
    /// </summary>
    private void OnReturnToMenu(ReturnToMenu ev) {
      var errorCount = 0;
      var partName   = string.Empty;
      
      foreach(var part in _partStateData.Values) {
        if(part.ErrorCount > errorCount) {
          errorCount   = part.ErrorCount;
          partName     = part.Name;
        }
      }
      
      GlobalEvent.BaseEvent<BuildCanceled>.Call(new BuildCanceled(_measureTime, partName, errorCount));
    }
    
    private bool StartDragPart(GameObject source, List<Transform> parents, Transform targetPosition) {
      // The drag is in order when the only parent is the root, or when every parent part is
      // already placed. The loop stops at the first parent that is not yet placed.
      var result = parents.Count == 1 && parents.Contains(_buildingObjectRoot.transform);
      if(result == false) {
        foreach(var parent in parents) {
          result = _partStateData[parent.gameObject].IsPlaced;
          if(result == false) {
            break;
          }
        }
      }

      // The voice and TakePart event fire for both orders, so even a wrong pick names the part.
      PlayPartNameVoice(source);
      GlobalEvent.BaseEvent<TakePart>.Call();
      
      if(result) {
        MoveRootToCamera(source, targetPosition, _rootMotionTime);
        ZoomInCamera(_cameraMotionTime, source);
        GlobalEvent.BaseEvent<RootMoveToPart>.Call();
      }
      else {
        // For a wrong order, the root still slides to the placing position but is not rotated, and
        // the part pulses with the warning material.
        SetWrongMaterial(source, true);
        MoveRootToCamera(source, targetPosition, _rootMotionTime, true);
        ZoomInCamera(_cameraMotionTime, source);
      }
      
      // Hides the other unplaced parts while one is held. FinishDragPart shows them again when the
      // part is released or placed.
      VisiblePartsExcludeSelected(source, false);
      return result;
    }

    private bool CheckDragPart(float distanceBetweenSourceAndTarget) {
      // Accepts placement within the configured distance, and only after the root tween has
      // finished. For example, with 0.1, a distance of 0.08 passes and 0.12 does not.
      return distanceBetweenSourceAndTarget <= _successPlaceDistance && _currentRootTweener == null;
    }

    private void FinishDragPart(GameObject source, bool result, bool isFailedPart) {
      var partInfo   = _partStateData[source];
      partInfo.IsPlaced = result;
      // The warning material is cleared on every release, whether or not the drop succeeded.
      SetWrongMaterial(source, false);
      if(result == false) {
        ZoomOutCamera(_cameraMotionTime);
        ReturnRootRotation(_rootMotionTime);
        VisiblePartsExcludeSelected(source, true);
        // Errors are counted only when isFailedPart is false.
        if(isFailedPart == false) {
          partInfo.ErrorCount++;
        }
      }
      else {
        GlobalEvent.BaseEvent<PlacePart>.Call();
        ResizeRootCollider(source);
        
        // When parts remain, the view returns to rest after DelayAfterPlacePart, giving time to
        // see the placed part.
        if(CheckCompleteBuilding() == false) {
          _taskManager.AddTask(new WaitForSeconds(_delayAfterPlacePart), () => { 
            ZoomOutCamera(_cameraMotionTime);
            ReturnRootRotation(_rootMotionTime);
            VisiblePartsExcludeSelected(source, true);
          });
        }
        else {
          MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe<ReturnToMenu>(OnReturnToMenu);
          ZoomOutCamera(_cameraMotionTime);
          // Stops any root tween so it cannot fight the lerp toward the complete view.
          if(_currentRootTweener != null) {
            _currentRootTweener.Kill();
            _currentRootTweener = null;
          }
          
          var sourceRootRotation = _buildingObjectRoot.transform.rotation;
          var sourceRootPosition = _buildingObjectRoot.transform.position;
          // Steps queued in this order: move the root to the complete-view pose, swap in the
          // animated building, wait AwakeDuration and fade the screen, then wait one second and
          // end the phase.
          _taskManager.AddTask(Utils.Tween.Float(0, 1f, _rootMotionTime, value => {
            _buildingObjectRoot.transform.rotation = Quaternion.Lerp(sourceRootRotation, _completeViewTransform.rotation, value);
            _buildingObjectRoot.transform.position = Vector3.Lerp(sourceRootPosition, _completeViewTransform.position, value);
          }));
          _taskManager.AddTask(() => {
            var buildingObject     = BuildingObject.Get<GameObject>();
            var animBuildingObject = BuildingAnimatedObject.Get<GameObject>();
            buildingObject.SetActive(false);
            animBuildingObject.SetActive(true);
            animBuildingObject.GetComponent<Animator>().SetTrigger("Awake");
            // If the part-name voice is still playing, the effect and completion events are left
            // to that voice's end callback, through _delayedFinishBuild.
            if(_partNamePlaying == false) {
              BuildCompleteEffect.Get<GameObject>().SetActive(true);
              GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Build.Complete>.Call();
              GlobalEvent.BaseEvent<BuildCompleted>.Call(new BuildCompleted(_measureTime));
            }
            else {
              _delayedFinishBuild = true;
            }
          });
          _taskManager.AddTask(new WaitForSeconds(_awakeDuration), () => {
            GlobalEvent.BaseEvent<FadeScreen>.Call(new FadeScreen(FadeScreen.FadeTypeEnum.InOut, 1f));
          });
          _taskManager.AddTask(new WaitForSeconds(1f), CompleteBuild);
        }
      }
    }
    
    /// <summary>
    /// Shared by the skip path and the normal finish. It hides the phase object and fires the
    /// Complete output.
    /// </summary>
    private void CompleteBuild() {
      GlobalEvent.BaseEvent<UpdateProgressView>.Call(new UpdateProgressView());
      BuildPhaseObject.Value.Get<GameObject>().SetActive(false);
      Complete.Execute();
    }
    
    private bool CheckCompleteBuilding() {
      // Returns true for an empty map, because there is no part left unplaced.
      foreach (var part in _partStateData.Keys) {
        if(_partStateData[part].IsPlaced == false) {
          return false;
        }
      }
      return true;
    }

    private void PlayPartNameVoice(GameObject partObject) {
     // A request made while a name is already playing is ignored, so the clip is never swapped
     // mid-playback.
     if(_partNamePlaying == false) {
        _partNameAudioSource.clip = _partStateData[partObject].PartNameVoice;
        // The assignment inside the argument sets the flag and passes its new value, true here and
        // false in the end callback.
        GlobalEvent.BaseEvent<PlayPartNameVoice>.Call(new PlayPartNameVoice(_partNamePlaying = true));
        MonoBehaviourSingleton<SoundEngine>.Instance.PlaySoundSingle(PartNameSound.Name, PartNameSound.Channel, SoundChannelMode.Queue, 0.5f, () => {
          GlobalEvent.BaseEvent<PlayPartNameVoice>.Call(new PlayPartNameVoice(_partNamePlaying = false));
          if(_delayedFinishBuild) {
            BuildCompleteEffect.Get<GameObject>().SetActive(true);
            GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Build.Complete>.Call();
            GlobalEvent.BaseEvent<BuildCompleted>.Call(new BuildCompleted(_measureTime));
          }
        });
      }
    }

    private void SetWrongMaterial(GameObject part, bool state) {
      var partData = _partStateData[part];
      if(state) {
        // Each renderer gets the warning material with its own main texture copied over, so the
        // part stays recognizable while it pulses.
        var wrongMaterials = new List<Material>();
        for (var i = 0; i < partData.PartRenderers.Count; i++) {
          var r         = partData.PartRenderers[i];
          var texture   = r.material.GetTexture("_MainTex");
          r.material    = WrongMaterial.Get<Material>();
          r.material.SetTexture("_MainTex", texture);
          wrongMaterials.Add(r.material);
        }
        
        // Alpha moves between 1 and WrongAlphaTarget over WrongPulsationTime. It writes to the
        // materials collected above, so only this part's renderers pulse.
        _wrongPulsationTask = Task.Create(Utils.Tween.FloatPingPong(1f, _wrongAlphaTarget, _wrongPulsationTime, value => {
          foreach (var material in wrongMaterials) {
            var c = material.GetColor("_Color");
            c.a   = value;
            material.SetColor("_Color", c);
          }
        }, 1));
        _wrongPulsationTask.Start();
      }
      else {
        if(_wrongPulsationTask != null) {
          _wrongPulsationTask.Stop();
          _wrongPulsationTask = null;
        }
        // Puts back the materials captured during setup, matched to the renderers by index.
        for (var i = 0; i < partData.PartRenderers.Count; i++) {
          partData.PartRenderers[i].material = partData.SourceMaterials[i];
        }
      }
    }

    /// <summary>
    /// Sets the layer on the object and its direct children only. Deeper descendants keep their
    /// layer.
    /// </summary>
    public static void SetSelectedState(GameObject partObject, bool state) {
      var layer = state ? SelectedStateLayer : UnselectedStateLayer;
      partObject.layer = layer;
      for (var i = 0; i < partObject.transform.childCount; i++) {
        partObject.transform.GetChild(i).gameObject.layer = layer;
      }
    }

    /// <summary>
    /// Plays a scripted demo. After DelayBeforeBuildTutorial, the part lerps in position, rotation
    /// and scale to the target pose over BuildTutorialDuration while the finger icon follows it on
    /// screen. The part is then parented to the target, its collider is disabled, and the finger is
    /// hidden 0.3 s later.
    /// </summary>
    private void ShowTutorial(GameObject partObject, Transform target, Transform targetPosition,  Action start, Action complete) {
      // A local manager, separate from the field, so the tutorial steps are queued on their own.
      var _taskManager               = new TaskManager();
      var gameplaySetting            = (Setting)SettingDB.Instance["GameplaySetting"];
      var delayBeforeBuildTutorial   = gameplaySetting.GetParamterValue<float>("DelayBeforeBuildTutorial");
      var buildTutorialDuration      = gameplaySetting.GetParamterValue<float>("BuildTutorialDuration");
      SetSelectedState(partObject, true);
      var sourcePosition  = partObject.transform.position;
      var sourceRotation  = partObject.transform.rotation;
      var sourceScale     = partObject.transform.localScale;
      var finger          = FingerTutorial.Get<RectTransform>();
      finger.gameObject.SetActive(true);
      finger.position     = GetFingerPos(partObject.transform.position);
      _taskManager.AddTask(new WaitForSeconds(delayBeforeBuildTutorial), () => {
        start?.Invoke();
        PlayPartNameVoice(partObject);
        GlobalEvent.BaseEvent<TakePart>.Call();
        GlobalEvent.BaseEvent<RootMoveToPart>.Call();
      });
      _taskManager.AddTask(Utils.Tween.Float(0, 1f, buildTutorialDuration, value => {
        partObject.transform.position = Vector3.Lerp(sourcePosition, targetPosition.position, value);
        partObject.transform.rotation = Quaternion.Lerp(sourceRotation, targetPosition.rotation, value);
        partObject.transform.localScale = Vector3.Lerp(sourceScale, targetPosition.localScale, value);
        finger.position = GetFingerPos(partObject.transform.position);
      }),() => {
        GlobalEvent.BaseEvent<PlacePart>.Call();
        partObject.transform.SetParent(target);
        SetSelectedState(partObject, false);
        partObject.GetComponent<Collider>().enabled = false;
        ResizeRootCollider(partObject);
      });
      _taskManager.AddTask(new WaitForSeconds(0.3f), () => {
        finger.gameObject.SetActive(false);
        complete?.Invoke();
      });
    }
    private Vector3 GetFingerPos(Vector3 partPosition) {
      // Projects to screen space and zeroes z, so the value can be used directly as a UI
      // RectTransform position.
      var pos = Camera.main.WorldToScreenPoint(partPosition);
            pos.z = 0;
      return pos;
    }
    
    /// <summary>
    /// Slides the root to the placing position over the given time. A wrong-order part only moves
    /// the root. A part with a root orientation also lerps to that stored rotation. Any other part
    /// yaws the root toward the camera.
    /// </summary>
    private void MoveRootToCamera(GameObject source, Transform targetPosition, float time, bool failPart = false) {
      var sourceRootPosition = _buildingObjectRoot.transform.position;
      if(failPart) {
        BreakTweener(_currentRootTweener);
        _currentRootTweener = DOVirtual.Float(0, 1f, time, value => {
          _buildingObjectRoot.transform.position = Vector3.Lerp(sourceRootPosition, _rootPositionForPlacePart, value);
        });
        _currentRootTweener.onComplete += () => {
          _currentRootTweener = null;
        };
      }
      else {
        var partInfo = _partStateData[source];
        if(partInfo.UseRootOrientation) {
          var sourceRootRotation = _buildingObjectRoot.transform.rotation;
          var tartetRootRotation = partInfo.RootOrientation;
          BreakTweener(_currentRootTweener);
          _currentRootTweener = DOVirtual.Float(0, 1f, time, value => {
            _buildingObjectRoot.transform.position   = Vector3.Lerp(sourceRootPosition, _rootPositionForPlacePart, value);
            _buildingObjectRoot.transform.rotation   = Quaternion.Lerp(sourceRootRotation, tartetRootRotation, value);
          });
          _currentRootTweener.onComplete += () => {
            _currentRootTweener = null;
          };
        }
        else {
          // Both vectors are flattened onto the horizontal plane, so only yaw is computed. The
          // angle is unsigned from 0 to 180, and the cross product's vertical component supplies
          // the sign.
          var direction2d           = Vector3.ProjectOnPlane(targetPosition.forward, Vector3.up);
          var sourcePositionDirect2 = Vector3.ProjectOnPlane(Camera.main.transform.position - targetPosition.position, Vector3.up); 
          var a                     = Vector3.Angle(direction2d, sourcePositionDirect2);
          var cross                 = Vector3.Cross(direction2d, sourcePositionDirect2);
          var directionDot          = Vector3.Dot(cross, Vector3.up);
          var direction             = directionDot > 0 ? 1.0f : -1.0f;
          var previousValue = 0f;
          BreakTweener(_currentRootTweener);
          _currentRootTweener = DOVirtual.Float(0, 1f, time, value => {
            _buildingObjectRoot.transform.position = Vector3.Lerp(sourceRootPosition, _rootPositionForPlacePart, value);
            // Rotates by the change in progress since the last step, so the steps add up to the
            // full angle. For example, with a of 90, going from 0 to 0.3 turns 27 degrees, and
            // going from 0.3 to 0.5 turns 18 more.
            _buildingObjectRoot.transform.Rotate(Vector3.up, direction * a * (value - previousValue));
            previousValue = value;
          });
          _currentRootTweener.onComplete += () => {
            _currentRootTweener = null;
          };
        }
      }
    }
    
    /// <summary>
    /// Lerps the root from wherever it is now back to the stored rest pose. The rest rotation can
    /// change through the root's rotate callback.
    /// </summary>
    private void ReturnRootRotation(float time) {
      var sourceRootRotation = _buildingObjectRoot.transform.rotation;
      var sourceRootPosition = _buildingObjectRoot.transform.position;
      BreakTweener(_currentRootTweener);
      _currentRootTweener = DOVirtual.Float(0, 1f, time, value => {
        _buildingObjectRoot.transform.position = Vector3.Lerp(sourceRootPosition, _storeRootPosition, value);
        _buildingObjectRoot.transform.rotation = Quaternion.Lerp(sourceRootRotation, _storeRootRotation, value);
      });
      _currentRootTweener.onComplete += () => {
        _currentRootTweener = null;
      };
    }

    private void ZoomInCamera(float time, GameObject currentPart = null) {
      var cameraSourcePosition = Camera.main.transform.position;
      // While the camera moves, the held part's logic is asked to update its position on every
      // step.
      var partLogic = currentPart == null ? null : _partStateData[currentPart].Logic;
      BreakTweener(_currentCameraTweener);
      _currentCameraTweener = DOVirtual.Float(0, 1f, time, value => {
        Camera.main.transform.position = Vector3.Lerp(cameraSourcePosition, _zoomCameraTarget, value);
        if(partLogic != null) {
          partLogic.ForceUpdatePosition();
        }
      });
      _currentCameraTweener.onComplete += () => {
        _currentCameraTweener = null;
      };
    }
    
    private void ZoomOutCamera(float time) {
      var cameraSourcePosition = Camera.main.transform.position;
      BreakTweener(_currentCameraTweener);
      _currentCameraTweener = DOVirtual.Float(0, 1f, time, value => {
        Camera.main.transform.position = Vector3.Lerp(cameraSourcePosition, _storeCameraPosition, value);
      });
      _currentCameraTweener.onComplete += () => {
        _currentCameraTweener = null;
      };
    }
    
    private void BreakTweener(Tweener tweener) {
      if(tweener != null) {
        // Kill(false) stops the tween where it is and does not run its completion callback, so the
        // new tween takes over from the current pose.
        tweener.Kill(false);
        tweener = null;
      }
    }
    
    private void VisiblePartsExcludeSelected(GameObject excludeObject, bool state) {
        foreach (var part in _partStateData.Keys) {
          // Parts already placed and the excluded part are never toggled.
          if(part != excludeObject && _partStateData[part].IsPlaced == false) {
            _partStateData[part].Logic.ChangeVisible(state);
          }
        }
    }
    
    /// <summary>
    /// Adds one more trigger box to the root for each placed part, sized like the part's own box
    /// collider. Parts flagged DontUseColliderForRoot are skipped.
    /// </summary>
    private void ResizeRootCollider(GameObject part) {
      var partData = _partStateData[part];
      if(partData.DontUseColliderForRoot) {
        return;
      }
      
      var partCollider   = part.GetComponent<BoxCollider>();
      var rootCollider   = _buildingObjectRoot.AddComponent<BoxCollider>();
      rootCollider.isTrigger = true;
      rootCollider.size  = partCollider.size;
      var rootCenter     = part.transform.localPosition;
      var parent         = part.transform.parent;
      // Adds up local positions up the parent chain until the root is reached. For example, a part
      // at (0,1,0) under a parent at (2,0,0) gives a center of (2,1,0).
      while (parent != _buildingObjectRoot.transform) {
        rootCenter += parent.localPosition;
        parent     =  parent.parent;
      }
      rootCollider.center = rootCenter;
    }
  }
}
