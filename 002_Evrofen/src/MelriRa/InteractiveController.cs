/*
 * Runs the interactive phase of a level. StartInteractive shows the content, reads the block
 * layout from InteractiveData, prepares blocks and starts a stopwatch. It raises Start at once,
 * PersonageTouch after 0.5 seconds and InteractiveTutorial 1 second after that. Movement events go
 * to the Movement output unless AlwaysMoveForward fixes the direction at 1. While moving forward,
 * LateUpdate recycles the front block to the end of the chain, so the blocks form an endless loop.
 * A ReturnToMenu after the start ends the level with LevelComplete and an InteractiveFinished
 * report of elapsed time and Run count.
 */
using static GameApp.GameSaveStorage;
using static GameApp.Localize;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using Evrofen;
using DorvoRix;
using static MelriRa.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using Task = MelriRa.TaskManager.Task;
using BlockData = BuildingObjectInteractiveData.LevelTranspositionBlockData;
using static GameApp.MessageInterface;
using static GameApp;
using static GameApp.MessageInterface.Analytics;
using System.Diagnostics;

namespace MelriRa
{
    [ElementDefinition(Name = "Interactive Controller", Path = "_MelriRa/Build with Leo/GamePlay", Tooltip = "interactive controller")]
    public class InteractiveController : Element, IDisposable
    {
        public INPUT_POINT StartInteractive = new INPUT_POINT();

        public OUTPUT_POINT<int> Movement = new OUTPUT_POINT<int>();
        public OUTPUT_POINT<GameObject> PrepareBlockGameplay = new OUTPUT_POINT<GameObject>();
        
        public VARIABLE_LINK<VSObject> InteractiveContent = new VARIABLE_LINK<VSObject>();
        public VARIABLE_LINK<VSObject> InteractiveData = new VARIABLE_LINK<VSObject>();

        /// <summary>
        /// When set, incoming movement events are ignored and the start handler fixes the direction
        /// at 1 for good.
        /// </summary>
        public bool AlwaysMoveForward;

        private Transform _interactiveTransform;
        /// <summary>
        /// This maps each block to the transform where the next block in the chain is placed.
        /// </summary>
        private Dictionary<GameObject, Transform> _nextBlockPlacePoint = new Dictionary<GameObject, Transform>();

        private BlockData[] _levelTranspositionBlocks;
        /// <summary>
        /// This list holds the blocks in travel order, with the front block at index 0.
        /// </summary>
        private List<GameObject> _blocks = new List<GameObject>();

        /// <summary>
        /// The value is a viewport x threshold. The start handler overwrites it with the
        /// BlockReplaceBoard setting.
        /// </summary>
        private float _blockReplaceBoard = -2.5f;
        /// <summary>
        /// Only a value above 0 lets LateUpdate recycle blocks, so direction 0 or below stops it.
        /// </summary>
        private int _currentMovementDirection;
        private int _objectsCount;

        private Stopwatch _measureTime;

        public InteractiveController()
        {
        }

        public override void Constructor()
        {
            GlobalEvent.Instance.Subscribe(this);
            this.StartInteractive.Handler = this.StartInteractiveHandler;
        }

        [GlobalEvent.HandlerEvent]
        private void OnMovement(GameApp.MessageInterface.GamePlay.Movemenent ev)
        {
            if (this.AlwaysMoveForward == true)
            {
                return;
            }

            // The assignment stores the direction for LateUpdate and sends the same value to the
            // Movement output.
            this.Movement.Execute(this._currentMovementDirection = ev.Direction);
        }

        private void OnReturnToMenu(GameplayGUILogic.MessageInterface.ReturnToMenu ev)
        {
            // It unsubscribes itself, so the level is reported once per StartInteractive. A
            // ReturnToMenu before the start reports nothing.
            GlobalEvent.Instance.Unsubscribe<GameplayGUILogic.MessageInterface.ReturnToMenu>(this.OnReturnToMenu);
            GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.LevelComplete>.Call();
            GlobalEvent.BaseEvent<InteractiveFinished>.Call(new InteractiveFinished(this._measureTime, this._objectsCount));
        }

        [GlobalEvent.HandlerEvent]
        private void OnInteractiveRun(Run ev)
        {
            // Each Run event counts as one object in the InteractiveFinished report.
            this._objectsCount++;
        }

        private void StartInteractiveHandler()
        {
            GlobalEvent.Instance.Subscribe<GameplayGUILogic.MessageInterface.ReturnToMenu>(this.OnReturnToMenu);
            this._measureTime = Stopwatch.StartNew();

            GameObject content = this.InteractiveContent.Value.Get<GameObject>();
            this._blockReplaceBoard = SingletonElement<SettingDB>.Instance["GameplaySetting"].GetParamterValue<float>("BlockReplaceBoard");

            content.SetActive(true);
            this._interactiveTransform = content.transform;
            this._levelTranspositionBlocks = this.InteractiveData.Value.Get<BuildingObjectInteractiveData>().LevelTranspositionBlocks;
            this.PrepareInteractiveContent();

            Task.Create(new WaitForSeconds(0.5f)).Subscribe(delegate ()
            {
                GlobalEvent.BaseEvent<PersonageTouch>.Call(new PersonageTouch(true));
                Task.Create(new WaitForSeconds(1f)).Subscribe(delegate ()
                {
                    GlobalEvent.BaseEvent<InteractiveTutorial>.Call();
                }).Start();
            }).Start();

            GlobalEvent.BaseEvent<Start>.Call();

            if (this.AlwaysMoveForward == true)
            {
                this.Movement.Execute(this._currentMovementDirection = 1);
            }
        }

        /// <summary>
        /// Finds each block and its next place point by name. Blocks after the one marked IsCurrent
        /// get gameplay prepared. If no block is marked, currentBlock is 0 and every block is
        /// prepared. Any exception leaves the lists only partly filled.
        /// </summary>
        private void PrepareInteractiveContent()
        {
            try
            {
                // For example, with IsCurrent on index 2, the value is 3 and blocks 3 onward are
                // prepared.
                int currentBlock = Array.FindIndex(this._levelTranspositionBlocks, data => data.IsCurrent) + 1;
                this._nextBlockPlacePoint.Clear();
                this._blocks.Clear();

                for (int i = 0; i < this._levelTranspositionBlocks.Length; i++)
                {
                    BlockData block = this._levelTranspositionBlocks[i];

                    GameObject blockTransform = this._interactiveTransform.Find(block.Block).gameObject;
                    // Dictionary.Add throws on a block name used twice, and Find returns null for
                    // a missing name. In both cases the catch stops the loop.
                    this._nextBlockPlacePoint.Add(blockTransform, this._interactiveTransform.Find(block.NextBlockPlacePoint));
                    this._blocks.Add(blockTransform);

                    if (block.IsCurrent == true)
                    {
                        // If several blocks are marked, the bound moves forward at each one. For
                        // example, with marks at 1 and 3, block 3 is prepared under the first
                        // bound, and only block 4 onward after the second.
                        currentBlock = i + 1;
                    }
                    if (i >= currentBlock)
                    {
                        this.PrepareBlockGameplay.Execute(blockTransform);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void LateUpdate()
        {
            if (this._currentMovementDirection > 0)
            {
                // This needs at least one prepared block, so it relies on the start handler having
                // run.
                GameObject firstBlock = this._blocks[0];
                Transform placePoint = this._nextBlockPlacePoint[firstBlock];

                // This is a viewport x below the threshold, counted in screen widths left of the
                // left edge. For example, -2.5 means the front block's place point is two and a
                // half widths off-screen.
                if (Camera.main.WorldToViewportPoint(placePoint.position).x < this._blockReplaceBoard)
                {
                    GameObject lastBlock = this._blocks[this._blocks.Count - 1];
                    // The front block is moved to the last block's place point and then to the
                    // back of the list. For example, [A,B,C] becomes [B,C,A] with A after C.
                    firstBlock.transform.position = this._nextBlockPlacePoint[lastBlock].position;

                    this._blocks.RemoveAt(0);
                    this._blocks.Add(firstBlock);
                    this.PrepareBlockGameplay.Execute(firstBlock);
                }
            }
        }

        public void Dispose()
        {
            GlobalEvent.Instance.Unsubscribe(this);
        }
    }
}
