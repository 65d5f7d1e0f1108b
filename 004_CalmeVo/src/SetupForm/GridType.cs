/*
 * Lists three grid kinds with implicit values 0, 1 and 2.
 */
namespace CalmeVo.SetupForm
{
    public enum GridType
    {
        Order,
        Position,
        Balance,
    }
}
