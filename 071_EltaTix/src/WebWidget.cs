/*
 * Hosts an embedded browser inside a dialog. OnEnter adds the web component, sets it to linear
 * colour space, listens for URL responses and initialises Cef. OpenUrl depends on OnEnter having
 * run first, because the component is created there. Successful question-action responses are
 * parsed, and when their message is "question_insert" the question id is passed to
 * OnQuestionInsert.
 */
using System;
using UnityEngine;
using CEF;
using EvvoTix.CefHelper;
using UnityEngine.Events;
using UniRx;
using EltaTix.ResourcesCenterData;
using Newtonsoft.Json;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo.Statistic;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab" , ResName = "UIWebWidget.prefab")]
    public class WebWidget : DlgBase
    {
        private NdrWebUIComponent _webComp;
        public Action<string> OnQuestionInsert { private get; set; }

        protected override void OnEnter()
        {
            base.OnEnter();

            _webComp = this.gameObject.AddComponent<NdrWebUIComponent>();
            _webComp.SetColorSpace(ColorSpace.Linear);
            _webComp.OnUrlResponse.AddListener(ResponseMessage);

            CefHelper.InitializeCef();
        }

        public void OpenUrl(string url ,float width, float height)
        {
            Debug.LogFormat("OpenUrl:{0}", url);
            // The width and height are cut to integers by the cast, so 800.7 becomes 800.
            _webComp.OpenUrl(url, (int)width, (int)height, UrlType.Custom);
        }

        private void ResponseMessage(UrlResponse message)
        {
            // Failed responses are logged and dropped without reaching OnQuestionInsert.
            if (!message.result)
            {
                Debug.LogErrorFormat("#################");
                return;
            }

            if (message.action == ResponseAct.QuestionAction)
            {
                // The payload is cast to string before ResourcesCenterDataMgr parses it.
                var info = ResourcesCenterDataMgr.Instance.ParseExercisesData((string)message.data);
                Debug.LogFormat("Cef resp:{0},{1}", info.message, info.phycisPath);
                if (info.message == "question_insert")
                {
                    OnQuestionInsert?.Invoke(info.question_id);
                }
            }
        }
    }
}
