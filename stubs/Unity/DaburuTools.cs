// Stand-in for DaburuTools and TelrivanTools, the maker's small utility libraries: a plain stand-in,
// not their code. Only the members that the game calls.
using System.Collections;
using UnityEngine;

namespace DaburuTools.Utils
{
    public delegate void GenericVoidDelegate();
}

namespace TelrivanTools.Utils
{
    public delegate void GenericVoidDelegate();
}

namespace DaburuTools
{
    /// <summary>
    /// Raises OnActionFinish once, after that many seconds of frames.
    /// </summary>
    public class DelayAction
    {
        private readonly float _duration;

        public Utils.GenericVoidDelegate OnActionFinish;

        public DelayAction(float inDuration)
        {
            _duration = inDuration;
        }

        internal IEnumerator Run()
        {
            yield return new WaitForSeconds(_duration);
            if (OnActionFinish != null) OnActionFinish();
        }
    }

    /// <summary>
    /// Runs actions from the frame loop, on an object of its own that it makes when first needed.
    /// </summary>
    public class ActionHandler : MonoBehaviour
    {
        private static ActionHandler _instance = null;

        public static void RunAction(DelayAction inAction)
        {
            if (_instance == null)
            {
                _instance = new GameObject("ActionHandler").AddComponent<ActionHandler>();
            }
            _instance.StartCoroutine(inAction.Run());
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
