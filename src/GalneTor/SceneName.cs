/*
 * Empty Singleton<SceneName> type; GetInstance invokes its private constructor by reflection.
 */
using UnityEngine;

namespace GalneTor
{
    public class SceneName : Singleton<SceneName> {

		SceneName(){

		}
    }
}
