using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// Runs the slide actions: for each target object it keeps the actions built for its ActionData records, plays
    /// them on the frame loop, and reverts or finishes them on request. An action is built from the template its data
    /// names (Actions/&lt;actionTemplateId&gt;.json in the module's template folder, in ActionBase's JSON form) and
    /// kept until it is removed, so reverting finds what the run changed.
    /// </summary>
    internal class ActionManager : MonoBehaviour
    {
        private static ActionManager instance;
        public static ActionManager Instance { get { return instance; } }

        /// <summary>
        /// The play time in seconds of each speed, slowest first (ActionSpeedType order).
        /// </summary>
        private static readonly float[] speedSeconds = { 5f, 4f, 3f, 2f, 1f, 0.75f, 0.5f };

        private readonly Dictionary<GameObject, List<ActionBase>> actions = new Dictionary<GameObject, List<ActionBase>>();
        private readonly Dictionary<string, string> templates = new Dictionary<string, string>();

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            actions.Clear();
        }

        void Update()
        {
            // A copy, as an action's events may run or remove actions.
            List<ActionBase> running = new List<ActionBase>();
            foreach (List<ActionBase> list in actions.Values)
            {
                running.AddRange(list.FindAll(a => a.IsRunning));
            }
            foreach (ActionBase action in running)
            {
                try
                {
                    action.Update();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        /// <summary>
        /// Runs an effect's coroutine here, so it goes on when the effect's own object is switched off.
        /// </summary>
        public Coroutine InvokeStartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        public void RunAction(GameObject target, ActionData actionData, List<ActionEffectType> ignoreTypes)
        {
            ActionBase action = GetOrCreateAction(target, actionData);
            if (action != null)
            {
                action.Start(target.transform, ignoreTypes);
                ActionModuleEvent.OnActionStartEvent.Invoke(actionData);
            }
        }

        public void RevertAction(GameObject target, ActionData actionData)
        {
            ActionBase action = GetAction(target, actionData);
            if (action != null)
            {
                action.Revert();
            }
        }

        /// <summary>
        /// Reverts every action of the target, the last built first, so the target ends as it was before them.
        /// </summary>
        public void RevertAction(GameObject target)
        {
            List<ActionBase> list;
            if (target != null && actions.TryGetValue(target, out list))
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    list[i].Revert();
                }
            }
        }

        /// <summary>
        /// Puts the target in the state the action leaves it in: a running action jumps to its end, one not running
        /// is prepared on the target and finished without playing.
        /// </summary>
        public void CompeleteAction(GameObject target, ActionData actionData, List<ActionEffectType> ignoreTypes)
        {
            ActionBase action = GetOrCreateAction(target, actionData);
            if (action != null)
            {
                if (!action.IsRunning)
                {
                    action.Prepare(target.transform, ignoreTypes);
                }
                action.Complete();
            }
        }

        /// <summary>
        /// What the action changes. Without a target the action is built but not prepared, so a composed action
        /// (ActionAssemble) gives null.
        /// </summary>
        public List<ActionEffectType> GetActionEffectTypes(GameObject target, ActionData actionData)
        {
            ActionBase action = target != null ? GetOrCreateAction(target, actionData) : CreateAction(actionData);
            return action == null ? null : action.GetActionEffectTypes();
        }

        /// <summary>
        /// Lets the target's action take the target's present state as its start (after the target was moved).
        /// </summary>
        public void SyncActionData(GameObject target, ActionData actionData)
        {
            ActionBase action = GetAction(target, actionData);
            if (action != null)
            {
                action.SyncActionData();
            }
        }

        public ActionBase GetAction(GameObject target, ActionData actionData)
        {
            List<ActionBase> list;
            if (target == null || actionData == null || !actions.TryGetValue(target, out list))
            {
                return null;
            }
            return list.Find(a => a.ActionData == actionData);
        }

        public void RemoveAction(GameObject target)
        {
            if (target != null)
            {
                actions.Remove(target);
            }
        }

        public void RemoveAction(GameObject target, ActionBase action)
        {
            List<ActionBase> list;
            if (target != null && actions.TryGetValue(target, out list))
            {
                list.Remove(action);
            }
        }

        public void RemoveAction(GameObject target, ActionData actionData)
        {
            RemoveAction(target, GetAction(target, actionData));
        }

        public void RemoveActions()
        {
            actions.Clear();
        }

        private ActionBase GetOrCreateAction(GameObject target, ActionData actionData)
        {
            if (target == null)
            {
                return null;
            }
            ActionBase action = GetAction(target, actionData);
            if (action == null)
            {
                action = CreateAction(actionData);
                if (action != null)
                {
                    List<ActionBase> list;
                    if (!actions.TryGetValue(target, out list))
                    {
                        actions[target] = list = new List<ActionBase>();
                    }
                    list.Add(action);
                }
            }
            return action;
        }

        /// <summary>
        /// A new action from the data's template, set up from the data: its speed as the play time, its sound, its
        /// move end. The data's baseParam holds the options the editor changes: a single action plays a copy of them;
        /// when the data has none it gets the template's own (from a copy of the template that never runs).
        /// </summary>
        private ActionBase CreateAction(ActionData actionData)
        {
            string json = actionData == null ? null : GetTemplate(actionData.actionTemplateId);
            if (json == null)
            {
                return null;
            }
            ActionBase action = ActionBase.ParseFromJson(json);
            if (action == null)
            {
                return null;
            }
            ParamBase options = actionData.baseParam;
            if (options == null)
            {
                actionData.baseParam = ActionBase.ParseFromJson(json).Parameter;
            }
            else if (action.Parameter != null && options.GetType() == action.Parameter.GetType() && !(options is ActionAssemble.Param))
            {
                action.Parameter = options.Clone() as ParamBase;
            }
            action.ActionData = actionData;
            action.ActionSpeedValue = speedSeconds[Mathf.Clamp((int)actionData.speedType, 0, speedSeconds.Length - 1)];
            action.ActionSoundPath = actionData.soundPath;
            action.ActionMoveEndPostion = actionData.actionLocalPosition;
            return action;
        }

        /// <summary>
        /// The template's JSON, read once; null (logged) when the module has no template folder or no such file.
        /// </summary>
        private string GetTemplate(string templateId)
        {
            string json = null;
            if (string.IsNullOrEmpty(templateId) || templates.TryGetValue(templateId, out json))
            {
                return json;
            }
            string dir = ActionModule.Instance.ActionTemplateFileDirPath;
            string path = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, templateId + ".json");
            if (path == null || !File.Exists(path))
            {
                LogHelper.LogError("##Action Moudle LogError## no action template " + templateId);
            }
            else
            {
                json = File.ReadAllText(path);
            }
            templates[templateId] = json;
            return json;
        }
    }
}
