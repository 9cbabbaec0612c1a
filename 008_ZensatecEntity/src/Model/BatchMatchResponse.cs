/*
 * Response holding an array of BatchMatchResponseItem results alongside the shared ResponseBase
 * fields.
 */
namespace Zensatec.Entity.Model;

public class BatchMatchResponse : ResponseBase
{
    public BatchMatchResponseItem[] results { get; set; }
}
