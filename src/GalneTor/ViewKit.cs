/*
 * Declares ViewKit, a MonoBehaviour with no members of its own.
 */
using UnityEngine;

namespace GalneTor
{
    public class ViewKit : MonoBehaviour
    {
    }
}
