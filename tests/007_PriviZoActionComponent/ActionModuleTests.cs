/*
 * Exercises the action module. Actions are made from type ids, run on game objects while the test
 * advances frames through PlayerLoopHost, reverted, completed without playing, and refused when no
 * table entry or template exists; the rotate-move-out factory is reached through reflection. Start
 * brings the module up from its streaming-assets folder only when its manager object is missing.
 * Tests that wait for completion add a list to OnActionCompleteEvent and remove it again before
 * asserting, so no listener is left behind for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PriviZo.ActionComponent;
using UnityEngine;
using Xunit;

namespace Tests.ActionComponent
{
    public class ActionModuleTests
    {
        /// <summary>
        /// The action module as the editor starts it (AppManager.Init_ActionModule), again whenever its manager object is gone
        /// (another test loaded a scene).
        /// </summary>
        public static void Start()
        {
            // A missing ActionManager object means the module was never started or its object went
            // with a scene load; otherwise the running module is reused as it is.
            if (GameObject.Find("ActionManager") == null)
            {
                string dir = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/ActionComponent");
                ActionModule.Instance.Initialize(dir + "/3dppt_action.ab", dir, dir + "/Actions", IntPtr.Zero);
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void FlyInShowsTheItemAndMovesItBackToItsPlaceThenRevertUndoesIt()
        {
            Start();
            ActionData fly = ActionModule.Instance.CreateAction("item-fly", ActionTypeID.FlyIn);
            Assert.Equal(ActionGroup.Appear, fly.groupId);
            Assert.Equal("FlyIn", fly.actionTemplateId);
            // VeryFast lets the fly-in finish well inside the 200 frames the loop below allows.
            fly.speedType = ActionSpeedType.VeryFast;
            var item = new GameObject("FlyItem");
            item.transform.localPosition = new Vector3(10f, 0f, 0f);
            // The item starts hidden, and running an action of the Appear group is expected to
            // show it at once, before any frame runs.
            item.SetActive(false);
            var completed = new List<ActionData>();
            ActionModuleEvent.OnActionCompleteEvent.AddListener(completed.Add);

            ActionModule.Instance.RunAction(item, fly);
            Assert.True(item.activeSelf);
            Assert.True(ActionModule.Instance.IsActionPlay(item, fly));
            PlayerLoopHost.RunFrame();
            // After one frame the item is expected mid-flight: it starts 500 below its place (the
            // position option checked later) and rises toward 0, so y lies strictly between -500
            // and 0.
            Assert.InRange(item.transform.localPosition.y, -499f, -1f);
            // Stops at the first completion or after 200 frames, whichever comes first; the
            // assertion below then fails if no completion came.
            for (int i = 0; i < 200 && completed.Count == 0; i++)
            {
                PlayerLoopHost.RunFrame();
            }
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(completed.Add);

            Assert.Equal(new[] { fly }, completed);
            Assert.Equal(new Vector3(10f, 0f, 0f), item.transform.localPosition);
            // The data keeps the options of its action, which the editor's effect dialog changes.
            Assert.Equal(new Vector3(0f, -500f, 0f), fly.baseParam.GetType().GetField("position").GetValue(fly.baseParam));
            // Reverting after completion hides the item again and leaves it at the place it had
            // before the action ran.
            ActionModule.Instance.RevertAction(item, fly);
            Assert.False(item.activeSelf);
            Assert.Equal(new Vector3(10f, 0f, 0f), item.transform.localPosition);
        }

        [Fact]
        public void RevertingAFlyInWhileItPlaysReportsNoCompletion()
        {
            Start();
            ActionData fly = ActionModule.Instance.CreateAction("item-fly-revert", ActionTypeID.FlyIn);
            var item = new GameObject("FlyRevertItem");
            item.transform.localPosition = new Vector3(10f, 0f, 0f);
            item.SetActive(false);
            var completed = new List<ActionData>();
            ActionModuleEvent.OnActionCompleteEvent.AddListener(completed.Add);

            ActionModule.Instance.RunAction(item, fly);
            PlayerLoopHost.RunFrame();
            // Reverted one frame into playing, while the item is still away from its place: no
            // completion is reported, the item is hidden and its position is restored.
            ActionModule.Instance.RevertAction(item, fly);
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(completed.Add);

            Assert.Empty(completed);
            Assert.False(item.activeSelf);
            Assert.Equal(new Vector3(10f, 0f, 0f), item.transform.localPosition);
        }

        [Fact]
        public void TurntableTurnsTheItemOverFramesBeforeItCompletes()
        {
            Start();
            ActionData turn = ActionModule.Instance.CreateAction("item-turn", ActionTypeID.Turntable);
            turn.speedType = ActionSpeedType.VeryFast;
            var item = new GameObject("TurnItem");
            var completed = new List<ActionData>();
            ActionModuleEvent.OnActionCompleteEvent.AddListener(completed.Add);

            ActionModule.Instance.RunAction(item, turn);
            PlayerLoopHost.RunFrame();
            Assert.Empty(completed);
            Assert.True(ActionModule.Instance.IsActionPlay(item, turn));
            // A y angle between 1 and 359 means the turn has begun but has not wrapped round to 0,
            // while the action is still playing and uncompleted.
            Assert.InRange(item.transform.eulerAngles.y, 1f, 359f);
            for (int i = 0; i < 200 && completed.Count == 0; i++)
            {
                PlayerLoopHost.RunFrame();
            }
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(completed.Add);

            Assert.Equal(new[] { turn }, completed);
        }

        [Fact]
        public void CompletingAnExitUnplayedLeavesTheItemMovedAndHidden()
        {
            Start();
            ActionData exit = ActionModule.Instance.CreateAction("item-exit", ActionTypeID.FlyOut);
            var item = new GameObject("ExitItem");

            // Completing an exit that never ran jumps straight to its end state: the item sits at
            // the -500 offset from its origin and is hidden.
            ActionModule.Instance.CompeleteAction(item, exit);

            Assert.False(item.activeSelf);
            Assert.Equal(new Vector3(0f, -500f, 0f), item.transform.localPosition);
            // Passing null as the object shows the effect types are read from the action data
            // alone.
            Assert.Equal(new List<ActionEffectType> { ActionEffectType.Position }, ActionModule.Instance.GetActionEffectTypes(null, exit));
        }

        [Fact]
        public void ActionWithoutTableEntryOrTemplateIsNotMadeOrPlayed()
        {
            Start();
            Assert.Null(ActionModule.Instance.CreateAction("item", ActionTypeID.ToyCar));
            var item = new GameObject("NoTemplateItem");
            // Hand-built data naming the ToyCar template, which CreateAction above refused to
            // make; running it neither shows the item nor starts playing.
            var data = new ActionData { itemId = "item", groupId = ActionGroup.Appear, actionTemplateId = "ToyCar" };
            item.SetActive(false);

            ActionModule.Instance.RunAction(item, data);

            Assert.False(item.activeSelf);
            Assert.False(ActionModule.Instance.IsActionPlay(item, data));
        }

        [Fact]
        public void TheRotateMoveOutFactoryMakesARotateMoveOutWithItsOffset()
        {
            // Looked up by name because the test reaches the type only through reflection; Create
            // is a static method taking the offset and a float.
            Type type = typeof(ActionBase).Assembly.GetType("PriviZo.ActionComponent.ActionRotateMoveOut");

            var action = (ActionBase)type.GetMethod("Create").Invoke(null, new object[] { new Vector3(0f, -10f, 0f), 2f });

            Assert.IsType(type, action);
            Assert.Equal(new Vector3(0f, -10f, 0f), action.Parameter.GetType().GetField("position").GetValue(action.Parameter));
        }
    }
}
