/*
 * Comment list whose count is computed from comments and gives 0 when the array is null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Zensatec.Entity.Model;

public class CommentResponseV2
{
    public int count =>comments?.Length ?? 0;
    public CommentData[] comments { get; set; }
}
