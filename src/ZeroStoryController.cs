/*
 * Empty view; everything it does comes from the BaseView base class.
 */
using GalneTor;

public class ZeroStoryController : BaseView
{
}
