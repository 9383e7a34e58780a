/*
 * Layer widget whose enter and exit hooks do nothing.
 */
using GalneTor;

public class ZeroUIController : BaseLayerWidget
{
    public override void OnEnter()
    {
    }

    public override void OnExit()
    {
    }
}
