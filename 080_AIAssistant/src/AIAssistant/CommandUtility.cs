/*
 * Turns a parsed Command message into actions on a MessageCommand and then reshapes the result.
 * ParseExternalAction runs one parser per intent family in a fixed order. Each parser checks for
 * its intent, reads named slots, falls back to the intent's first plain slot value, and adds
 * actions to the shared command. Speech is parsed before animation, so an animation can attach to
 * a SpeekAction that was already added. PreBuildMessageCommand merges a speech and an expression
 * action into one master-slave node, and GetBTOrder supplies a lazily built table that maps an
 * action type name to the type names ordered after it.
 */
using MessageCommandFrame;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AIAssistant
{
    /// <summary>
    /// 行为树指令构建和预处理工具类
    /// </summary>
    public class CommandUtility
    {
        /// <summary>
        /// Filled on the first GetBTOrder call; whenever it is null, the next call rebuilds it.
        /// </summary>
        public static Dictionary<string, List<string>> _BTOrderList;
        /// <summary>
        /// 构建行为树子节点执行顺序
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, List<string>> GetBTOrder()
        {
            // Keys and values are Type.Name strings, so lookups must use the same short class
            // names. For example, the SwitchCharacterAction entry lists SpeekAction and then
            // AnimationAction, while the SpeekAction and AnimationAction entries each list only
            // AppHideAction.
            if (_BTOrderList == null)
            {
                _BTOrderList = new Dictionary<string, List<string>>();

                string switchCharacterActionName = typeof(SwitchCharacterAction).Name;
                List<string> switchChildList = new List<string>();
                switchChildList.Add(typeof(SpeekAction).Name);//说话
                switchChildList.Add(typeof(AnimationAction).Name);//播放动画
                _BTOrderList.Add(switchCharacterActionName, switchChildList);

                string speekActionName = typeof(SpeekAction).Name;
                List<string> speekChildList = new List<string>();
                speekChildList.Add(typeof(AppHideAction).Name);//执行完成后消失
                _BTOrderList.Add(speekActionName, speekChildList);

                string animationActionName = typeof(AnimationAction).Name;
                List<string> animationChildList = new List<string>();
                animationChildList.Add(typeof(AppHideAction).Name);//执行完成后消失
                _BTOrderList.Add(animationActionName, animationChildList);
            }
            return _BTOrderList;
        }

        /// <summary>
        /// 处理复合指令类型
        /// </summary>
        /// <param name="command"></param>
        public static void PreBuildMessageCommand(MessageCommand command)
        {
            if (command != null)
            {
                SpeekAction speekAction = null;
                ExpressionAction expressionAction = null;
                // Merging happens only when both a SpeekAction and an ExpressionAction are
                // present. Both are removed before the combined node is added, so neither also
                // runs on its own.
                if (command.ContainsAction(out speekAction) && command.ContainsAction(out expressionAction))
                {
                    MasterSlaveNodeAction masterSlaveNode = new MasterSlaveNodeAction(speekAction, expressionAction);
                    command.RemoveActionCoroutine(speekAction);
                    command.RemoveActionCoroutine(expressionAction);
                    command.AddAction(masterSlaveNode);
                }
            }
        }

        public static void ParseExternalAction(ref MessageCommand command, Command message)
        {
            // ParseSpeechCommand runs before ParseAnimationCommand so that the animation parser
            // can find the SpeekAction and attach to it instead of adding a separate animation.
            ParseCustomControlCommand(ref command, message);
            ParseWindowControlCommand(ref command, message);
            ParseSpeechCommand(ref command, message);
            ParseAnimationCommand(ref command, message);
            ParseCharacterSwitchCommand(ref command, message);
            ParseCharacterTouchCommand(ref command, message);
            ParseExpressionCommand(ref command, message);
            ParseAppShowCommand(ref command, message);
            ParseLeaveTextSetCommand(ref command, message);
            ParseCharacterSpeekParamCommand(ref command, message);
            ParseCharacterParamCommand(ref command, message);
        }

        private static void ParseSpeechCommand(ref MessageCommand command, Command message)
        {
            if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Character_SpeechRandom))//判断是否是SpeechRandom,是的话就取speechText和bubbleText,目前一般配随机语料的时候就会出现此配置
            {
                string speechText = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_SpeechRandom, "speechText");
                string bubbleText = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_SpeechRandom, "bubbleText");

                // If neither named slot is set, the first plain slot value is used as both texts;
                // for example, a value "Hi" yields speechText "Hi" and bubbleText "Hi".
                if (string.IsNullOrEmpty(speechText) && string.IsNullOrEmpty(bubbleText))
                {
                    var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_Character_SpeechRandom);
                    if (list != null && list.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(list[0]))
                        {
                            speechText = list[0];
                            bubbleText = list[0];
                        }
                    }
                }
                // An action is added when either text still has content after trimming whitespace.
                if (!string.IsNullOrEmpty(speechText.Trim()) || !string.IsNullOrEmpty(bubbleText.Trim()))
                {
                    SpeekAction speekAction = new SpeekAction(speechText, bubbleText, true, null, null);
                    command.AddAction(speekAction);
                }
            }
            else
            {
                // Handles the plain speech intent together with the separate bubble-text intent,
                // and either one may arrive alone.
                if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Character_Speech) || message.ContainsIntent(StrConfig.MESSAGE_Intent_Character_bubbleText))
                {
                    SpeekAction speekAction = null;
                    string speechText = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Speech, "speechText");
                    string bubbleText = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Speech, "bubbleText");
                    if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Character_bubbleText))   //兼容新老版本
                    {
                        var tList = message.GetSlotValues(StrConfig.MESSAGE_Intent_Character_bubbleText);
                        // The first value of the bubble-text intent overrides any bubbleText slot
                        // read from the speech intent.
                        if (tList != null && tList.Count > 0)
                        {                            
                            bubbleText = tList[0];
                        }
                    }
                    if (!string.IsNullOrEmpty(speechText) || !string.IsNullOrEmpty(bubbleText))
                    {
                        speekAction = new SpeekAction(speechText, bubbleText, true, null, null);
                    }
                    // An interruption slot adds an EmptyAction and marks the command
                    // interruptable. It also turns off the plain-value fallback below.
                    string interruption = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Speech, "interruption");
                    if (!string.IsNullOrEmpty(interruption))
                    {
                      EmptyAction emptyAction = new EmptyAction();
                      command.AddAction(emptyAction);
                      command.Interruptable = true;
                    }


                    // Falls back to the speech intent's first plain value, used as speech with
                    // empty bubble text, only when no named text was found and no interruption was
                    // requested.
                    if (speekAction == null && string.IsNullOrEmpty(interruption))
                    {
                        var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_Character_Speech);
                        if (list != null && list.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(list[0]))
                            {
                                speekAction = new SpeekAction(list[0], "", true, null, null);
                            }
                        }
                    }
                    command.AddAction(speekAction);
                }

                // The Say intent is checked in addition to the speech intent, so a message that
                // has both can add two SpeekActions.
                if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Say))
                {
                    var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_Say);
                    if (list != null && list.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(list[0]))
                        {
                            SpeekAction speekAction = new SpeekAction(list[0], "", true, null, null);
                            command.AddAction(speekAction);
                        }
                    }
                }
            }


        }

    

        /// <summary>
        /// Rewrites the literal "Speak" to AnimationUtility.AnimType_Talk only when the current
        /// character's ID is 1 to 4, 11 or 12. For example, ID 3 gets the talk type while ID 5
        /// keeps "Speak". Any other value, or having no current character, leaves the string
        /// unchanged.
        /// </summary>
        private static void TransAnimParam(ref string animParam)
        {
            if (animParam == "Speak")
            {
                CharacterEx characterEx = CharacterModuleManager.Instance.CurCharacter;
                if (characterEx != null)
                {
                    int id = characterEx.DataEx.ID;
                    if ((id >= 1 && id <= 4) || id == 11 || id == 12)
                    {
                        animParam = AnimationUtility.AnimType_Talk;
                    }
                }
            }
        }

        private static void ParseAnimationCommand(ref MessageCommand command, Command message)
        {
            if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Character_Animation))
            {
                string name = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Animation, "name");
                string type = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Animation, "type");
  
                if (string.IsNullOrEmpty(name))
                {
                    var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_Character_Animation);
                    if (list != null && list.Count > 0)
                    {
                        name = list[0];
                    }
                }
                if (!string.IsNullOrEmpty(name))
                {
                    int loopTime = 0;
                    // The name may carry comma-separated options; for example,
                    // "Wave,index=2,looptime=3" gives name "Wave", type "2" and loopTime 3. Pieces
                    // without exactly one '=' and unknown keys are skipped, and an index option
                    // overrides the type slot.
                    var paramList = name.Split(',');
                    if (paramList.Length > 0)
                    {
                        name = paramList[0];
                        for (int i = 1; i < paramList.Length; i++)
                        {
                            var param = paramList[i].Split('=');
                            if (param.Length == 2)
                            {
                                if (param[0] == "index")
                                {
                                    type = param[1];
                                    TransAnimParam(ref type);
                                }
                                else if (param[0] == "looptime")
                                {
                                    // A value that fails to parse sets loopTime back to 0, because
                                    // TryParse writes 0 on failure.
                                    int.TryParse(param[1], out loopTime);
                                }
                            }
                        }
                    }
                    // The index value and the bare name both pass through TransAnimParam, so
                    // "Speak" can be rewritten in either place.
                    TransAnimParam(ref name);

                    SpeekAction speekAction = null;
                    // If a SpeekAction is already in the command, this animation replaces the one
                    // on that action instead of being added as a separate action.
                    if (command.ContainsAction(out speekAction))
                    {
                        speekAction.animationAction = new AnimationAction(name, type, loopTime);
                    }
                    else
                    {
                        AnimationAction animationAction = new AnimationAction(name, type, loopTime);
                        command.AddAction(animationAction);
                    }
                }
            }
        }

        private static void ParseExpressionCommand(ref MessageCommand command, Command message)
        {
            if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Character_Expression))
            {
                string name = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Expression, "name");
                // The type slot becomes the expression's second constructor argument and is held
                // here as time.
                string time = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Expression, "type");

                if (string.IsNullOrEmpty(name))
                {
                    var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_Character_Expression);
                    if (list != null && list.Count > 0)
                    {
                        name = list[0];
                    }
                }
                if (!string.IsNullOrEmpty(name))
                {
                    ExpressionAction expressionAction = new ExpressionAction(name, time);
                    command.AddAction(expressionAction);
                }
            }
        }

        private static void ParseCharacterSwitchCommand(ref MessageCommand command, Command message)
        {
            if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Character_Switch))
            {
                string name = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Switch, "name");
                if (string.IsNullOrEmpty(name))
                {
                    name = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Character_Switch, "text");
                }
                if (!string.IsNullOrEmpty(name))
                {
                    // The name comes from the name slot, or from the text slot if that is empty,
                    // and passes through CommonUtility.GetNumberLower before the switch action is
                    // built.
                    name = CommonUtility.GetNumberLower(name);
                    SwitchCharacterAction switchCharacterAction = new SwitchCharacterAction(name);
                    command.AddAction(switchCharacterAction);
                }
            }
        }

        /// <summary>
        /// 触摸人物的指令转为动作实例
        /// </summary>
        /// <param name="command">命令bt</param>
        /// <param name="message">获取Intent</param>
        private static void ParseCharacterTouchCommand(ref MessageCommand command, Command message)
        {
            if (message.ContainsIntent(StrConfig.MESSAGE_Intent_CharacterTouch))
            {
                string type = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_CharacterTouch, "type");
                if (string.IsNullOrEmpty(type))
                {
                    var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_CharacterTouch);
                    if (list != null && list.Count > 0)
                    {
                        type = list[0];
                    }
                }
                if (!string.IsNullOrEmpty(type))
                {
                    int id = -1;

                    // Only values that parse as an integer produce a TouchSwitchAction; a value
                    // such as "left" adds nothing.
                    if (int.TryParse(type, out id))
                    {
                        TouchSwitchAction touchAction = new TouchSwitchAction(id);
                        command.AddAction(touchAction);
                    }
                }
            }

        }

        private static void ParseAppShowCommand(ref MessageCommand command, Command message)
        {
            if (message.ContainsIntent(StrConfig.MESSAGE_Intent_App))
            {
                string type = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_App, "type");

                if (string.IsNullOrEmpty(type))
                {
                    if (message.ContainsIntent(StrConfig.MESSAGE_Intent_App))
                    {
                        var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_App);
                        if (list != null && list.Count > 0)
                        {
                            type = list[0];
                        }
                    }
                }
                if (!string.IsNullOrEmpty(type))
                {
                    int mType = -1;

                    // The integer selects the action: 1 shows the app, -1 hides it through the
                    // bool constructor, 2 hides it while speaking the configured character exit
                    // line, and any other integer uses the default hide. Non-numeric values add
                    // nothing.
                    if (int.TryParse(type, out mType))
                    {
                        if (mType == 1)
                        {
                            AppShowAction showAction = new AppShowAction();
                            command.AddAction(showAction);
                        }
                        else if (mType == -1)
                        {
                            AppHideAction hideAction = new AppHideAction(true);
                            command.AddAction(hideAction);
                        }
                        else if (mType == 2)
                        {
                            string leaveSpeech = CharacterAllConfig.Instance.CharacterExeuntSpeek;
                            AppHideAction hideAction = new AppHideAction(leaveSpeech, null, null, null, false);
                            command.AddAction(hideAction);
                        }
                        else
                        {
                            AppHideAction hideAction = new AppHideAction();
                            command.AddAction(hideAction);
                        }
                    }
                }
            }
        }

        private static void ParseWindowControlCommand(ref MessageCommand command, Command message)
        {
            if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Window_Position) || message.ContainsIntent(StrConfig.MESSAGE_Intent_Window_Position_X) || message.ContainsIntent(StrConfig.MESSAGE_Intent_Window_Position_Y))
            {
                string x = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Window_Position, "x");
                string y = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Window_Position, "y");


                if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Window_Position_X))
                {
                    var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_Window_Position_X);
                    if (list != null && list.Count > 0)
                    {
                        // The first plain values of the X and Y intents take precedence over the x
                        // and y slots of the position intent.
                        x = list[0];
                    }
                }
                if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Window_Position_Y))
                {
                    var list = message.GetSlotValues(StrConfig.MESSAGE_Intent_Window_Position_Y);
                    if (list != null && list.Count > 0)
                    {
                        y = list[0];
                    }
                }
            }
        }
        private static void ParseLeaveTextSetCommand(ref MessageCommand command, Command message)
        {
            string intentName = StrConfig.MESSAGE_Intent_LeaveText_Set;
            if (message.ContainsIntent(intentName))
            {
                // The action is added whenever the intent is present, even if the leave slot is
                // empty.
                string leaveText = message.GetSlotValueByKey(intentName, "leave");

                LeaveTextAction leaveTextAction = new LeaveTextAction(leaveText);
                command.AddAction(leaveTextAction);
            }
        }

        private static void ParseCharacterSpeekParamCommand(ref MessageCommand command, Command message)
        {
            string intentName = StrConfig.MESSAGE_Intent_Character_SpeekParam;
            if (message.ContainsIntent(intentName))
            {
                string entranceSpeeData = message.GetSlotValueByKey(intentName, "entrance");
                string exeuntSpeekData = message.GetSlotValueByKey(intentName, "exeunt");

                // Both slot values are copied to the action exactly as read, so an absent slot is
                // passed on unchanged.
                CharacterSpeekParamAction action = new CharacterSpeekParamAction();
                action.Entrance = entranceSpeeData;
                action.Exeunt = exeuntSpeekData;
                command.AddAction(action);
            }
        }

        private static void ParseCharacterParamCommand(ref MessageCommand command, Command message)
        {
            string intentName = StrConfig.MESSAGE_Intent_Character_Param;
            if (message.ContainsIntent(intentName))
            {
                string entranceSpeeData = message.GetSlotValueByKey(intentName, "entrance_speek");
                string exeuntSpeekData = message.GetSlotValueByKey(intentName, "exeunt_speek");
                string entranceAnim = message.GetSlotValueByKey(intentName, "entrance_animation");
                string exeuntAnim = message.GetSlotValueByKey(intentName, "exeunt_animation");

                // The four named slots map one-to-one onto the action's properties, and the action
                // is added even when all of them are empty.
                CharacterParamAction action = new CharacterParamAction();
                action.EntranceSpeek = entranceSpeeData;
                action.ExeuntSpeek = exeuntSpeekData;
                action.EntranceAnimation = entranceAnim;
                action.ExeuntAnimation = exeuntAnim;
                command.AddAction(action);
            }
        }
       
        private static void ParseCustomControlCommand(ref MessageCommand command, Command message)
        {
            if (message.ContainsIntent(StrConfig.MESSAGE_Intent_Custom))
            {
                string type = message.GetSlotValueByKey(StrConfig.MESSAGE_Intent_Custom, "type");
                if (!string.IsNullOrEmpty(type))
                {
                    // The type slot holds comma-separated key=value pairs. For example,
                    // "a=1,b=2,a=3" adds a=1 and b=2; the later a is skipped because existing keys
                    // are kept, and pieces that do not split into exactly two parts are ignored.
                    var paramList = type.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < paramList.Length; i++)
                    {
                        var param = paramList[i].Split('=');
                        if (param.Length == 2)
                        {
                            if (!command.CustomAttribute.ContainsKey(param[0]))
                                command.CustomAttribute.Add(param[0], param[1]);
                        }
                    }
                }
            }
        }
    }
}
