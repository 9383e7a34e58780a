/*
 * Reloads the sidebar when a bench tool is clicked; the enter and exit hooks do nothing.
 */
using UnityEngine;
using GalneTor;

public class EyeShadowPopupUIController : BaseLayerWidget
{
    public override void OnEnter()
    {
    }

    public override void OnExit()
    {
    }

    public override void OnClickBenchTool(SidebarData data)
    {
        ReloadSidebar(data);
    }
}
