/*
 * Waits half a second of scaled time after the first Update, then loads the scene named Main;
 * mInit makes sure the coroutine starts only once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FrameworkShell
{
    public class FrameworkSplahBehaviour : MonoBehaviour
    {
        private bool mInit = false;

        void Update()
        {
            if (mInit)
            {
                return;
            }

            mInit = true;

            StartCoroutine(ExitSplash());
        }

        IEnumerator ExitSplash()
        {
            yield return new WaitForSeconds(0.5f);
            SceneManager.LoadScene("Main");
        }
    }
}
