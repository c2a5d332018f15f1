/*
 * Welcome screen that, on Start, finds the login and register buttons under Panel/ButtonGroup and
 * an optional visitor button under Panel. Other code reads them through read-only properties,
 * which are null until Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RallaTor.Scripts.View
{
    /// <summary>
    /// 欢迎界面
    /// </summary>
    public class WelcomeView : MonoBehaviour
    {
        // 登录按钮
        private Button _btnLogin;

        // 注册按钮
        private Button _btnRegister;

        private Button _btnVisitor;

        public Button BtnLogIn
        {
            get { return _btnLogin; }
        }

        public Button BtnRegister
        {
            get { return _btnRegister; }
        }

        public Button BtnVisitor
        {
            get { return _btnVisitor; }
        }

        private void Start()
        {
            Debug.Log("加载登录窗口的欢迎页面成功...");
            RegisterButtonComponent(gameObject);
        }

        private void RegisterButtonComponent(GameObject gameObject)
        {
            _btnLogin = gameObject.transform.Find("Panel/ButtonGroup/BtnLogin").GetComponent<Button>();
            _btnRegister = gameObject.transform.Find("Panel/ButtonGroup/BtnRegister").GetComponent<Button>();
            // The visitor button may be absent from the layout, so it stays null; the login and
            // register lookups have no such check and need both paths present.
            Transform trans = gameObject.transform.Find("Panel/BtnVisitor");
            if (trans)
            {
                _btnVisitor = trans.GetComponent<Button>();
            }
        }
    }
}
