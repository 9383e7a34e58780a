using UnityEngine;
using GalneTor;

/// <summary>
/// Scene manager with empty setup and load hooks.
/// </summary>
public class ZeroManager : GamePageManager
{
    #region Process

    //Call this when scene run now
    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
    }

    #endregion Process
}
