/*
 * Moves the bound CharacterController each frame from stored axis inputs, a walk or run speed,
 * jump requests and gravity, and reports fall damage. ControllerHandler branches on whether the
 * previous Move touched the ground. On the ground, it raycasts down to test the slope and either
 * slides or builds a fresh input-driven velocity; in the air, it records where falling began and
 * can steer. Input handlers only store values that the next Update consumes. A
 * CharacaterControllerHelper added in Start records the latest contact point for the slope
 * fallback ray.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evrofen.Elements
{
    /// <summary>
    /// Визуальный элемент контроллера персонажа
    /// </summary>
    [ElementDefinition(Name = "FPSWalker", Path = "GamePlay/Mechanics/FPS", Tooltip = "first person controller", Color = "#FFEB04FF")]
    public class FPSWalkerElement : GameObjectComponentAbstract<CharacterController>, IInputPointParse, IOutputPointParse
    {
        public bool SpeedCanChangedExternal;
        public bool PlayerCanAirControl;

        [Header("Common Settings")]
        [ViewInDiagram]
        public bool PlayerCanRun = true;

        [ViewInDiagram]
        public bool PlayerCanJump = true;

        [ViewInDiagram]
        public bool PlayerCanFall = true;

        [ViewInDiagram]
        public bool PlayerCanSlide = true;

        [Header("Speed Settings")]
        public float DefaultWalkSpeed = 6f;
        public float DefaultRunSpeed = 11f;
        public float DefaultSlideSpeed = 12f;
        /// <summary>
        /// Used when both axes are non-zero. The default of 1 leaves diagonal speed about 1.41
        /// times that of a single axis.
        /// </summary>
        public float DiagonalSpeedModifier = 1f;
        /// <summary>
        /// Downward component added while grounded and then scaled by the current speed; at walk
        /// speed 6 this gives 4.5 downward before gravity, which presses the controller into the
        /// ground.
        /// </summary>
        public float AntiShakeModifier = 0.75f;

        [Header("Jump Settings")]
        public float JumpSpeed = 8f;
        public float Gravity = 20f;
        [Tooltip("Max falling height without damage")]
        public float FallingHeightThreshold = 10f;
        [Tooltip("Use value = 2 for double jump")]
        public int MaximumSimultaneousJumps = 1;

        [Header("Slide Settings")]
        public bool SlideIfSlopeLimit;

        public INPUT_POINT<float> SetWalkSpeed = new INPUT_POINT<float>();
        public INPUT_POINT<float> SetRunSpeed = new INPUT_POINT<float>();
        public INPUT_POINT Jump = new INPUT_POINT();
        public INPUT_POINT<float> MoveHorizontal = new INPUT_POINT<float>();
        public INPUT_POINT<float> MoveVertical = new INPUT_POINT<float>();
        public INPUT_POINT<bool> ToggleRun = new INPUT_POINT<bool>();

        public OUTPUT_POINT<float> PlayerTakeFallDamage = new OUTPUT_POINT<float>();

        private float _axisXValue = 0;
        private float _axisYValue = 0;

        /// <summary>
        /// Comes from the previous frame's Move flags, so the very first frame is treated as
        /// airborne.
        /// </summary>
        private bool _playerIsGrounded;
        /// <summary>
        /// Cleared while sliding, so air control does not steer after the player leaves a steep
        /// slope.
        /// </summary>
        private bool _playerCanControl;
        private bool _playerJump;

        /// <summary>
        /// Velocity carried from frame to frame; while airborne, y keeps gathering gravity.
        /// </summary>
        private Vector3 _drection = Vector3.zero;
        private float _currentSpeed;
        private float _currentWalkSpeed;
        private float _currentRunSpeed;

        private RaycastHit _raycastHit;
        private float _startFallingHeight;
        private bool _playerIsFalling = false;

        private float _slideLimit;
        private float _rayDistance;

        private int _jumpCounter = 0;

        private CharacaterControllerHelper _characaterControllerHelper;

        public override void Constructor()
        {
            base.Constructor();
            SetWalkSpeed.Handler = (value) => SetWalkSpeedHandler(value);
            SetRunSpeed.Handler = (value) => SetRundSpeedHandler(value);
            MoveHorizontal.Handler = (value) => MoveHorizontalHandler(value);
            MoveVertical.Handler = (value) => MoveVerticalHandler(value);
            Jump.Handler = () => JumpHandler();
            ToggleRun.Handler = (value) => ToggleRunHandler(value);
        }

        protected override void Start()
        {
            DoActionAfterValidation(() =>
            {
                _currentSpeed = _currentWalkSpeed = DefaultWalkSpeed;
                _currentRunSpeed = DefaultRunSpeed;

                // The ray starts at the transform position. With height 2 and radius 0.5, it
                // reaches 1.5 units down.
                _rayDistance = cacheComponent.height * .5f + cacheComponent.radius;

                // Subtracting 0.1 makes a slope of exactly slopeLimit count as a slide: 45 > 44.9.
                _slideLimit = cacheComponent.slopeLimit - .1f;

                _characaterControllerHelper = unityObject.AddComponent<CharacaterControllerHelper>();
            });
        }

        private void Update()
        {
            DoActionAfterValidation(() =>
            {
                ControllerHandler();
            });
        }

        private void ControllerHandler()
        {
            float speed = 1;

            // Applies the diagonal modifier only when both axes are non-zero.
            if((_axisXValue != 0)&&(_axisYValue != 0))
            {
                speed = DiagonalSpeedModifier;
            }

            if (_playerIsGrounded)
            {
                bool slide = false;

                if(PlayerCanSlide)
                {
                    if (Physics.Raycast(unityObject.transform.position, -Vector3.up, out _raycastHit, _rayDistance))
                    {
                        if (Vector3.Angle(_raycastHit.normal, Vector3.up) > _slideLimit)
                        {
                            slide = true;
                        }
                    }
                    else
                    {
                        // If the centre ray misses, the code casts down from one unit above the
                        // last contact point instead.
                        Physics.Raycast(_characaterControllerHelper.ContactPoint + Vector3.up, -Vector3.up, out _raycastHit);
                        if (Vector3.Angle(_raycastHit.normal, Vector3.up) > _slideLimit)
                        {
                            slide = true;
                        }
                    }
                }               

                if (PlayerCanFall)
                {
                    if(_playerIsFalling)
                    {
                        _playerIsFalling = false;
                        // Damage is reported only when the drop exceeds the threshold. Starting at
                        // 25 and landing at 12 with threshold 10 reports 13, while landing at 18
                        // reports nothing.
                        if (unityObject.transform.position.y < (_startFallingHeight - FallingHeightThreshold))
                        {
                            PlayerTakeFallDamage.Execute(_startFallingHeight - unityObject.transform.position.y);
                        }
                    }
                }

                if (slide && SlideIfSlopeLimit)
                {
                    Vector3 normal = _raycastHit.normal;
                    // Flipping y and then orthonormalising against the normal gives a unit vector
                    // along the surface that points downhill; it is then scaled by the slide
                    // speed.
                    _drection = new Vector3(normal.x, -normal.y, normal.z);
                    Vector3.OrthoNormalize(ref normal, ref _drection);
                    _drection *= DefaultSlideSpeed;
                    _playerCanControl = false;
                }
                else
                {
                    // Builds the velocity from the inputs in local space, then rotates it into
                    // world space and scales it by the current speed.
                    _drection = new Vector3(_axisXValue * speed, -AntiShakeModifier, _axisYValue * speed);

                    _drection = unityObject.transform.TransformDirection(_drection) * _currentSpeed;

                    _playerCanControl = true;
                }
            }
            else
            {
                if (PlayerCanFall && !_playerIsFalling)
                {
                    _playerIsFalling = true;
                    // Recorded once, when the player first leaves the ground, so the fall is
                    // measured from that height.
                    _startFallingHeight = unityObject.transform.position.y;
                }
                // Steering in the air needs the last grounded frame to have been a normal one, not
                // a slide.
                if (PlayerCanAirControl && _playerCanControl)
                {
                    _drection.x = _axisXValue * _currentSpeed * speed;
                    _drection.z = _axisYValue * _currentSpeed * speed;
                    _drection = unityObject.transform.TransformDirection(_drection);
                }
            }

            if (_playerJump)
            {
                _playerJump = false;
                // Every jump of a double jump starts at JumpSpeed.
                _drection.y = JumpSpeed;
            }
            else if (_playerIsGrounded && _jumpCounter > 0)
            {
                // Landing without a pending jump resets the counter, which allows the next ground
                // jump.
                _jumpCounter = 0;
            }

            // Gravity is also applied on the jump frame. With JumpSpeed 8, Gravity 20 and 60
            // frames per second, y becomes about 7.67.
            _drection.y -= Gravity * Time.deltaTime;

            // Move takes a displacement, so the velocity is multiplied by the frame time.
            CollisionFlags flags = cacheComponent.Move(_drection * Time.deltaTime);

            // Stored for the next frame's branch and for JumpHandler.
            _playerIsGrounded = (flags & CollisionFlags.CollidedBelow) != 0;
        }

        private void JumpHandler()
        {
            // On the ground, only the first jump is allowed; in the air, jumps are allowed while
            // the counter is below the maximum. With a maximum of 1, walking off a ledge leaves
            // the counter at 0, so one air jump is still possible.
            if (((_playerIsGrounded)&&(_jumpCounter == 0)) ||((!_playerIsGrounded)&&(_jumpCounter < MaximumSimultaneousJumps)))
            {
                _jumpCounter++;
                _playerJump = true;
            } 
        }

        private void WalkOrRunHandler(bool value)
        {
            if (_playerIsGrounded)
            {
                _currentSpeed = value ? _currentRunSpeed : _currentWalkSpeed;
            }
        }

        private void SetWalkSpeedHandler(float value)
        {
            // If the player is moving at walk speed right now, the new walk speed takes effect at
            // once.
            if (_currentSpeed == _currentWalkSpeed)
            {
                _currentSpeed = value;
            }
            _currentWalkSpeed = value;
        }

        private void SetRundSpeedHandler(float value)
        {
            // If the player is running right now, the new run speed takes effect at once.
            if (_currentSpeed == _currentRunSpeed)
            {
                _currentSpeed = value;
            }
            _currentRunSpeed = value;
        }

        private void MoveHorizontalHandler(float value)
        {
            _axisXValue = value;
        }

        private void MoveVerticalHandler(float value)
        {
            _axisYValue = value;
        }

        /// <summary>
        /// Switches speed immediately, whether or not the player is grounded.
        /// </summary>
        private void ToggleRunHandler(bool value)
        {
            if (value)
            {
                _currentSpeed = _currentRunSpeed;
            }
            else
            {
                _currentSpeed = _currentWalkSpeed;
            }
        }

        /// <summary>
        /// Movement axes are always offered; speed, run and jump points depend on the flags.
        /// </summary>
        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> returnedDictionary = new Dictionary<string, object>();
            if (SpeedCanChangedExternal)
            {
                returnedDictionary.Add("SetWalkSpeed", SetWalkSpeed);
                if (PlayerCanRun)
                {
                    returnedDictionary.Add("SetRunSpeed", SetRunSpeed);
                }
            }
            returnedDictionary.Add("MoveHorizontal", MoveHorizontal);
            returnedDictionary.Add("MoveVertical", MoveVertical);
            if (PlayerCanRun)
            {
                returnedDictionary.Add("ToogleRun", ToggleRun);
            }
            if (PlayerCanJump)
            {
                returnedDictionary.Add("Jump", Jump);
            }

            return returnedDictionary;
        }

        /// <summary>
        /// The fall-damage output is offered only when falling is enabled.
        /// </summary>
        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> returnedDictionary = new Dictionary<string, object>();
            if (PlayerCanFall)
            {
                returnedDictionary.Add("PlayerTakeFallDamage", PlayerTakeFallDamage);
            }

            return returnedDictionary;
        }
    }

    /// <summary>
    /// Keeps the point of the most recent hit reported through OnControllerColliderHit during
    /// CharacterController.Move. The value stays unchanged when no hit occurs.
    /// </summary>
    public class CharacaterControllerHelper : MonoBehaviour
    {
        private Vector3 _contactPoint;

        public Vector3 ContactPoint
        {
            get
            {
                return _contactPoint;
            }
        }

        private void OnControllerColliderHit(ControllerColliderHit hit)
        {
            _contactPoint = hit.point;
        }
    }
}
