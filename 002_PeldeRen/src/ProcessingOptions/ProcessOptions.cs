/*
 * Lists three processing options: None, HTTP and FLV, valued zero to two.
 */
namespace ProcessingOptions
{
    internal enum ProcessOptions
    {
        None,
        HTTP,
        FLV
    }
}
