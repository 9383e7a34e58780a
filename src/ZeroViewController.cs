/*
 * Empty view class whose behaviour comes only from BaseView.
 */
using GalneTor;

public class ZeroViewController : BaseView
{
}
