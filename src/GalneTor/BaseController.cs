using UnityEngine;

namespace GalneTor
{
    /// <summary>
    /// Base MonoBehaviour whose Start and Update do nothing.
    /// </summary>
    public class BaseController : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
