/*
 * Parameterless delegate that produces an IJsonWrapper when a caller invokes it.
 */
namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory ();
}
