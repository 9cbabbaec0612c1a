/*
 * Gives a page a settable parameter of one type and a return value of a second type.
 */
namespace Zensatec.ClientModel
{
    public interface INavigatablePage<TPara, TReturn>
    {
        TPara Parameter { get; set; }
        TReturn ReturnValue { get; set; }
    }
}
